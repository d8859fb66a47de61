/*
 * Keeps the stored frag limit within 1 to 50, shows it in the InputField when enabled, and saves
 * the value the user enters.
 */
using UnityEngine;
using UnityEngine.UI;

public class FragCountHandler : MonoBehaviour  
{
    public Text fragCountText;

    private InputField inputField;

    int fragCount;
    int defaultFragCount = 1;

    void OnEnable()
    {
        inputField = GetComponent<InputField>();

        // GetInt returns 0 for a missing key, which the next check raises to 1. Corrected values
        // are written back here but not flushed with Save.
        fragCount = PlayerPrefs.GetInt("FragLimit");

        // Error from PlayerBuild
        if (fragCount < defaultFragCount)
        {
            fragCount = defaultFragCount;
            PlayerPrefs.SetInt("FragLimit", fragCount);
        }

        if (fragCount > 50)
        {
            fragCount = 50;
            PlayerPrefs.SetInt("FragLimit", fragCount);
        }

        inputField.text = PlayerPrefs.GetInt("FragLimit").ToString();
    }

    public void SetFragsCount()
    {
        // Text that does not parse falls back to 1, and numbers are clamped, so "75" becomes 50
        // and "abc" becomes 1.
        if (int.TryParse(fragCountText.text, out fragCount))
        {
            if (fragCount < defaultFragCount)
            {
                fragCount = defaultFragCount;
            }

            if (fragCount > 50)
            {
                fragCount = 50;
            }
        }
        else
        {
            fragCount = defaultFragCount;
        }

        print("save text " + fragCount);

        inputField.text = fragCount.ToString();
        
        PlayerPrefs.SetInt("FragLimit", fragCount);
        PlayerPrefs.Save();
    }
}
