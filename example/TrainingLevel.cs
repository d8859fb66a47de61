/*
 * Builds the training level in code: prefabs for the player, targets, guns, bullets and health
 * bars, and a builder that makes every scene object. Register stores the prefabs under their own
 * names and hands Build to the engine as the scene's builder, so Load has to come after Register.
 * Build creates each top-level object inactive through Root, adds components and wires fields and
 * button listeners. Only at its end does it activate the roots in the order they were made. Child
 * nests objects under those roots with local values kept, so nothing wakes until its root does.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The training level "game_level1" as its scene file and prefabs hold it: the prefabs the level
/// uses, the Resources prefabs of the singletons the scripts create, and the scene objects with the
/// values a designer set in the inspector. Empty objects stand for art.
/// </summary>
public static class TrainingLevel
{
    public const string SceneName = "game_level1";

    /// <summary>
    /// Top-level objects of the current Build in creation order, held inactive until Build's final
    /// step.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// Registers the prefabs (under their names, as PhotonNetwork and Resources.Load look them up)
    /// and the scene builder.
    /// </summary>
    public static void Register()
    {
        // Resource registers each prefab under prefab.name, so these names are the lookup keys;
        // "Player" and "TrainingTarget" have to match the Resources.Load calls in Build.
        Resource(Singleton<CrystalsManager>("CrystalsManager"));
        Resource(Singleton<ObjectFinder>("ObjectFinder"));
        Resource(Singleton<ScoreManager>("ScoreManager"));
        Resource(Singleton<UpdateManager>("UpdateManager"));
        Resource(PlayerPrefab());
        Resource(TargetPrefab());
        // The parameterless Build is the one registered, so loading the scene by name builds it
        // with no extra objects.
        Engine.RegisterScene(SceneName, Build);
    }

    public static void Load()
    {
        SceneManager.LoadScene(SceneName);
    }

    public static GameObject PlayerPrefab()
    {
        GameObject player = Engine.CreatePrefab("Player");
        // The platform goes to ComponentFinder and the socket, 1 up and 0.6 forward on the
        // platform, goes to WeaponManager, both from this one hierarchy.
        Transform weaponPlatform = Child(player.transform, "WeaponPlatform").transform;
        Transform gunSocket = Child(weaponPlatform, "GunSocket").transform;
        gunSocket.localPosition = new Vector3(0f, 1f, 0.6f);
        player.AddComponent<PhotonView>();
        SphereCollider body = player.AddComponent<SphereCollider>();
        body.center = new Vector3(0f, 1f, 0f);
        body.radius = 0.8f;
        player.AddComponent<ComponentFinder>().weaponPlatform = weaponPlatform;
        player.AddComponent<CharacterStats>().maxHealth = 500f;
        player.AddComponent<NetworkAgent>();
        player.AddComponent<PlayerController>();
        WeaponManager weaponManager = player.AddComponent<WeaponManager>();
        // Each call builds a fresh Weapons prefab with its own bullet prefab, so two player
        // prefabs never share gun objects.
        weaponManager.weaponsPrefab = WeaponsPrefab();
        weaponManager.gunSocket = gunSocket;
        return player;
    }

    public static GameObject TargetPrefab()
    {
        // Targets get 100 health against the player's 500, and a body radius of 1 against the
        // player's 0.8.
        GameObject target = Engine.CreatePrefab("TrainingTarget");
        target.AddComponent<PhotonView>();
        SphereCollider body = target.AddComponent<SphereCollider>();
        body.center = new Vector3(0f, 1f, 0f);
        body.radius = 1f;
        target.AddComponent<ComponentFinder>();
        CharacterStats stats = target.AddComponent<CharacterStats>();
        stats.maxHealth = 100f;
        // Each target prefab gets its own newly built health bar prefab, with an offset of 1.
        stats.healthBarPrefab = HealthBarPrefab();
        stats.healthBarOffset = 1f;
        target.AddComponent<NetworkAgent>();
        return target;
    }

    /// <summary>
    /// The player's guns, one for each weapon id the saved defaults pick: primary 0, explosive 20,
    /// energy 30.
    /// </summary>
    public static GameObject WeaponsPrefab()
    {
        GameObject weapons = Engine.CreatePrefab("Weapons");
        // All three guns share this one bullet prefab, while each gun sets its own id, damage and
        // fire rate.
        GameObject bullet = BulletPrefab();
        Gun(weapons, "Blaster", 0, 25f, 300, bullet);
        Gun(weapons, "Launcher", 20, 60f, 60, bullet);
        Gun(weapons, "Plasma", 30, 40f, 120, bullet);
        return weapons;
    }

    public static GameObject BulletPrefab()
    {
        GameObject bullet = Engine.CreatePrefab("Bullet");
        SphereCollider collider = bullet.AddComponent<SphereCollider>();
        collider.isTrigger = true;
        collider.radius = 0.2f;
        BulletSlow slow = bullet.AddComponent<BulletSlow>();
        slow.damage = 25f;
        slow.bulletSpeed = 40f;
        slow.shootDistance = 40f;
        return bullet;
    }

    /// <summary>
    /// The bar that floats over a target after a hit.
    /// </summary>
    public static GameObject HealthBarPrefab()
    {
        // The Fill image under the Slider goes to HealthSliderHover, and the CanvasGroup sits on
        // the bar itself.
        GameObject bar = Engine.CreatePrefab("TargetHealthBar");
        GameObject slider = Child(bar.transform, "Slider");
        slider.AddComponent<Slider>();
        Image fill = Child(slider.transform, "Fill").AddComponent<Image>();
        bar.AddComponent<CanvasGroup>();
        bar.AddComponent<HealthSliderHover>().sliderImage = fill;
        return bar;
    }

    /// <summary>
    /// The scene objects. As when Unity loads a scene file, every object is made with its values
    /// first and then the scene wakes up, the GameManager (which looks the others up) last.
    /// </summary>
    public static void Build()
    {
        Build(null);
    }

    /// <summary>
    /// The scene with more under the GameManager: beforeWake gets its object while the scene is
    /// still asleep (tests add the screens and panels of other modes there).
    /// </summary>
    public static void Build(System.Action<GameObject> beforeWake)
    {
        // Clearing first means a rebuild activates only the objects of this build, not ones that
        // an earlier build left in the list.
        roots.Clear();

        GameObject mainCamera = Root("Main Camera");
        // The camera sits 24 up and 8 back, tilted 65 degrees down toward the field.
        mainCamera.transform.position = new Vector3(0f, 24f, -8f);
        mainCamera.transform.rotation = Quaternion.Euler(65f, 0f, 0f);
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CameraFollow>();

        Root("EventSystem");
        Root("PlayerSpawnPosPVE");
        // Four target spawn points, tagged Respawn and placed symmetrically about x = 0 at z 14
        // and 18.
        Vector3[] targetPoints = { new Vector3(-10f, 0f, 14f), new Vector3(-4f, 0f, 18f), new Vector3(4f, 0f, 18f), new Vector3(10f, 0f, 14f) };
        for (int i = 0; i < targetPoints.Length; i++)
        {
            GameObject point = Root("TargetSpawnPoint" + (i + 1));
            point.tag = "Respawn";
            point.transform.position = targetPoints[i];
        }

        PlayerSpawner spawner = Root("PlayerSpawner").AddComponent<PlayerSpawner>();
        spawner.gameMode = PlayerSpawner.GameMode.Training;
        // The player and target prefabs are loaded by the names Register gave them, so Build only
        // finds them after Register has run.
        spawner.playerPrefab = Resources.Load<GameObject>("Player");

        Root("DirectorTraining").AddComponent<DirectorTraining>().targetPrefab = Resources.Load<GameObject>("TrainingTarget");

        // Three objects carry the HealthSlider tag: this canvas, TextCanvasPanel and the player's
        // health panel on the main screen.
        GameObject healthBars = Root("HealthBarsCanvas");
        healthBars.tag = "HealthSlider";
        Canvas healthBarsCanvas = healthBars.AddComponent<Canvas>();
        Root("TextCanvasPanel").tag = "HealthSlider";

        // The GameManager object is also the UI canvas, and every screen is its child, which is
        // why Program finds the pad and all texts through it.
        GameObject ui = Root("GameManager");
        Canvas canvas = ui.AddComponent<Canvas>();
        GameManager gameManager = ui.AddComponent<GameManager>();
        ButtonsListener buttonsListener = ui.AddComponent<ButtonsListener>();
        GameObject flash = Child(ui.transform, "ScreenFlash");
        flash.AddComponent<Image>();
        flash.AddComponent<ScreenFlash>();

        Transform tutorial = AddScreen<UIScreenTutorial>(ui, "TutorialScreen", UIScreen.UIScreenType.GameTutorialUI);
        Label(tutorial, "TutorialText");
        GameObject aimPage = Child(tutorial, "TutorialAim");
        GameObject firePage = Child(tutorial, "TutorialFire");
        // Both tutorial pages start inactive and are handed to TutorialUIManager in the order aim,
        // then fire.
        aimPage.SetActive(false);
        firePage.SetActive(false);
        tutorial.gameObject.AddComponent<TutorialUIManager>().pages = new GameObject[] { aimPage, firePage };
        // The start button and the respawn button both call GameManager.RespawnPlayer, the same
        // call Program makes directly.
        UIButton(tutorial, "StartButton", gameManager.RespawnPlayer);

        Transform respawn = AddScreen<UIScreenSimple>(ui, "RespawnScreenPVE", UIScreen.UIScreenType.GameRespawnUIPVE);
        Label(respawn, "RespawnText");
        Button respawnButton = UIButton(respawn, "RespawnButton", gameManager.RespawnPlayer);
        Text respawnTimerText = Label(respawn, "RespawnTimerText");

        // MainScreen holds the texts that Program reads by name, the player's health slider and
        // the touch controls.
        Transform main = AddScreen<UIScreenGame>(ui, "MainScreen", UIScreen.UIScreenType.GameMainUI);
        UIScreenGame mainScreen = main.GetComponent<UIScreenGame>();
        mainScreen.gameAdditionalUI = Child(main, "AdditionalUI");
        mainScreen.HealthBarsCanvas = healthBarsCanvas;
        Label(main, "MainScoreText");
        Label(Child(main, "TimerGroup").transform, "TimerText");
        GameObject playerHealth = Child(main, "PlayerHealthSlider");
        playerHealth.tag = "HealthSlider";
        GameObject playerSlider = Child(playerHealth.transform, "Slider");
        playerSlider.AddComponent<Slider>();
        Child(playerSlider.transform, "HealthSliderFill").AddComponent<Image>();
        playerHealth.AddComponent<HealthSliderScreen>().changeColors = true;
        TouchControls(main, canvas, buttonsListener);

        Transform gameOver = AddScreen<UIScreenSimple>(ui, "GameOverScreen", UIScreen.UIScreenType.GameOverUI);
        Label(gameOver, "GameOverText");
        Label(gameOver, "ScoreText");
        Label(gameOver, "GameOverScoreText");
        Label(gameOver, "CrystalCoutText");
        Button restartButton = UIButton(gameOver, "RestartButton", gameManager.ReloadScene);
        Text restartTimerText = Label(gameOver, "RestartTimerText");

        // UIGameTimers gets two pairs: the respawn button with its timer text, and the restart
        // button with its timer text.
        UIGameTimers timers = ui.AddComponent<UIGameTimers>();
        timers.respawnButton = respawnButton;
        timers.respawnTimerText = respawnTimerText;
        timers.restartButton = restartButton;
        timers.restartTimerText = restartTimerText;

        // A single KillRow prefab serves all three kinds of kill row; it is made with
        // CreatePrefab, not Root, so Build's final loop does not activate it.
        GameObject killRow = Engine.CreatePrefab("KillRow");
        killRow.AddComponent<CanvasGroup>();
        killRow.AddComponent<KillMessage>();
        NetworkMsgVisualizer feed = Child(ui.transform, "MessageFeed").AddComponent<NetworkMsgVisualizer>();
        feed.chatButton = Child(feed.transform, "ChatButton").AddComponent<Button>();
        feed.killMessagePanelRegular = Child(feed.transform, "KillPanel").AddComponent<RectTransform>();
        feed.killMessagePanelPlayer = Child(feed.transform, "PlayerKillPanel").AddComponent<RectTransform>();
        feed.killRowPrefabRegular = feed.killRowPrefabMyFrag = feed.killRowPrefabMeFragged = killRow;

        // The hook runs after every object has been made and wired, and before any of them is
        // activated, so what it adds under ui wakes together with the GameManager root.
        if (beforeWake != null)
        {
            beforeWake(ui);
        }
        // Nothing under a root wakes before this loop reaches that root.
        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    /// <summary>
    /// The joystick (bottom left: border 200 px, knob 80 px, steering the camera too) and the touch
    /// pad over the screen's right half, whose fire area sits in its bottom right corner.
    /// </summary>
    static void TouchControls(Transform main, Canvas canvas, ButtonsListener buttonsListener)
    {
        GameObject stick = Child(main, "Joystick");
        stick.AddComponent<RectTransform>();
        JoystickAdvanced joystick = stick.AddComponent<JoystickAdvanced>();
        joystick.canvas = canvas;
        joystick.moveCamera = true;
        // The joystick's static position, border and knob are all centred at (250, 250), and the
        // static position has zero size.
        joystick.staticJoystickPositionTr = UIRect(stick.transform, "StaticJoystickPosition", new Vector2(250f, 250f), Vector2.zero);
        joystick.joystickBorderTransform = UIRect(stick.transform, "JoystickBorder", new Vector2(250f, 250f), new Vector2(200f, 200f));
        joystick.joystickImageTransform = UIRect(stick.transform, "JoystickKnob", new Vector2(250f, 250f), new Vector2(80f, 80f));
        joystick.joystickImageTransform.gameObject.AddComponent<Image>();

        // Centred at (1440, 540) with a size of 960 × 1080, the pad spans x 960 to 1920 and y 0 to
        // 1080, the right half of a 1920 × 1080 screen.
        RectTransform pad = UIRect(main, "TouchPad", new Vector2(1440f, 540f), new Vector2(960f, 1080f));
        pad.gameObject.AddComponent<Image>();
        MyTouchPad touchPad = pad.gameObject.AddComponent<MyTouchPad>();
        // The 400 px square centred at (1700, 250) spans x 1500 to 1900 and y 50 to 450; Program
        // presses at its centre.
        touchPad.fireButtonArea = UIRect(pad, "FireArea", new Vector2(1700f, 250f), new Vector2(400f, 400f));
        touchPad.buttonListener = buttonsListener;
    }

    static RectTransform UIRect(Transform parent, string name, Vector2 position, Vector2 size)
    {
        // Only the pixel position and size are set; no anchors or pivot are set.
        RectTransform rect = Child(parent, name).AddComponent<RectTransform>();
        rect.position = position;
        rect.sizeDelta = size;
        return rect;
    }

    static void Resource(GameObject prefab)
    {
        Engine.RegisterResource(prefab.name, prefab);
    }

    static GameObject Singleton<T>(string name) where T : Component
    {
        // A prefab holding just one component of type T, registered so that it can be loaded by
        // name.
        GameObject prefab = Engine.CreatePrefab(name);
        prefab.AddComponent<T>();
        return prefab;
    }

    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // Made inactive so that no component on it or its children wakes while Build is still
        // adding and wiring them.
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the child's local values, so the localPosition set afterwards is
        // relative to the parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    static void Gun(GameObject weapons, string name, int weaponId, float damage, int fireRate, GameObject bullet)
    {
        GameObject gun = Child(weapons.transform, name);
        // Every gun gets a BarrelEnd 0.8 forward and the same heat, spread and single bullet per
        // shot; only the id, damage and fire rate differ from gun to gun.
        Child(gun.transform, "BarrelEnd").transform.localPosition = new Vector3(0f, 0f, 0.8f);
        ShooterBullet shooter = gun.AddComponent<ShooterBullet>();
        shooter.weaponId = weaponId;
        shooter.damage = damage;
        shooter.fireRate = fireRate;
        shooter.shootHeat = 0.05f;
        shooter.bulletPrefab = bullet;
        shooter.bulletsAtOnce = 1;
        shooter.spreadX = 1f;
        shooter.spreadY = 2f;
    }

    static Transform AddScreen<T>(GameObject ui, string name, UIScreen.UIScreenType type) where T : UIScreen
    {
        GameObject screen = Child(ui.transform, name);
        screen.AddComponent<T>().screenType = type;
        return screen.transform;
    }

    /// <summary>
    /// A text; one named after a localisation key gets its words when its screen is shown.
    /// </summary>
    static Text Label(Transform parent, string name)
    {
        return Child(parent, name).AddComponent<Text>();
    }

    static Button UIButton(Transform parent, string name, UnityAction onClick)
    {
        Button button = Child(parent, name).AddComponent<Button>();
        // The listener is added rather than assigned, so any listeners the button already has stay
        // in place.
        button.onClick.AddListener(onClick);
        return button;
    }
}
