/*
 * Keeps the current score as an encoded string and mirrors it to the main and game-over score
 * texts. Initialise must run before the score is read or changed, since it locates the texts and
 * stores the encoded zero that reads decode; each change decodes the current value, adds to it,
 * re-encodes it as scr: followed by the total, and redraws both texts.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Text.RegularExpressions;

using Assets.Scripts.Common;

public class ScoreManager : MonoBehaviour {

    string scoreStringEncrypted;
    string scoreStringDecrypted;

    Text scoreText;
    Text gameOverScoreText;

    #region PRIVATE

    private void FindElements() {
        scoreText = GameObject.Find("MainScoreText").GetComponent<Text>();

        UIManager uiManager = ObjectFinder.GetUIManager();
        Text[] textComponents = uiManager.transform.GetComponentsInChildren<Text>(true);
        for (int i = 0; i < textComponents.Length; i++) {

            // Searches inactive children too and takes the first whose name contains the text,
            // ignoring case.
            if (textComponents[i].name.IndexOf("GameOverScoreText", System.StringComparison.OrdinalIgnoreCase) != -1) {
                gameOverScoreText = textComponents[i];
                break;
            }

        }

        InstanceResetScore();
    }

    #endregion


    #region INSTANCE

    public void InstanceResetScore() {
        scoreStringEncrypted = B64X.Encode("scr:0");

        VisualiseScore(0);
    }

    public void InstanceChangeScore(int plusScore) {

        // Read through the static accessor, so the value comes from whichever ScoreManager the
        // singleton property resolves to.
        int scoreCurrent = GetScore();

        int score = scoreCurrent + plusScore;

        scoreStringDecrypted = "scr:" + score;
        scoreStringEncrypted = B64X.Encode(scoreStringDecrypted);

        VisualiseScore(score);

    }

    public int InstanceGetScore() {

        scoreStringDecrypted = B64X.Decode(scoreStringEncrypted);

        // Takes the first run of digits after decoding; the pattern has no sign, so a total of -3
        // stored as scr:-3 reads back as 3.
        Match m = Regex.Match(scoreStringDecrypted, @"(\d+)");

        if (m.Success) {
            return int.Parse(m.Groups[1].Value);
        }
        else {
            return 0;
        }

    }

    void VisualiseScore(int score) {

        if (scoreText != null) {
            scoreText.text = score.ToString();
        }

        // A missing game-over text only produces a log line; the main text is still updated when
        // it was found.
        if (gameOverScoreText != null) {
            gameOverScoreText.text = score.ToString();
        }
        else {
            Debug.Log("CANT FOND gameOverScoreText. FIx!"); //the gameoved score must be alwais visible
        }

    }

    #endregion

    #region SINGLETON

    private static ScoreManager _instance;

    public static ScoreManager instance {
        get {
            if (_instance == null) {
                _instance = (ScoreManager)FindObjectOfType(typeof(ScoreManager));

                if (_instance == null) {

                    // Built from the ScoreManager resource prefab only when none is in the scene,
                    // and only a built one is kept across scene loads.
                    GameObject go = Instantiate(Resources.Load<GameObject>("ScoreManager"));
                    _instance = go.GetComponent<ScoreManager>();
                    go.name = "(singleton) " + typeof(ScoreManager).ToString();

                    DontDestroyOnLoad(go);

                }
            }

            return _instance;
        }
    }

    int ReadString(string stringVal) {

        Match m = Regex.Match(stringVal, @"(\d+)");

        if (m.Success) {
            return int.Parse(m.Groups[1].Value);
        }
        else {
            return 0;
        }

    }

    string MakeString(int count) {
        return "CrystalsCount:" + count;
    }


    #endregion


    #region STATIC

    public static void Initialise() {
        instance.FindElements();
    }

    public static void ChangeScore(int count) {
        instance.InstanceChangeScore(count);
    }

    public static int GetScore() {
        return instance.InstanceGetScore();
    }

    #endregion
}
