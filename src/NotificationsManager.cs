using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short notification: the translated type name and a message, for showTime seconds of
/// real time. The static call does nothing in a scene without a NotificationsManager.
/// </summary>
public class NotificationsManager : MonoBehaviour
{
    /// <summary>
    /// The type's name is its localisation key, e.g. "PlusCrystal".
    /// </summary>
    public enum NotificationType
    {
        MissionComplete,
        Wave,
        WaveBoss,
        PlusCrystal,
        MinusCrystal
    }

    public GameObject notificationPanel;
    public Text typeText;
    public Text messageText;
    public float showTime = 3f;

    static NotificationsManager _instance;

    void Awake()
    {
        if (notificationPanel != null)
        {
            notificationPanel.SetActive(false);
        }
    }

    public static void ShowNotification(NotificationType type, string message)
    {
        if (_instance == null)
        {
            _instance = (NotificationsManager)FindObjectOfType(typeof(NotificationsManager));
        }

        if (_instance != null)
        {
            _instance.ShowNotificationInstance(type, message);
        }
    }

    void ShowNotificationInstance(NotificationType type, string message)
    {
        if (typeText != null)
        {
            typeText.text = LocalisationManager.Translate(type.ToString());
        }

        if (messageText != null)
        {
            messageText.text = message;
        }

        if (notificationPanel != null)
        {
            notificationPanel.SetActive(true);
        }

        // A new notification replaces the one on show and restarts the timer.
        StopAllCoroutines();
        StartCoroutine(HideCor());
    }

    IEnumerator HideCor()
    {
        var hideTime = Time.realtimeSinceStartup + showTime;
        while (Time.realtimeSinceStartup <= hideTime)
        {
            yield return null;
        }

        if (notificationPanel != null)
        {
            notificationPanel.SetActive(false);
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
