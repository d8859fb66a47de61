/*
 * Checks what the game shows when a match starts and how GameManager switches screens: the
 * tutorial that precedes training until both of its pages are recorded, the online respawn screen,
 * held Escape, the leaderboard's login path, going back with Previous, the settings panel, and the
 * extras each game or menu screen turns on. Each test resets through J1J7Scene.Begin, loads
 * through TrainingLevel.Load or Load, runs simulated time and reads the active screen through
 * Shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static J1J7Scene;
using ScreenType = UIScreen.UIScreenType;

public class J1_MatchStartTests
{
    [Fact]
    public void J1_TrainingStartsOnTheTutorialWhoseButtonRespawnsThePlayer()
    {
        // No tutorial key is stored, so the tutorial screen opens on its fire page.
        Begin(tutorialsShown: false);
        TrainingLevel.Load();
        Engine.Run(0.1f);

        Assert.Equal(ScreenType.GameTutorialUI, Shown());
        Assert.True(Find<Transform>("TutorialFire").gameObject.activeSelf);
        // Start leaves the tutorial and spawns the player, whose health reads the full 500.
        Find<Button>("StartButton").onClick.Invoke();
        Engine.Run(0.1f);

        Assert.Equal(ScreenType.GameMainUI, Shown());
        Assert.Equal(500f, Player().currentHealth);
        AssertNoErrors();
    }

    [Fact]
    public void J1_TutorialComesFirstUntilEveryTutorialWasShown()
    {
        Begin(tutorialsShown: false);
        // Only the aim page is marked, so the first load still opens the tutorial.
        PlayerPrefs.SetInt("TutorialShownTutorialAim", 1);
        TrainingLevel.Load();
        Engine.Run(0.1f);
        Assert.Equal(ScreenType.GameTutorialUI, Shown());

        // That tutorial recorded both pages, so the next start skips it.
        TrainingLevel.Load();
        Engine.Run(0.1f);
        // With both pages recorded, training opens on the PvE respawn screen, labelled RESPAWN.
        Assert.Equal(ScreenType.GameRespawnUIPVE, Shown());
        Assert.Equal("RESPAWN", Find<Text>("RespawnText").text);
    }

    [Fact]
    public void J1_OnlineStartsOnTheNetworkRespawnScreenWithoutCooldown()
    {
        Begin();
        // In a Deathmatch room the first screen is the network respawn screen, with its button
        // already usable and no countdown text.
        Online(PlayerSpawner.GameMode.Deathmatch);
        Load();

        Assert.Equal(ScreenType.GameRespawnUI, Shown());
        UIGameTimers timers = Object.FindObjectOfType<UIGameTimers>();
        Assert.True(timers.respawnButton.interactable);
        Assert.Equal("", timers.respawnTimerText.text);
    }

    [Fact]
    public void J1_HeldEscapeGoesToTheDefaultScreenOncePerHalfSecond()
    {
        Begin();
        GameManager gameManager = Load();
        // The key stays held across frames. The first frame switches to the main screen. After a
        // switch away, the held key acts again only after about half a second: not at 0.4 s, but
        // by 0.6 s.
        Engine.SetKey(KeyCode.Escape, true);
        Engine.Frame();
        Assert.Equal(ScreenType.GameMainUI, Shown());

        gameManager.ChangeMode(ScreenType.GameRespawnUIPVE);
        Engine.Run(0.4f);
        Assert.Equal(ScreenType.GameRespawnUIPVE, Shown());
        Engine.Run(0.2f);
        Assert.Equal(ScreenType.GameMainUI, Shown());
    }

    [Fact]
    public void J1_LeaderboardWithoutSignInOpensTheLoginScreen()
    {
        Begin();
        GameManager gameManager = Load();
        // With the flag cleared and no sign-in, ShowLeaderboard opens the login screen and sets
        // the flag back to true.
        GooglePGSHelper.ShowLeaderboardAfterLogin = false;

        gameManager.ShowLeaderboard();

        Assert.Equal(ScreenType.GameLoginUI, Shown());
        Assert.True(GooglePGSHelper.ShowLeaderboardAfterLogin);
    }

    [Fact]
    public void J1_PreviousReturnsToTheScreenBefore()
    {
        Begin();
        GameManager gameManager = Load();
        // Right after Load, the screen before is the PvE respawn screen. After RespawnPlayer moves
        // on, Previous leads back to it again.
        gameManager.ChangeMode(ScreenType.Previous);
        Assert.Equal(ScreenType.GameRespawnUIPVE, Shown());

        gameManager.RespawnPlayer();
        gameManager.ChangeMode(ScreenType.Previous);
        Assert.Equal(ScreenType.GameRespawnUIPVE, Shown());
    }

    [Fact]
    public void J1_SettingsPanelOpensOnce()
    {
        Begin();
        GameManager gameManager = Load();
        GameObject panel = Child("SettingsPanel", gameManager.gameObject);
        Text title = Child("SettingsText", panel).AddComponent<Text>();
        // The panel starts inactive and is set as GameManager.settingsPanel. The counter shows
        // that a second ShowSettingsScreen raises no further activation event while the panel is
        // open, and the title reads SETTINGS.
        panel.SetActive(false);
        gameManager.settingsPanel = panel.AddComponent<UISingleScreenControlsSettings>();
        int opened = 0;
        EventsAgregator.ControlElementsSettingsScreenActivatedEvent count = () => opened++;
        EventsAgregator.OnControlElementsSettingsScreenActivated += count;

        gameManager.ShowSettingsScreen();
        gameManager.ShowSettingsScreen();
        EventsAgregator.OnControlElementsSettingsScreenActivated -= count;

        Assert.Equal(1, opened);
        Assert.True(panel.activeSelf);
        Assert.Equal("SETTINGS", title.text);
    }

    [Fact]
    public void J1_GameScreensShowExtraUiOutsideTheLobbyAndTheUnlockBonus()
    {
        // The lobby and the training scene each get a fresh game. AdditionalUI is active only
        // outside the lobby, while the health bars canvas is enabled in both.
        foreach (string scene in new[] { "lobby", TrainingLevel.SceneName })
        {
            Begin();
            GameManager gameManager = Load(scene);
            gameManager.RespawnPlayer();
            Assert.Equal(scene != "lobby", Find<Transform>("AdditionalUI").gameObject.activeSelf);
            Assert.True(Object.FindObjectOfType<UIScreenGame>().HealthBarsCanvas.enabled);
        }

        // The training scene from the last pass stays loaded. Its mission complete screen shows an
        // unlock bonus of 0 and disables the health bars canvas.
        UIScreenGame gameScreen = Object.FindObjectOfType<UIScreenGame>();
        Object.FindObjectOfType<GameManager>().ChangeMode(ScreenType.GameMissionCompleteUI);
        Assert.Equal("0", Find<Text>("UnlockBonusText").text);
        Assert.False(gameScreen.HealthBarsCanvas.enabled);
    }

    [Fact]
    public void J1_MenuScreensHideSignInPanelsOffAndroidAndConnectWhileShown()
    {
        Begin();
        // Offline mode is on before activation. The settings screen moves both sign-in panels to
        // y=-1000 and deactivates their parent, which matches the test name's off-Android case.
        PhotonNetwork.offlineMode = true;
        GameObject gpPanels = new GameObject("GooglePlayPanels");
        UIScreenSettings settings = new GameObject("SettingsScreen").AddComponent<UIScreenSettings>();
        settings.gpSignInPanel = Child("SignIn", gpPanels);
        settings.gpSignedInPanel = Child("SignedIn", gpPanels);
        settings.gpSignInPanel.AddComponent<RectTransform>();
        settings.gpSignedInPanel.AddComponent<RectTransform>();
        new GameObject("NetworkLauncher").AddComponent<NetworkLauncher>();
        UIScreenMultiplayer multiplayer = new GameObject("MultiplayerScreen").AddComponent<UIScreenMultiplayer>();

        settings.ActivateScreen();
        Assert.Equal(new Vector2(0f, -1000f), settings.gpSignInPanel.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(new Vector2(0f, -1000f), settings.gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition);
        Assert.False(gpPanels.activeSelf);

        // While shown, the multiplayer screen connects and joins the lobby with offline mode off;
        // deactivating it disconnects.
        multiplayer.ActivateScreen();
        Assert.True(PhotonNetwork.connected && PhotonNetwork.insideLobby && !PhotonNetwork.offlineMode);
        multiplayer.DeactivateScreen();
        Assert.False(PhotonNetwork.connected);
    }
}
