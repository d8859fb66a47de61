using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu scene's manager: the click sound of the menu buttons, and the notice about a lost
/// connection that GameManager.ExitOnDisconnect leaves for the menu.
/// </summary>
public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Key parts that CrystalsManager appends to its own keys. Changing either one means existing
    /// saves are decrypted with a different key.
    /// </summary>
    public const string MidState = "MID_KEY_PLACEHOLDER";
    public const string EndState = "END_KEY_PLACEHOLDER";

    public AudioSource clickSource;

    /// <summary>
    /// Panel shown on start when the last match ended with a lost connection; its text gets the
    /// translated reason.
    /// </summary>
    public GameObject disconnectedPanel;
    public Text disconnectedText;

    const string disconnectedMsgPrefKey = "DisconnectedMsg";

    void Start()
    {
        // GameManager writes 2 for a ping timeout and 1 for any other disconnect; 0 means none.
        int disconnectedMsg = PlayerPrefs.GetInt(disconnectedMsgPrefKey, 0);

        if (disconnectedMsg != 0)
        {
            string key = disconnectedMsg == 2 ? "MaxPingExceededText" : "DisconnectedText";
            string message = LocalisationManager.Translate(key);
            Debug.Log(message);

            if (disconnectedText != null)
            {
                disconnectedText.text = message;
            }
            if (disconnectedPanel != null)
            {
                disconnectedPanel.SetActive(true);
            }

            // Shown once: the key is cleared so the next menu start stays quiet.
            PlayerPrefs.DeleteKey(disconnectedMsgPrefKey);
            PlayerPrefs.Save();
        }
    }

    public void clickPlay()
    {
        if (SettingsManager.enableSounds && clickSource != null)
        {
            clickSource.Play();
        }
    }
}
