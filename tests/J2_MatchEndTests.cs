/*
 * Checks how a match ends and what follows. This covers the training timer's win, running out of
 * PvE lives, the network respawn countdown, GameOver's team handling and win bonus, exiting,
 * disconnect notices the menu shows, and restart, share and rate. Tests load the training level,
 * sometimes inside an online room of a given mode through Online, kill the player with Kill, and
 * then read GameManager's GameIsOver and Win, the shown screen, ScoreManager and PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static J1J7Scene;
using GameMode = PlayerSpawner.GameMode;
using ScreenType = UIScreen.UIScreenType;

public class J2_MatchEndTests
{
    [Fact]
    public void J2_TrainingMatchIsWonWhenTheTimerRunsOut()
    {
        Begin();
        TrainingLevel.Load();
        Engine.Run(0.1f);
        GameManager gameManager = Object.FindObjectOfType<GameManager>();
        gameManager.RespawnPlayer();

        // The training timer lasts 180 s: still running at 179.6 s, over by 180.6 s. It ends as a
        // win on the game over screen, with the timer text at 0:00.
        Engine.Run(179.5f);
        Assert.False(gameManager.GameIsOver);
        Engine.Run(1f);

        Assert.True(gameManager.GameIsOver);
        Assert.True(gameManager.Win);
        Assert.Equal(ScreenType.GameOverUI, Shown());
        Assert.Equal("0:00", Find<Text>("TimerText").text);
        AssertNoErrors();
    }

    [Fact]
    public void J2_LastPveLifeEndsTheMatchLostAndALaterDeathReopensNothing()
    {
        Begin();
        GameManager gameManager = Load();
        Director director = Object.FindObjectOfType<Director>();
        // There are three lives. The first two deaths open the PvE respawn screen with
        // RespawnCount at 2, then 1. The third death ends the match with RespawnCount still at 1,
        // so Math.Max gives the expected 2, 1, 1.
        for (int livesLeft = 2; livesLeft >= 0; livesLeft--)
        {
            gameManager.RespawnPlayer();
            Engine.Run(0.1f);
            Kill(Player(), 777);
            Engine.Run(0.1f);
            Assert.Equal(livesLeft > 0 ? ScreenType.GameRespawnUIPVE : ScreenType.GameOverUI, Shown());
            Assert.Equal(System.Math.Max(livesLeft, 1), director.RespawnCount);
        }
        Assert.True(gameManager.GameIsOver);
        Assert.False(gameManager.Win);
        // Running on past the 180 s timer does not turn the loss into a win.
        Engine.Run(181f, 0.5f);
        Assert.False(gameManager.Win);

        // On a fresh load, GameOver(true) followed by a death keeps the win, shows the game over
        // screen and leaves all 3 lives.
        gameManager = Load();
        gameManager.RespawnPlayer();
        Engine.Run(0.1f);
        gameManager.GameOver(true, PlayerSpawner.TeamId);
        Kill(Player(), 777);
        Engine.Run(1.5f);
        Assert.Equal(ScreenType.GameOverUI, Shown());
        Assert.Equal(3, Object.FindObjectOfType<Director>().RespawnCount);
        Assert.True(gameManager.Win);
        AssertNoErrors();
    }

    [Fact]
    public void J2_APlayerDeathInTheTrainingLevelUsesALifeAndOpensTheRespawnScreen()
    {
        Begin();
        TrainingLevel.Load();
        Engine.Run(0.1f);
        Object.FindObjectOfType<GameManager>().RespawnPlayer();
        Engine.Run(0.1f);
        Kill(Player(), 777);
        Engine.Run(0.1f);

        Assert.Equal(ScreenType.GameRespawnUIPVE, Shown());
        Assert.Equal(2, Object.FindObjectOfType<Director>().RespawnCount);
        AssertNoErrors();
    }

    [Fact]
    public void J2_NetworkModesRespawnAfterThreeOrTenSeconds()
    {
        // Timeline after the kill: the countdown text appears at once, the main screen is still
        // shown at 0.9 s, and the respawn screen is shown by 1.1 s. The button is disabled at
        // seconds-0.1 and enabled at seconds, so for Deathmatch at 2.9 s and 3.0 s.
        foreach ((GameMode mode, int seconds) in new[] { (GameMode.Deathmatch, 3), (GameMode.CoopAssault, 10) })
        {
            Begin();
            Online(mode);
            GameManager gameManager = Load();
            UIGameTimers timers = Object.FindObjectOfType<UIGameTimers>();
            gameManager.RespawnPlayerPVP();
            Engine.Run(0.1f);
            Kill(Player(), 777);

            Assert.Equal(seconds.ToString(), timers.respawnTimerText.text);
            Engine.Run(0.9f);
            Assert.Equal(ScreenType.GameMainUI, Shown());
            Engine.Run(0.2f);
            Assert.Equal(ScreenType.GameRespawnUI, Shown());
            Engine.Run(seconds - 1.2f);
            Assert.False(timers.respawnButton.interactable);
            Engine.Run(0.1f);
            Assert.True(timers.respawnButton.interactable);
            AssertNoErrors();
        }
    }

    [Fact]
    public void J2_GameOverForAnotherTeamInvertsTheResultAndOnlyTheFirstCounts()
    {
        foreach (bool forMyTeam in new[] { true, false })
        {
            Begin();
            GameManager gameManager = Load();
            // The first GameOver decides the result: a win for this team counts as a win, and a
            // win for TeamId+1 counts as a loss. The second call, with the opposite outcome,
            // changes nothing, and the restart countdown reads 5.
            gameManager.GameOver(true, forMyTeam ? PlayerSpawner.TeamId : PlayerSpawner.TeamId + 1);
            gameManager.GameOver(!forMyTeam, PlayerSpawner.TeamId);

            Assert.Equal(forMyTeam, gameManager.Win);
            Assert.Equal(ScreenType.GameOverUI, Shown());
            Assert.Equal("5", Object.FindObjectOfType<UIGameTimers>().restartTimerText.text);
        }
    }

    [Fact]
    public void J2_WinBonusDependsOnTheModeAndCoopLevel()
    {
        // The win bonus is 0 in training, 10000 in Deathmatch and 30000 for CoopAssault on
        // game_level3. It is read back as the score after GameOver.
        foreach ((GameMode mode, string scene, int bonus) in new[] { (GameMode.Training, "game_level1", 0),
            (GameMode.Deathmatch, "game_level1", 10000), (GameMode.CoopAssault, "game_level3", 30000) })
        {
            Begin();
            if (mode != GameMode.Training)
            {
                Online(mode);
            }
            Load(scene).GameOver(true, PlayerSpawner.TeamId);
            Assert.Equal(bonus, ScoreManager.GetScore());
        }
    }

    [Fact]
    public void J2_ExitSettlesTheMatchExceptInDefence()
    {
        foreach (GameMode mode in new[] { GameMode.Training, GameMode.Defence })
        {
            Begin();
            // The scene's PlayerPrefs entry starts at 1. Exiting training with 500 score ends the
            // match and leaves 4 there. Exiting Defence leaves the match open and the entry at 1.
            // Both return to the menu without a disconnect notice.
            PlayerPrefs.SetInt(TrainingLevel.SceneName, 1);
            if (mode == GameMode.Defence)
            {
                Online(mode);
            }
            GameManager gameManager = Load();
            ScoreManager.ChangeScore(500);

            gameManager.exit();

            Assert.Equal("menu", SceneManager.GetActiveScene().name);
            Assert.Equal(mode != GameMode.Defence, gameManager.GameIsOver);
            Assert.Equal(mode == GameMode.Defence ? 1 : 4, PlayerPrefs.GetInt(TrainingLevel.SceneName));
            Assert.False(PlayerPrefs.HasKey("DisconnectedMsg"));
        }
    }

    [Fact]
    public void J2_DisconnectLeavesItsReasonForTheMenuToShowOnce()
    {
        Begin();
        RegisterMenu();
        // Each case pairs a disconnect cause with the stored DisconnectedMsg code and the menu's
        // text. ExitOnDisconnect with the ping flag stores 2, and a plain Disconnect stores 1.
        foreach ((bool maxPingExceeded, int message, string text) in new[] {
            (true, 2, "Disconnected: the ping was too high."),
            (false, 1, "Connection to the server was lost.") })
        {
            Online(GameMode.Deathmatch);
            GameManager gameManager = Load();

            if (maxPingExceeded)
                gameManager.ExitOnDisconnect(false, true);
            else
                PhotonNetwork.Disconnect();

            Assert.True(gameManager.GameIsOver);
            Assert.Equal(message, PlayerPrefs.GetInt("DisconnectedMsg"));
            // One frame brings up the menu, which shows the panel with its text and deletes the
            // key, so the notice appears only once.
            Engine.Frame();
            MenuManager menu = Object.FindObjectOfType<MenuManager>();
            Assert.True(menu.disconnectedPanel.activeSelf);
            Assert.Equal(text, menu.disconnectedText.text);
            Assert.False(PlayerPrefs.HasKey("DisconnectedMsg"));
        }
    }

    [Fact]
    public void J2_ADroppedConnectionInAnOfflineMatchLeavesNoNotice()
    {
        Begin();
        GameManager gameManager = Load();

        // In an offline match a dropped connection still ends the match but stores no notice.
        PhotonNetwork.Disconnect();

        Assert.True(gameManager.GameIsOver);
        Assert.False(PlayerPrefs.HasKey("DisconnectedMsg"));
    }

    [Fact]
    public void J2_RestartOnlyInLocalModesAfterItsCooldownThenShareAndRate()
    {
        Begin();
        GameManager gameManager = Load();
        Button restart = Find<Button>("RestartButton");
        // Restart is offered in the local match. After a loss with 1200 points, the button stays
        // disabled while its cooldown runs.
        Assert.True(gameManager.GetRestartButtonStatus());
        ScoreManager.ChangeScore(1200);
        gameManager.GameOver(false, PlayerSpawner.TeamId);
        Assert.False(restart.interactable);

        // Share and Rate are observed through the log: the share text carries the 1200 points, and
        // Rate opens the store page.
        gameManager.Share();
        gameManager.Rate();
        Assert.Contains("putExtra(EXTRA_TEXT, I've just got 1200 points", Log.ToString());
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", Log.ToString());

        // After 5.1 s the button is enabled, and pressing it reloads the scene with a new
        // GameManager. In an online Deathmatch room, restart is not offered.
        Engine.Run(5.1f);
        Assert.True(restart.interactable);
        restart.onClick.Invoke();
        Assert.NotSame(gameManager, Object.FindObjectOfType<GameManager>());

        Begin();
        Online(GameMode.Deathmatch);
        Assert.False(Load().GetRestartButtonStatus());
    }
}
