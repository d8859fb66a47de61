using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The orbital support button. ResetCooldown starts its cooldown again from the full time; the
/// button stays locked, with a shrinking fill, until cooldownTime seconds of real time have passed.
/// The end time is absolute, so the count goes on while the button's screen is hidden.
/// </summary>
public class OrbitalSupportButtonHelper : MonoBehaviour
{
    public float cooldownTime = 30f;
    public Button button;
    public Image cooldownImage;

    float cooldownEndTime;
    bool cooldown;

    public void ResetCooldown()
    {
        cooldownEndTime = Time.realtimeSinceStartup + cooldownTime;
        cooldown = true;
        UpdateCooldown();
    }

    void Update()
    {
        if (cooldown)
        {
            UpdateCooldown();
        }
    }

    void UpdateCooldown()
    {
        var timeLeft = cooldownEndTime - Time.realtimeSinceStartup;
        if (timeLeft <= 0 || cooldownTime <= 0)
        {
            timeLeft = 0;
            cooldown = false;
        }

        if (button != null)
        {
            button.interactable = !cooldown;
        }

        if (cooldownImage != null)
        {
            cooldownImage.fillAmount = cooldown ? timeLeft / cooldownTime : 0f;
        }
    }
}
