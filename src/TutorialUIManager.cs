using UnityEngine;

/// <summary>
/// Holds the tutorial pages. Each page shown is recorded in PlayerPrefs under
/// "TutorialShown" + its object name, so the tutorial screen is skipped once every page was seen.
/// </summary>
public class TutorialUIManager : MonoBehaviour
{
    public GameObject[] pages = new GameObject[0];

    const string shownKey = "TutorialShown";

    public void ShowTutorial()
    {
        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].SetActive(true);
            PlayerPrefs.SetInt(shownKey + pages[i].name, 1);
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// True when every page has been shown before; with no pages there is nothing to show.
    /// </summary>
    public bool AllTutorialsShown()
    {
        for (int i = 0; i < pages.Length; i++)
        {
            if (PlayerPrefs.GetInt(shownKey + pages[i].name, 0) == 0)
                return false;
        }
        return true;
    }
}
