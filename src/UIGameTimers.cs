using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Locks the respawn and restart buttons for a number of seconds of real time and counts down
/// the whole seconds left in their texts. The end times are absolute, so the count is right even
/// when a button's screen is shown after the call.
/// </summary>
public class UIGameTimers : MonoBehaviour
{
    public Button respawnButton;
    public Text respawnTimerText;
    public Button restartButton;
    public Text restartTimerText;

    float respawnEndTime;
    float restartEndTime;
    bool respawnCooldown;
    bool restartCooldown;

    /// <summary>
    /// Zero unlocks the respawn button at once.
    /// </summary>
    public void StartRespawnCooldown(float seconds)
    {
        respawnEndTime = Time.realtimeSinceStartup + seconds;
        respawnCooldown = UpdateTimer(respawnButton, respawnTimerText, respawnEndTime);
    }

    public void StartRestartCooldown(float seconds)
    {
        restartEndTime = Time.realtimeSinceStartup + seconds;
        restartCooldown = UpdateTimer(restartButton, restartTimerText, restartEndTime);
    }

    void Update()
    {
        if (respawnCooldown)
        {
            respawnCooldown = UpdateTimer(respawnButton, respawnTimerText, respawnEndTime);
        }

        if (restartCooldown)
        {
            restartCooldown = UpdateTimer(restartButton, restartTimerText, restartEndTime);
        }
    }

    /// <summary>
    /// Returns true while time is left. The text shows the seconds left rounded up, e.g. 2.3 shows
    /// "3", and is cleared when the button unlocks.
    /// </summary>
    bool UpdateTimer(Button button, Text timerText, float endTime)
    {
        var timeLeft = endTime - Time.realtimeSinceStartup;
        var running = timeLeft > 0;

        if (button != null)
        {
            button.interactable = !running;
        }

        if (timerText != null)
        {
            timerText.text = running ? ((int)Mathf.Ceil(timeLeft)).ToString() : string.Empty;
        }

        return running;
    }
}
