/*
 * Finds and caches references to scene managers, UI elements and the camera, and hands them out
 * through static getters. Every getter runs FindElements only when the singleton field is empty,
 * which happens on first use and again after OnDestroy clears it, so the references stay as found
 * until the finder is destroyed; GetDirector alone searches again when its cached value is null.
 * FindElements fills only fields that are still null, matching objects by type, by tag and name,
 * or by name alone. The two base health sliders are hidden when found and shown again when their
 * getters are called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ObjectFinder : MonoBehaviour {
    //There is only one object of this class, Will be initiated on one scene (menu for example)
    //Then will be searching for the - local player - references needed

    private static ObjectFinder _instance;

    GameManager gameManager;
    MenuManager menuManager;
    UIManager uiManager;
    Director director;

    HealthSlider healthSliderUi;
    HealthSlider allyBaseHealthSliderUi;
    HealthSlider enemyBaseHealthSliderUi;

    PlayerSpawner playerSpawner;
    Camera mainCamera;

    ArmoryManager armoryManager;

    WeaponSpecialButtonHelper[] weaponSpecialButtonHelpers;
    WeaponButtonHelper[] weaponButtonHelpers;

    GameObject[] healthSliders; //one of the easiest ways to find both/all ui sliders when only one object is registered in another script
    GameObject healthSliderGo;
    GameObject allyBaseHealthSliderGo;
    GameObject enemyBaseHealthSliderGo;
    Transform healthBarCanvasTransform;
    Transform textCanvasTransform;
    Text crystalsText;

    NotificationsManager notificationsManager;

    OrbitalSupportButtonHelper orbitalSupportButtonHelper;

    UIGameTimers uiGameTimers;

    GameModePanelHelper gameModePanelHelper;

    bool demoMode = false;

    #region PRIVATE

    void FindElements() {

        demoMode = SceneManager.GetActiveScene().name == "menu" ? true : false;   //we are in the menu in demo mode

        if (uiGameTimers == null) {
            uiGameTimers = FindObjectOfType<UIGameTimers>();
        }

        if (director == null) {
            director = FindObjectOfType<Director>();
        }

        if (gameManager == null) {
            gameManager = FindObjectOfType<GameManager>();

        }

        if (menuManager == null) {
            menuManager = FindObjectOfType<MenuManager>();
        }

        if (uiManager == null) {
            uiManager = FindObjectOfType<UIManager>();
        }

        //there could be more health sliders, for player, ally base, enemy base
        if (healthSliderUi == null || allyBaseHealthSliderUi == null || enemyBaseHealthSliderUi == null) {

            //find only once
            if (healthSliders == null) {
                // The tag search runs once and its array is reused; Unity's tag search returns
                // active objects only, and the base sliders are deactivated below, so a fresh
                // search would miss them.
                healthSliders = GameObject.FindGameObjectsWithTag("HealthSlider");
            }

            // Tagged objects are told apart by exact name: besides the three sliders, the two
            // canvases share the tag and supply the transforms for health bars and text, and a
            // tagged object with any other name is ignored.
            for (int i = 0; i < healthSliders.Length; i++) {

                //we can use names
                if (healthSliders[i].gameObject.name == "PlayerHealthSlider") {
                    healthSliderGo = healthSliders[i];
                    if (healthSliderGo != null) {
                        healthSliderUi = healthSliderGo.GetComponent<HealthSlider>();
                    }
                }
                else if (healthSliders[i].gameObject.name == "AllyBaseHealthSlider") {
                    allyBaseHealthSliderGo = healthSliders[i];
                    if (allyBaseHealthSliderGo != null) {
                        allyBaseHealthSliderUi = allyBaseHealthSliderGo.GetComponent<HealthSlider>();
                    }
                    // Base sliders start hidden; GetAllyHealthSlidery and GetEnemyBaseHealthSlider
                    // make them visible when asked for.
                    allyBaseHealthSliderGo.SetActive(false);
                }
                else if (healthSliders[i].gameObject.name == "EnemyBaseHealthSlider") {
                    enemyBaseHealthSliderGo = healthSliders[i];
                    if (enemyBaseHealthSliderGo != null) {
                        enemyBaseHealthSliderUi = enemyBaseHealthSliderGo.GetComponent<HealthSlider>();
                    }
                    enemyBaseHealthSliderGo.SetActive(false);
                }
                else if (healthSliders[i].gameObject.name == "HealthBarsCanvas") {
                    healthBarCanvasTransform = healthSliders[i].transform;
                }
                else if (healthSliders[i].gameObject.name == "TextCanvasPanel") {
                    textCanvasTransform = healthSliders[i].transform;
                }

            }

        }

        //game mode panel
        if (gameModePanelHelper == null) {

            // Searched only in the scene named lobby, so elsewhere it stays null and is looked for
            // again on the next FindElements run.
            if (SceneManager.GetActiveScene().name == "lobby") {
                gameModePanelHelper = FindObjectOfType<GameModePanelHelper>();
            }

        }

        if (playerSpawner == null) {
            playerSpawner = FindObjectOfType<PlayerSpawner>();

        }

        if (mainCamera == null) {
            // Takes the first Camera the search returns, which need not be the one tagged
            // MainCamera.
            mainCamera = FindObjectOfType<Camera>();

        }

        //armory
        if (armoryManager == null) {
            armoryManager = FindObjectOfType<ArmoryManager>();
        }

        //notification manager
        if (notificationsManager == null) {
            notificationsManager = FindObjectOfType<NotificationsManager>();
        }

        //get the references to the buttons which allow the player to switch the guns
        if (weaponSpecialButtonHelpers == null) {
            // An empty result is kept as well, since only a null array triggers a new search.
            weaponSpecialButtonHelpers = FindObjectsOfType(typeof(WeaponSpecialButtonHelper)) as WeaponSpecialButtonHelper[];
        }

        if (weaponButtonHelpers == null) {
            weaponButtonHelpers = FindObjectsOfType(typeof(WeaponButtonHelper)) as WeaponButtonHelper[];
        }

        if (orbitalSupportButtonHelper == null) {
            orbitalSupportButtonHelper = FindObjectOfType<OrbitalSupportButtonHelper>();
        }

        if (crystalsText == null) {
            // Found by object name; if no active object has that name, crystalsText stays null and
            // CrystalCountText returns null.
            GameObject ct = GameObject.Find("CrystalCoutText");

            if (ct != null) {
                crystalsText = ct.GetComponent<Text>();
            }

        }

    }

    #endregion

    #region PUBLIC

    public static Transform GetHealthBarCanvasTransform() {
        // Same pattern in every getter: search only when no finder is set, then return the cached
        // field, which is null if nothing matched.
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.healthBarCanvasTransform;
    }

    public static Transform GetTextCanvasTransform() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.textCanvasTransform;
    }

    public static GameModePanelHelper GetGameModePanelHelper() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.gameModePanelHelper;
    }

    public static UIGameTimers GetUIGameTimers() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.uiGameTimers;
    }

    public static bool GetDemoMode() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.demoMode;
    }

    public static OrbitalSupportButtonHelper GetOrbitalSupportButtonHelper() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.orbitalSupportButtonHelper;
    }

    public static Director GetDirector() {
        if (_instance == null) {
            instance.FindElements();
        }

        // Unlike the other getters, the Director is searched again whenever the cached value is
        // null, so one created after the first search is still found.
        if (_instance.director == null) {
            _instance.director = FindObjectOfType<Director>();
        }

        return _instance.director;
    }

    public static HealthSlider GetHealthSlider() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.healthSliderUi;
    }

    public static HealthSlider GetAllyHealthSlidery() {
        if (_instance == null) {
            instance.FindElements();
        }

        // Showing the ally base slider is a side effect of this getter, so calling it is what
        // makes that bar visible.
        _instance.allyBaseHealthSliderGo.SetActive(true);

        return _instance.allyBaseHealthSliderUi;
    }

    public static HealthSlider GetEnemyBaseHealthSlider() {
        if (_instance == null) {
            instance.FindElements();
        }

        _instance.enemyBaseHealthSliderGo.SetActive(true);

        return _instance.enemyBaseHealthSliderUi;
    }

    public static GameManager GetGameManager() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.gameManager;

    }

    public static MenuManager GetMenuManager() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.menuManager;

    }

    public static UIManager GetUIManager() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.uiManager;
    }

    public static PlayerSpawner GetPlayerSpawner() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.playerSpawner;

    }

    public static Camera GetCamera() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.mainCamera;
    }

    public static ArmoryManager GetArmorymanager() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.armoryManager;
    }

    public static WeaponSpecialButtonHelper[] WeaponSpecialButtonHelpers() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.weaponSpecialButtonHelpers;
    }

    public static WeaponButtonHelper[] WeaponButtonHelpers() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.weaponButtonHelpers;
    }

    public static Text CrystalCountText() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.crystalsText;
    }

    public static NotificationsManager NotificationsManager() {
        if (_instance == null) {
            instance.FindElements();
        }

        return _instance.notificationsManager;
    }

    #endregion


    /// <summary>
    /// Uses a finder already in the scene or builds one from the ObjectFinder resource prefab;
    /// unlike the other singletons here, DontDestroyOnLoad is not called. Because this sets the
    /// static field, reading it before any getter leaves the elements unsearched, and the getters
    /// will not search until the field is cleared.
    /// </summary>
    public static ObjectFinder instance {
        get {
            if (_instance == null) {
                _instance = (ObjectFinder)FindObjectOfType(typeof(ObjectFinder));

                if (_instance == null) {

                    GameObject go = Instantiate(Resources.Load<GameObject>("ObjectFinder"));
                    _instance = go.GetComponent<ObjectFinder>();
                    go.name = "(singleton) " + typeof(ObjectFinder).ToString();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Lets a scene trigger the search up front; it does nothing if a finder is already set.
    /// </summary>
    public static void Initialise() {
        if (_instance == null) {
            instance.FindElements();
        }
    }

    /// <summary>
    /// Clearing the field makes the next getter find a finder and search the scene again, for
    /// example after a scene change destroys this object.
    /// </summary>
    public void OnDestroy() {
        _instance = null;
    }




}
