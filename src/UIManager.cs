using System.Collections;
using UnityEngine;

/// <summary>
/// Switches between the UIScreens placed under this object, one shown at a time, and reports to
/// the leaderboard and achievements through Social.
/// </summary>
public class UIManager : MonoBehaviour
{
    public UIScreen.UIScreenType defaultScreenType = UIScreen.UIScreenType.GameMainUI;
    public string leaderboardId;
    public string achievementId;

    protected bool escapeCooldown;

    UIScreen[] screens;
    UIScreen currentScreen;
    UIScreen previousScreen;

    const float escapeCooldownTime = 0.5f;

    /// <summary>
    /// Shows the screen of this type and hides the current one. Previous goes back to the screen
    /// shown before the current one. The first call also hides every other screen. A type with no
    /// screen changes nothing.
    /// </summary>
    public void ChangeMode(UIScreen.UIScreenType type)
    {
        if (screens == null)
        {
            FindComponents();
        }

        UIScreen target = null;
        if (type == UIScreen.UIScreenType.Previous)
        {
            target = previousScreen;
        }
        else
        {
            for (int i = 0; i < screens.Length; i++)
            {
                if (screens[i].screenType == type)
                {
                    target = screens[i];
                    break;
                }
            }
        }

        if (target == null)
        {
            Debug.Log("No screen for " + type);
            return;
        }

        if (target == currentScreen)
            return;

        if (currentScreen != null)
        {
            currentScreen.DeactivateScreen();
        }
        else
        {
            for (int i = 0; i < screens.Length; i++)
            {
                if (screens[i] != target)
                    screens[i].gameObject.SetActive(false);
            }
        }

        previousScreen = currentScreen;
        currentScreen = target;
        currentScreen.ActivateScreen();
    }

    public void GoToDefaultScreen()
    {
        ChangeMode(defaultScreenType);
    }

    public virtual void ShowLeaderboard()
    {
        if (Social.Active.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
    }

    /// <summary>
    /// Blocks the Escape key for half a second of real time, so a held key acts once.
    /// </summary>
    protected IEnumerator EscapeCooldownCor()
    {
        escapeCooldown = true;
        var endTime = Time.realtimeSinceStartup + escapeCooldownTime;
        while (Time.realtimeSinceStartup < endTime)
        {
            yield return null;
        }
        escapeCooldown = false;
    }

    protected string GetLeaderboard()
    {
        return leaderboardId;
    }

    protected void ReporScoreToLeaderboard(int score)
    {
        Social.ReportScore(score, GetLeaderboard(), success => Debug.Log("Score reported: " + success));
    }

    protected void UnlockAchievement()
    {
        Social.ReportProgress(achievementId, 100.0, success => Debug.Log("Achievement unlocked: " + success));
    }

    /// <summary>
    /// Collects the screens under this object, inactive ones included.
    /// </summary>
    protected virtual void FindComponents()
    {
        screens = GetComponentsInChildren<UIScreen>(true);
    }
}
