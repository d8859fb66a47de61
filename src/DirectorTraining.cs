/*
 * Runs a timed training level that keeps respawning targets and turns the final score into a star
 * rating. FindElements reads the level settings and aims each respawn point, and it sets
 * respawnPositions, maxGameTime and cooldownWait, so it must run before DirectorStart.
 * DirectorStart then starts the game timer and a loop that tops targets up to maxTargetsCount,
 * cycling through the respawn points. Only the master client creates targets. SetLevelRating
 * converts the score into stars relative to startWaveScore and saves the result per scene in
 * PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirectorTraining : Director
{
    public GameObject targetPrefab;
    private GameObject[] respawnPositions;

    public int maxTargetsCount = 4;
    private GameObject spawnedObject;
    private NetworkAgent na;
    LevelsPVEStatsContainer levelsPVEStatsContainer;
    LevelsPVEStats levelsPVEStats;
    const string pathLevelsPVEStatsContainer = "LevelsPVEStatsCollection";

    int myLevNum;

    /// <summary>
    /// Score reference read from the level's stats; the star thresholds are fractions of it.
    /// </summary>
    int startWaveScore;
    int spawnPosCount;
    float maxGameTime;

    WaitForSeconds cooldownWait;

    /// <summary>
    /// Round-robin index into respawnPositions; it wraps to 0 at spawnPosCount.
    /// </summary>
    int currentSpawnPosNum;
    int spawnedTargetsCount;
    
    public override void DirectorStart()
    {
        base.DirectorStart();
        GameManager gm = ObjectFinder.GetGameManager();
        if (gm != null)
            gm.SetUpTimer(maxGameTime);
        StartCoroutine(TargetsSpawnCor());
    }

    public override void SetLevelRating()
    {
        int total_stars = 0;
        // With startWaveScore 600, stars start above 200 and one is added per 100 points, so a
        // score of 450 gives floor(250 / 100) = 2.
        if (ScoreManager.GetScore() > startWaveScore / 3f)
            total_stars = (int)Mathf.Floor((ScoreManager.GetScore() - startWaveScore / 3f) / (startWaveScore / 6f));
        total_stars = Mathf.Clamp(total_stars, 0, 5);

        int old_stars = PlayerPrefs.GetInt(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, 0);
        // A value is written only when the scene already has a positive entry and the new
        // total_stars + 1 beats it, so the stored value ranges from 1 to 6. For example, an old
        // value of 2 and a total of 2 store 3.
        if (old_stars > 0 && (total_stars + 1) > old_stars)
        {
            PlayerPrefs.SetInt(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, total_stars + 1);
            PlayerPrefs.Save();
        }
    }

    IEnumerator TargetsSpawnCor()
    {
        // Loops until the component stops: every 0.5 s it spawns at most one target while fewer
        // than maxTargetsCount are counted.
        while (true)
        {
            yield return cooldownWait;
            // Counted with the same 777 value that SpawnTarget passes to SetCharacter.
            spawnedTargetsCount = SearchableCharacter.CountSearchableCharacters(777, true);
            if (spawnedTargetsCount < maxTargetsCount)
            {
                SpawnTarget(respawnPositions[currentSpawnPosNum].transform.position);
                // The index advances on every client, though only the master actually
                // instantiates. With 3 points the order is 0, 1, 2, 0.
                currentSpawnPosNum++;
                if (currentSpawnPosNum >= spawnPosCount)
                    currentSpawnPosNum = 0;
            }
        }
    }

    public void SpawnTarget(Vector3 spawnPos)
    {
        if (PhotonNetwork.isMasterClient)
        {
            // A scene object is used, so the target is not tied to the client that created it.
            spawnedObject = PhotonNetwork.InstantiateSceneObject(targetPrefab.name, spawnPos, Quaternion.identity, 0, null);
            na = spawnedObject.GetComponent<NetworkAgent>();
            if (na != null)
            {
                na.SetCharacter(777, 777);
            }
        }
    }

    protected override void FindElements()
    {
        base.FindElements();
        
        GetSceneSettings();

        respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
        spawnPosCount = respawnPositions.Length;
        if (respawnPositions != null)
        {
            Vector3 point = GameObject.Find("PlayerSpawnPosPVE").transform.position;
            for (int i = 0; i < respawnPositions.Length; i++)
            {
                // Zeroing y keeps the look direction horizontal, so each respawn point turns only
                // around its vertical axis to face the player spawn.
                var targetPosition = point - respawnPositions[i].transform.position;
                targetPosition.y = 0.0f;
                var targetRotation = Quaternion.LookRotation(targetPosition);
                respawnPositions[i].transform.rotation = targetRotation;
            }
        }
        cooldownWait = new WaitForSeconds(0.5f);
    }

    void GetSceneSettings()
    {
        // Takes the first run of digits in the scene name, e.g. "Training3" gives 3. If there is
        // none, myLevNum keeps its previous value, which is 0 on first use.
        System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, @"(\d+)");

        if (m.Success)
        {
            myLevNum = int.Parse(m.Groups[1].Value);
        }

        levelsPVEStatsContainer = LevelsPVEStatsContainer.Load(pathLevelsPVEStatsContainer);
        // The level number is used directly as the list index.
        levelsPVEStats = levelsPVEStatsContainer.LevelsPVEStatsList[myLevNum];

        maxGameTime = levelsPVEStats.MaxGameTime;

        startWaveScore = levelsPVEStats.StartWaveScore;
    }
}
