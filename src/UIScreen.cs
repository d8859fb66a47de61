using UnityEngine;

/// <summary>
/// One full screen under a UIManager. The manager shows it with ActivateScreen and hides it with
/// DeactivateScreen; FindComponents runs once, on the first activation, after the screen is active.
/// </summary>
public class UIScreen : MonoBehaviour
{
    public enum UIScreenType
    {
        GameTutorialUI,
        GameRespawnUIPVE,
        GameRespawnUI,
        GameMainUI,
        GameOverUI,
        GameGetCrystalsUI,
        GameMissionCompleteUI,
        GameLoginUI,
        GameNoAdUI,
        // Not a screen: asks UIManager.ChangeMode for the screen shown before the current one.
        Previous
    }

    public UIScreenType screenType;

    bool componentsFound;

    public void ActivateScreen()
    {
        gameObject.SetActive(true);

        if (!componentsFound)
        {
            componentsFound = true;
            FindComponents();
        }

        ActionsOnActivation();
    }

    public void DeactivateScreen()
    {
        ActionsOnDeactivation();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shared behaviour: translates the screen's texts each time it is shown.
    /// </summary>
    protected virtual void ActionsOnActivation()
    {
        LocalisationManager.Initialise(gameObject);
    }

    protected virtual void ActionsOnDeactivation()
    {
    }

    protected virtual void FindComponents()
    {
    }
}
