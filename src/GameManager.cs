/*
 * Runs the in-match flow of the game scene. It ties static events from the ad, character-stat and
 * director classes to handlers, and picks the UI screen for each moment through the base class's
 * ChangeMode. Running out of respawns, timer expiry, GameOver calls, non-Defence exits and
 * quitting all lead into GameOverHandler, which adds any win score, updates the level rating,
 * reports to the leaderboard and builds the share text. The gameOver flag makes that outcome
 * one-time. Crystals are spent on repairs and ammo packs, and earned from score, ads, pickups and
 * level unlocks. Awake initialises the static managers before FindComponents caches scene objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : UIManager 
{
    /// <summary>
    /// Optional; ShowOrbitalSupportButton does nothing when it is not assigned.
    /// </summary>
    public GameObject orbitalSupportButton;
    
    private GameObject timerPanel;
    private GameObject EventSystem;
    private Text waveNumberText;
    private Text timerText;
    private string shareText;
    private string notificationMessage;
    private int levelRating;
    private int currentRating;
    private int adCrystalsCounter;
    private int unlockBonus;
    private int currentSceneNum;
    private bool crystalsGiven;
    /// <summary>
    /// Once true, it stops PlayerDestroyedProcession, GameOver, GameOverHandler, UpdateTimer,
    /// MissionCompleteProcess and delayed screen changes, so the match result is applied once.
    /// </summary>
    private bool gameOver;
    private bool win;
    /// <summary>
    /// Set by exit so that a disconnect callback during a manual exit does not run
    /// ExitOnDisconnect's loss and notification path again.
    /// </summary>
    private bool exitPricessInitiated;
    private string weaponButtonAmmoTextNow;
    
    public UISingleScreenBase settingsPanel;
    
    private GameObject adCount;
    private AdManager adManager;
    private GameObject btnRestart;
    public AudioSource bonusSource;
    private ScreenFlash screenFlash;    
    private PlayerSpawner playerSpawner;
    private Director director;
    private TutorialUIManager tutorialManager;

    /// <summary>
    /// Countdown in seconds; UpdateTimer only runs while it is positive. timerCoolDown throttles
    /// how often the text is redrawn.
    /// </summary>
    private float timeLeft;
    private float minutesLeft;
    private float secondsLeft;
    private float maxGameTime;
    private float timerCoolDown;
 
    /// <summary>
    /// Score needed per crystal. GetReward compares against the float but divides by 9999 after the
    /// cast, so a score of 25000 pays 2 crystals and a score of 9999 pays none.
    /// </summary>
    private float scoreToCrystalsPrice = 9999.99f;
    private int rewardedVideoPrice = 1;
    /// <summary>
    /// Copied into adCrystalsCounter in Start; videoAdSuccess counts it down and shows it in
    /// adCount.
    /// </summary>
    private int adCrystalsCounterStart = 3;

    /// <summary>
    /// Static events raised by RecieveAmmoPack and Repair only after a crystal has been deducted;
    /// subscribers apply the actual effect.
    /// </summary>
    public delegate void RecieveBonusEvent();
    public static event RecieveBonusEvent OnRecieveBonus;

    public delegate void RepairEvent();
    public static event RepairEvent OnRepair;

    public bool Win {get {return win;}}
    public bool GameIsOver {get {return gameOver;}}
    public int UnlockBonus {get {return unlockBonus;}}

    private void Awake()
    {
        Application.targetFrameRate = 60;

        // These run before FindComponents because it looks up the spawner and director through
        // ObjectFinder.
        LocalisationManager.Initialise();
        CrystalsManager.Initialise();
        ScoreManager.Initialise();
        ObjectFinder.Initialise();

        FindComponents();

        // Lets GetReward pay out once for this scene.
        crystalsGiven = false;
    }
    
    private void Start()
    {
        adCrystalsCounter = adCrystalsCounterStart;

        // Found by name; if the scene has no object called EventSystem, the next line throws.
        EventSystem = GameObject.Find("EventSystem");
        EventSystem.gameObject.SetActive(false);
        EventSystem.gameObject.SetActive(true);
        StartCoroutine(StartUI());
    }

    /// <summary>
    /// Local games show the tutorial screen while any tutorial is unseen, and the PVE respawn
    /// screen otherwise. Network games open the respawn screen with a zero cooldown and hide the
    /// orbital support button.
    /// </summary>
    private IEnumerator StartUI()
    {
        yield return null;//pause time is needed for characterStats in tutorialUI
        yield return null;
        if (playerSpawner.LocalGame)
        {
            if (tutorialManager != null)
            {
                if (!tutorialManager.AllTutorialsShown())
                {
                    ChangeMode(UIScreen.UIScreenType.GameTutorialUI);
                    yield break;
                }
            }
            ChangeMode(UIScreen.UIScreenType.GameRespawnUIPVE);
        } 
        else 
        { 
            ChangeMode(UIScreen.UIScreenType.GameRespawnUI);
            ObjectFinder.GetUIGameTimers().StartRespawnCooldown(0);
            ShowOrbitalSupportButton(false);
        } // в сетевой игре показываем спавн, т.к. до этого выбираем игровой класс и нужен еще один клик маузом, чтобы заспавниться
    }

    public void ShowOrbitalSupportButton(bool _show)
    {
        if (orbitalSupportButton)
        {
            orbitalSupportButton.SetActive(_show);
        }
    }

    /// <summary>
    /// Localizes before activating, so the panel opens in the current language; does nothing if it
    /// is already open.
    /// </summary>
    public void ShowSettingsScreen()
    {
        if (!settingsPanel.ScreenActivated)
        {
            settingsPanel.Localize();            
            settingsPanel.ActivateScreen();
        }
    }

    /// <summary>
    /// A positive gameTime restarts the countdown and shows the panel. Zero or less hides the panel
    /// but leaves timeLeft as it was. Without a TimerGroup in the scene the call does nothing.
    /// </summary>
    public void SetUpTimer(float gameTime)
    {
        if (timerPanel == null)
            return;

        if (gameTime > 0)
        {
            maxGameTime = gameTime;
            timeLeft = maxGameTime;
            timerCoolDown = 0;
            timerPanel.SetActive(true);
            return;
        }

        timerPanel.SetActive(false);
    }

    private void OnEnable()
    {
        eventsSubscribe();
    }

    private void OnDisable() 
    {
        // Cancels any pending ChangeModeWithDelay or escape cooldown before the static handlers
        // are removed.
        StopAllCoroutines();
        eventsUnSubscribe();
    }
    
    public void RespawnPlayer()
    {
        playerSpawner.PlayerSpawn();
        ChangeMode(UIScreen.UIScreenType.GameMainUI);
    }

    public void RespawnPlayerPVP()
    {
        playerSpawner.PlayerSpawn();
        ChangeMode(UIScreen.UIScreenType.GameMainUI);
    }

    /// <summary>
    /// Handles CharacterStats.OnPlayerDestroyed. Deathmatch and FreeForAll respawn after a 3-second
    /// cooldown, and the assault and Defence modes after 10; both show the respawn screen one
    /// second later. Other modes spend the director's respawns: with RespawnCount 2 it drops to 1
    /// and the respawn screen shows, and the next death ends the match as a loss.
    /// </summary>
    void PlayerDestroyedProcession()
    {
        if (gameOver)
            return;

        NetworkMsgVisualizer.HideChatMenu();
        
        if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Deathmatch || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.FreeForAll)
        {
            ObjectFinder.GetUIGameTimers().StartRespawnCooldown(3);
            StartCoroutine(ChangeModeWithDelay(UIScreen.UIScreenType.GameRespawnUI));
        }
        else
        if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.CoopAssault || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.TeamAssault || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Defence)
        {
            ObjectFinder.GetUIGameTimers().StartRespawnCooldown(10);
            StartCoroutine(ChangeModeWithDelay(UIScreen.UIScreenType.GameRespawnUI));
        }
        else
        {
            director = ObjectFinder.GetDirector();
            if (director.RespawnCount > 1)
            {                    
                director.RespawnCount --;
                ChangeMode(UIScreen.UIScreenType.GameRespawnUIPVE);
            }
            else
            {
                // The handler is called before gameOver is set, because it returns at once when
                // the flag is already true.
                GameOverHandler(false);
                ChangeMode(UIScreen.UIScreenType.GameOverUI);
                gameOver = true;
            }
        }

        if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.FreeForAll || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.TeamAssault)
        {
            // Runs on every death in these two modes, after the respawn cooldown has started.
            ObjectFinder.GetPlayerSpawner().TeamSwitch(2);
        }
    }
    
    /// <summary>
    /// Waits one second of real time, so a changed Time.timeScale does not stretch it. The change
    /// is dropped if the match ended during the wait.
    /// </summary>
    private IEnumerator ChangeModeWithDelay(UIScreen.UIScreenType targetType)
    {
        var waitEndTime = Time.realtimeSinceStartup + 1f;
        while (Time.realtimeSinceStartup <= waitEndTime)
        {
            yield return null;
        }

        if (!gameOver)
            ChangeMode(targetType);
    }
                    
    public void bonusSoundPlay() 
    {
        if (SettingsManager.enableSounds && bonusSource != null)
        {
            bonusSource.Play();
        }
    }

    /// <summary>
    /// Records a loss unless the match is over or in Defence mode, leaves and disconnects from
    /// Photon when online, then loads the menu scene.
    /// </summary>
    public void exit()
    {
        exitPricessInitiated = true;

        if (!gameOver && PlayerSpawner.MyGameMode != PlayerSpawner.GameMode.Defence)
        {
            GameOverHandler(false);
        }
        if (!PhotonNetwork.offlineMode)
        {
            PhotonNetwork.LeaveRoom();
            PhotonNetwork.Disconnect();
        }        
        SceneLoader.LoadLevel("menu");
    }

    /// <summary>
    /// Ignored once exit has started. For network games it saves DisconnectedMsg to PlayerPrefs, 2
    /// when the ping limit was exceeded and 1 otherwise, before loading the menu.
    /// </summary>
    public void ExitOnDisconnect(bool localGame, bool maxPingExceeded)
    {
        if (exitPricessInitiated)
            return;

        if (!gameOver && PlayerSpawner.MyGameMode != PlayerSpawner.GameMode.Defence)
        {
            GameOverHandler(false);
        }			
        if (!localGame)
        {
            Debug.LogError("Disconnected, show notification on menu start");
            if (maxPingExceeded)
            {
                PlayerPrefs.SetInt("DisconnectedMsg", 2);
            }
            else
            {
                PlayerPrefs.SetInt("DisconnectedMsg", 1);
            }
            PlayerPrefs.Save();
        }            
        SceneLoader.LoadLevel("menu");
    }

    /// <summary>
    /// Any signed delta is applied, but only a gain plays flash type 2, which also plays the bonus
    /// sound.
    /// </summary>
    public void GetCrystals(int crystalsCount)
    {
        CrystalsManager.changeCrystalsCount(crystalsCount);
        if (crystalsCount > 0)
            ScreenFlashHandler(2);
    }
        
    /// <summary>
    /// Costs one crystal, raises OnRepair, resets the orbital support cooldown and returns to the
    /// main screen. With no crystals it opens the get-crystals screen instead. RecieveAmmoPack
    /// follows the same steps with OnRecieveBonus.
    /// </summary>
    public void Repair()
    {        
        Debug.Log("repair");
        if (CrystalsManager.GetCrystalsCount() >= 1)
        {
            CrystalsManager.changeCrystalsCount(-1);
            if (OnRepair != null) OnRepair();
            ObjectFinder.GetOrbitalSupportButtonHelper().ResetCooldown();
            ChangeMode(UIScreen.UIScreenType.GameMainUI);
        } 
        else
        {
            ChangeMode(UIScreen.UIScreenType.GameGetCrystalsUI);
        }
    }
    
    public void RecieveAmmoPack()
    {        
        if (CrystalsManager.GetCrystalsCount() >= 1)
        {
            CrystalsManager.changeCrystalsCount(-1);
            if (OnRecieveBonus != null) OnRecieveBonus();
            ObjectFinder.GetOrbitalSupportButtonHelper().ResetCooldown();
            ChangeMode(UIScreen.UIScreenType.GameMainUI); 
        } 
        else
        {
            ChangeMode(UIScreen.UIScreenType.GameGetCrystalsUI);
        }
    }

    /// <summary>
    /// isWinner refers to team teamId. For the local team it is taken as given, otherwise it is
    /// inverted: isWinner true with teamId 2 while the local team is 1 gives win false.
    /// </summary>
    public void GameOver(bool isWinner, int teamId)
    {        
        if (gameOver)
            return;
        
        if (teamId == PlayerSpawner.TeamId)
        {
            win = isWinner;
        }
        else
        {
            win = !isWinner;
        }

        GameOverHandler(win);
        ObjectFinder.GetUIGameTimers().StartRestartCooldown(ObjectFinder.GetDirector().restartCooldown);
        ChangeMode(UIScreen.UIScreenType.GameOverUI);
        gameOver = true; 
    }

    /// <summary>
    /// Pays score divided by 9999, once per scene; later calls return 0 even if the score has
    /// grown.
    /// </summary>
    public int GetReward()
    { 
        if (crystalsGiven)
            return 0;
        
        var crystalGain = 0;
        var sc = ScoreManager.GetScore();    
        if (sc >= scoreToCrystalsPrice && !crystalsGiven)
        {
            crystalGain = sc / (int) scoreToCrystalsPrice;
            GetCrystals(crystalGain);
            crystalsGiven = true;
        }
            
        return crystalGain;
    }
    
    public bool GetRestartButtonStatus() 
    {        
        // Only Single, Demo and Training modes allow a restart.
        if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Single || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Demo ||
            PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Training )
        {
            return true;
        }       
        
        return false;
    }

    /// <summary>
    /// On a win, FreeForAll, Deathmatch and TeamAssault add 10000 points, and CoopAssault adds
    /// 10000 times CoopWinBonus. Other modes add nothing. The score is read after the bonus, so the
    /// leaderboard and the share text include it.
    /// </summary>
    void GameOverHandler(bool win)
    {
        if (gameOver)
            return;
        
        if (win)
        {
            if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.FreeForAll || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Deathmatch || PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.TeamAssault)
            {
                ScoreManager.ChangeScore(10000);
            }
            else
            if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.CoopAssault)
            {
                ScoreManager.ChangeScore(10000 * CoopWinBonus(currentSceneNum));
            }
        }
        
        var sc = ScoreManager.GetScore();
        
        if (ObjectFinder.GetDirector() != null)//is disable for tutorial training
        {
            ObjectFinder.GetDirector().SetLevelRating();
        }
        
        
        // Achievements and leaderboard reports only happen for a signed-in user; otherwise the
        // score is not reported.
        if (Social.Active.localUser.authenticated)
        {           
            if (win)
                UnlockAchievement();
            
            ReporScoreToLeaderboard(sc);
        }
        
        shareText = "I've just got " + sc + " points while protecting the base from evil robots in amazing #CyberSpere game. Google Play: https://play.google.com/store/apps/details?id=com.cyteno.cybersphereonline&hl=ru (FREE)";
        
        gameOver = true;
    }
    
    /// <summary>
    /// Reached from NewWaweHandler when the wave count passes the last wave. It does nothing in
    /// Deathmatch, after the game is over, or when the scene has no saved rating. In game_level3 it
    /// unlocks game_level4 on first completion and pays 4 crystals. win is set even if the level
    /// was already unlocked.
    /// </summary>
    void MissionCompleteProcess()
    {
        if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Deathmatch)
            return;
        
        if (gameOver) // action is required to be one-time
            return;
        
        int nextLevelNum = 0;
        
        if (currentRating == 0)
            return;
              
        nextLevelNum = currentSceneNum + 1;
        
        // The key stays 1 once written, so the unlock and its crystal bonus happen only once for
        // each level.
        if (PlayerPrefs.GetInt("game_level" + nextLevelNum, 0) == 0) // action is required to be one-time after each update
        {                        
            PlayerPrefs.SetInt("game_level" + nextLevelNum, 1);                        
            PlayerPrefs.SetString("lastUnlockedLevel","game_level" + nextLevelNum);
            PlayerPrefs.Save();
                
            unlockBonus = MissionCompleteBonus(currentSceneNum);
            CrystalsManager.changeCrystalsCount(unlockBonus);
                if (PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Single)            
                    ChangeMode(UIScreen.UIScreenType.GameMissionCompleteUI);
                else
                    NotificationsManager.ShowNotification(NotificationsManager.NotificationType.MissionComplete, string.Empty);
        }
        win = true;
    }

    /// <summary>
    /// Crystals paid for unlocking the level after the given scene number; any number outside 0 to
    /// 8 pays 1.
    /// </summary>
    int MissionCompleteBonus(int levelNum)
    {
        switch(levelNum)
        {
            case 0:
                return 3;
            case 1:
                return 3;
            case 2:
                return 3;
            case 3:
                return 4;
            case 4:
                return 4;
            case 5:
                return 5;
            case 6:
                return 6;
            case 7:
                return 7;
            case 8:
                return 8;
            default:
                return 1;
        }
    }
    
    /// <summary>
    /// Score multiplier for a CoopAssault win; scene 8 gives 40000 points and unknown scenes give
    /// 10000.
    /// </summary>
    int CoopWinBonus(int levelNum)
    {
        switch(levelNum)
        {
            case 0:
                return 1;
            case 1:
                return 1;
            case 2:
                return 1;
            case 3:
                return 3;
            case 4:
                return 3;
            case 5:
                return 3;
            case 6:
                return 3;
            case 7:
                return 3;
            case 8:
                return 4;
            default:
                return 1;
        }
    }

    /// <summary>
    /// Builds an Android ACTION_SEND intent of type text/plain carrying shareText and starts it
    /// from Unity's current activity, so it only works on Android. shareText is null until
    /// GameOverHandler has run.
    /// </summary>
    public void Share()
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);
        
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    public void Rate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.cyteno.cybersphereonline");
    }

    /// <summary>
    /// When signed in, it opens the leaderboard UI directly. Otherwise it sets
    /// GooglePGSHelper.ShowLeaderboardAfterLogin and switches to the login screen.
    /// </summary>
    public override void ShowLeaderboard()
    {
        if (Social.Active.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(GetLeaderboard());
        }
        else
        {
            GooglePGSHelper.ShowLeaderboardAfterLogin = true;
            ChangeMode(UIScreen.UIScreenType.GameLoginUI);
        }
    }

    void ScreenFlashHandler(int flashType)
    {
        screenFlash.VisualiseFlash(flashType);   
        if (flashType == 2)
            bonusSoundPlay();
    }

    public void ShowAd(string type)
    {
        adManager.ShowVideoAds();
    }
    
    /// <summary>
    /// Grants rewardedVideoPrice crystals, counts down the shown ad counter and returns to the
    /// screen that opened the ad.
    /// </summary>
    public void videoAdSuccess()
    {
        CrystalsManager.changeCrystalsCount(rewardedVideoPrice);
        adCrystalsCounter--;
        if (adCount != null)
            adCount.GetComponent<Text>().text = adCrystalsCounter.ToString();
       
        ChangeMode(UIScreen.UIScreenType.Previous);
    }
    
    public void videoAdFail()
    {
        ChangeMode(UIScreen.UIScreenType.GameNoAdUI);
    }
    
    public void videoAdSkipped()
    {
        ChangeMode(UIScreen.UIScreenType.Previous);
    }
    
    public void ShowMissionCompleteNotification()
    {
        NotificationsManager.ShowNotification(NotificationsManager.NotificationType.MissionComplete, string.Empty);
    }

    /// <summary>
    /// With maxWaveNum 10, wave 11 triggers MissionCompleteProcess and shows "11", while wave 4
    /// shows "4/10". A zero maximum, or Survive mode with a rating above 1, always shows the plain
    /// number.
    /// </summary>
    void NewWaweHandler(int waveNum, int maxWaveNum, bool bossWave)
    {
        if (maxWaveNum > 0 && waveNum == maxWaveNum + 1)
            MissionCompleteProcess();
        
        if (maxWaveNum == 0 || waveNum > maxWaveNum || (currentRating > 1 && PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Survive))
            notificationMessage = waveNum.ToString();
        else
            notificationMessage = waveNum + "/" + maxWaveNum;

        
        if (bossWave)
            NotificationsManager.ShowNotification(NotificationsManager.NotificationType.WaveBoss, notificationMessage);
        else
            NotificationsManager.ShowNotification(NotificationsManager.NotificationType.Wave, notificationMessage);
    }

    private void Update()
    {
        // The base class's escapeCooldown coroutine keeps a held key from calling
        // GoToDefaultScreen on every frame.
        if (Input.GetKey(KeyCode.Escape) && escapeCooldown == false)
		{
            GoToDefaultScreen();
            StartCoroutine(EscapeCooldownCor());
		}
        
        UpdateTimer();
    }
    
    private void UpdateTimer()
    {
        // A match settled before the countdown ends keeps its result; the timer stops with it.
        if (timeLeft <= 0 || gameOver)
            return;

        timeLeft -= Time.deltaTime;
        timerCoolDown += Time.deltaTime;
        // Redraws at most every half second. With 125.4 s left it shows 2:05; seconds above 59 are
        // clamped so 59.7 does not print as 60.
        if (timerCoolDown > .5f)
        {
            timerCoolDown = 0;
            minutesLeft = Mathf.Floor(timeLeft / 60);
            secondsLeft = timeLeft % 60;
            if (secondsLeft > 59)
                secondsLeft = 59;
            if (minutesLeft < 0)
            {
                minutesLeft = 0;
                secondsLeft = 0;
            }
            timerText.text = string.Format("{0:0}:{1:00}", minutesLeft, secondsLeft);
        }

        // Expiry counts as a win. gameOver is still false when GameOverHandler runs, so the win
        // score is applied.
        if (timeLeft < 0)
        {
            win = true;
            ChangeMode(UIScreen.UIScreenType.GameOverUI);
            GameOverHandler(win);
            gameOver = true;
        }
    }
    
    public void ReloadScene()
    {
        playerSpawner.RestartGame();
    }

    public void ChangeScene(int num)
    {
        // Non-master clients do nothing here.
        if (PhotonNetwork.isMasterClient)
        PhotonNetwork.LoadLevel("game_level" + num);
    }

    private void OnApplicationQuit()
    {
        // Quitting mid-match records a loss, with the same Defence exception as exit.
        if (!gameOver && PlayerSpawner.MyGameMode != PlayerSpawner.GameMode.Defence)
        {
            GameOverHandler(false);
        }
    }
    
    protected override void FindComponents()
    {        
        base.FindComponents();
        
        // Optional; when present it stays hidden until SetUpTimer gets a positive time.
        timerPanel = GameObject.Find("TimerGroup");
        if (timerPanel != null)
        {
            timerText = timerPanel.GetComponentInChildren<Text>();
            timerPanel.SetActive(false);
        }
        playerSpawner = ObjectFinder.GetPlayerSpawner();
        adManager = FindObjectOfType<AdManager>();
        director = ObjectFinder.GetDirector();
        tutorialManager = transform.GetComponentInChildren<TutorialUIManager>(true);
        
        // The level's saved rating, keyed by scene name; 0 if none, which blocks
        // MissionCompleteProcess.
        currentRating = PlayerPrefs.GetInt(SceneManager.GetActiveScene().name, 0);

        screenFlash = GetComponentInChildren<ScreenFlash>();
        
        var sceneName = SceneManager.GetActiveScene().name;
        // Takes the first run of digits, so game_level3 gives 3; with no digits currentSceneNum
        // stays 0.
        Match match = Regex.Match(sceneName, @"(\d+)");
        if (match.Success)
        {
            currentSceneNum = int.Parse(match.Groups[1].Value);
        }
    }

    private void eventsSubscribe()
    {
        // These are static events, so each handler stays attached until eventsUnSubscribe removes
        // the matching line in OnDisable.
        AdManager.onVideoAdShowFinished += videoAdSuccess;
        AdManager.onVideoAdShowFailed += videoAdFail;
        AdManager.onVideoAdShowSkipped += videoAdSkipped;
        
        CharacterStats.screenFlash += ScreenFlashHandler;
        Director.OnDisplayNewWawe += NewWaweHandler;
        CharacterStats.OnGetCrystals += GetCrystals;
        CharacterStats.OnPlayerDestroyed += PlayerDestroyedProcession;
    }
    
    private void eventsUnSubscribe()
    {
        AdManager.onVideoAdShowFinished -= videoAdSuccess;
        AdManager.onVideoAdShowFailed -= videoAdFail;
        AdManager.onVideoAdShowSkipped -= videoAdSkipped;
        
        CharacterStats.screenFlash -= ScreenFlashHandler;
        Director.OnDisplayNewWawe -= NewWaweHandler;
        CharacterStats.OnGetCrystals -= GetCrystals;
        CharacterStats.OnPlayerDestroyed -= PlayerDestroyedProcession;
    }
}
