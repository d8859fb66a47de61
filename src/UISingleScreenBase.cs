using UnityEngine;

/// <summary>
/// A panel shown over the current screen (settings, chat, password check). FindComponents runs
/// once, on the first activation, after the panel is active.
/// </summary>
public class UISingleScreenBase : MonoBehaviour
{
    bool screenActivated;
    bool componentsFound;

    public bool ScreenActivated
    {
        get { return screenActivated; }
    }

    public void Localize()
    {
        LocalisationManager.Initialise(gameObject);
    }

    /// <summary>
    /// The panel is enabled first, so its child controls have run OnEnable before
    /// ActionsOnActivation.
    /// </summary>
    public virtual void ActivateScreen()
    {
        gameObject.SetActive(true);

        if (!componentsFound)
        {
            componentsFound = true;
            FindComponents();
        }

        screenActivated = true;
        ActionsOnActivation();
    }

    public void DeactivateScreen()
    {
        ActionsOnDeactivation();
        screenActivated = false;
        gameObject.SetActive(false);
    }

    protected virtual void ActionsOnActivation()
    {
    }

    protected virtual void ActionsOnDeactivation()
    {
    }

    protected virtual void FindComponents()
    {
    }
}
