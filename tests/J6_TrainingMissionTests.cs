/*
 * Runs the training level on the engine's simulated clock and checks its mission rules: team 777
 * targets appearing in turn at the Respawn-tagged points and facing the player spawn, at most four
 * alive with a dead one replaced, spawning only as master, the timer taken from the scene name,
 * and star ratings kept in PlayerPrefs under the scene name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static J1J7Scene;

public class J6_TrainingMissionTests
{
    [Fact]
    public void J6_TargetsAppearInTurnAtTheRespawnPointsTurnedToThePlayerSpawnAsTheTimerRuns()
    {
        Begin();
        TrainingLevel.Load();
        Engine.Run(2.1f);

        GameObject[] points = GameObject.FindGameObjectsWithTag("Respawn");
        NetworkAgent[] targets = Targets();
        Assert.Equal(4, targets.Length);
        Vector3 playerSpawn = GameObject.Find("PlayerSpawnPosPVE").transform.position;
        for (int i = 0; i < points.Length; i++)
        {
            Assert.True(Vector3.Distance(points[i].transform.position, targets[i].transform.position) < 0.001f);
            Assert.Equal(777, targets[i].TeamId);
            Vector3 toPlayer = playerSpawn - points[i].transform.position;
            // Only the horizontal direction counts: with y zeroed, a target turned to the player
            // spawn's bearing passes even if the heights differ.
            toPlayer.y = 0f;
            Assert.True(Vector3.Angle(points[i].transform.forward, toPlayer) < 0.1f);
        }
        Assert.Equal("2:58", Find<Text>("TimerText").text);
        AssertNoErrors();
    }

    [Fact]
    public void J6_NoMoreThanTheMaximumAndADeadTargetIsReplacedAtTheNextPoint()
    {
        Begin();
        TrainingLevel.Load();
        for (int frame = 0; frame < 300; frame++)
        {
            Engine.Frame();
            Assert.True(Targets().Length <= 4);
        }

        // Killing the third target frees a place, and its replacement appears at the first point,
        // the turn having gone past all four.
        Kill(Targets()[2], PlayerSpawner.PlayerId);
        Engine.Frame();
        Assert.Equal(3, Targets().Length);
        Engine.Run(0.5f);

        NetworkAgent[] targets = Targets();
        Assert.Equal(4, targets.Length);
        Vector3 firstPoint = GameObject.FindGameObjectsWithTag("Respawn")[0].transform.position;
        Assert.True(Vector3.Distance(firstPoint, targets[3].transform.position) < 0.001f);
    }

    [Fact]
    public void J6_AClientThatIsNotTheMasterSpawnsNoTargetAndKeepsWaiting()
    {
        Begin();
        TrainingLevel.Load();
        // With offline mode off this client is not master, so no target spawns; turning it back on
        // lets spawning go on.
        PhotonNetwork.offlineMode = false;
        Engine.Run(1f);
        Assert.Empty(Targets());

        PhotonNetwork.offlineMode = true;
        Engine.Run(1f);
        Assert.NotEmpty(Targets());
        AssertNoErrors();
    }

    [Fact]
    public void J6_TimerTakesTheTimeOfTheLevelInTheSceneName()
    {
        Begin();
        Engine.RegisterScene("game_level2", TrainingLevel.Build);
        SceneManager.LoadScene("game_level2");
        Engine.Run(1f);
        Assert.Equal("3:59", Find<Text>("TimerText").text);
    }

    [Fact]
    public void J6_StarsFollowTheScoreAndAreSavedOnlyOverALowerExistingRating()
    {
        // Each tuple is saved rating, score, expected stored rating: 450 lifts a saved 1 to 3, 200
        // leaves 1, a saved 5 outranks 500, and 100000 reaches 6.
        foreach ((int saved, int score, int expected) in new[] { (0, 500, 0), (1, 450, 3), (1, 200, 1), (5, 500, 5), (1, 100000, 6) })
        {
            Begin();
            // Only a positive rating is preset, so in the first case the key stays unset and
            // GetInt's default 0 shows that GameOver stored nothing.
            if (saved > 0)
            {
                PlayerPrefs.SetInt(TrainingLevel.SceneName, saved);
            }
            GameManager gameManager = Load();
            ScoreManager.ChangeScore(score);
            gameManager.GameOver(true, PlayerSpawner.TeamId);
            Assert.Equal(expected, PlayerPrefs.GetInt(TrainingLevel.SceneName));
        }
    }
}
