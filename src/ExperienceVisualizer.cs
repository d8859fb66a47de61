using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns experience into a level and back, and shows the local player's level in the scene. Levels
/// are zero-based and of equal size: levelsCount levels share 0..maxExperience.
/// </summary>
public class ExperienceVisualizer : MonoBehaviour
{
    public static int maxExperience = 100000;
    const int levelsCount = 10;

    /// <summary>
    /// One sprite per level, indexed by the zero-based level.
    /// </summary>
    public Sprite[] levelSprites;
    public Text levelText;

    private static ExperienceVisualizer _instance;

    void Start()
    {
        UpdateExperienceVisualisation(CrystalsManager.GetExperienceCount(), true);
    }

    private static ExperienceVisualizer instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (ExperienceVisualizer)FindObjectOfType(typeof(ExperienceVisualizer));
            }
            return _instance;
        }
    }

    private static float ExperiencePerLevel()
    {
        return (float)maxExperience / levelsCount;
    }

    /// <summary>
    /// The level for an experience count, capped at the top level.
    /// </summary>
    public static int GetLevel(int exp)
    {
        int level = Mathf.FloorToInt(exp / ExperiencePerLevel());
        return Mathf.Clamp(level, 0, levelsCount - 1);
    }

    /// <summary>
    /// The local player's saved experience as a fractional level, e.g. 2.5 half way through level 2.
    /// </summary>
    public static float GetLevelFloat()
    {
        return CrystalsManager.GetExperienceCount() / ExperiencePerLevel();
    }

    /// <summary>
    /// The experience count for a fractional level; the inverse of GetLevelFloat.
    /// </summary>
    public static int GetExpCount(float level)
    {
        return Mathf.RoundToInt(level * ExperiencePerLevel());
    }

    /// <summary>
    /// The scene instance's sprite for a zero-based level, or null when there is none.
    /// </summary>
    public static Sprite GetLevelSprite(int level)
    {
        ExperienceVisualizer visualizer = instance;
        if (visualizer == null || visualizer.levelSprites == null)
            return null;

        if (level < 0 || level >= visualizer.levelSprites.Length)
            return null;

        return visualizer.levelSprites[level];
    }

    /// <summary>
    /// Shows the level for exp in the scene instance's text, counted from 1. localData is false
    /// for experience read from the cloud; both are shown the same way.
    /// </summary>
    public static void UpdateExperienceVisualisation(int exp, bool localData)
    {
        ExperienceVisualizer visualizer = instance;
        if (visualizer == null || visualizer.levelText == null)
            return;

        visualizer.levelText.text = (GetLevel(exp) + 1).ToString();
    }
}
