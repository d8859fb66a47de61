/*
 * Fills one scoreboard row from values the caller has already formatted as text, and gives the
 * local player's row the highlight background colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreRow : MonoBehaviour
{
    public Image backgroundImage;
    public Image levelImage;
    public Color regularColor;
    public Color highlightedColor;
    public Text positionText;
    public Text levelText;
    public Text nameText;
    public Text killsText;
    public Text deathsText;
    public Text scoreText;

    public void UpdateScoreRow(bool myRow, string newPositionText, int newLevel, string newNametext, string newScoreText, string newKillsText, string newDeathsText)
    {
        backgroundImage.color = myRow ? highlightedColor : regularColor;
        levelImage.sprite = ExperienceVisualizer.GetLevelSprite(newLevel);
        positionText.text = newPositionText;
        // The level is zero-based: 0 is shown as "1", and the same raw value selects the level
        // sprite.
        levelText.text = (newLevel + 1).ToString();
        nameText.text = newNametext;
        scoreText.text = newScoreText;
        killsText.text = newKillsText;
        deathsText.text = newDeathsText;
    }
}
