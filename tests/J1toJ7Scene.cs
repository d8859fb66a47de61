using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// What the J1-J7 tests share: a fresh game, the training level (with the parts of other modes'
/// scenes it lacks), the menu with its demo, and what a player's hits and the screens show.
/// </summary>
static class J1J7Scene
{
    /// <summary>The console of the running test: the engine logs caught exceptions there as "Error:".</summary>
    public static StringWriter Log;

    /// <summary>
    /// A fresh game: no objects, no connection, a new PlayerPrefs file, the training level
    /// registered; with tutorialsShown both tutorial pages count as seen.
    /// </summary>
    public static void Begin(bool tutorialsShown = true)
    {
        Engine.Reset();
        PhotonNetwork.Disconnect();
        Engine.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "J1-J7.PlayerPrefs.txt");
        File.Delete(Engine.PlayerPrefsPath);
        Log = new StringWriter();
        Console.SetOut(Log);
        TrainingLevel.Register();
        if (tutorialsShown)
        {
            PlayerPrefs.SetInt("TutorialShownTutorialAim", 1);
            PlayerPrefs.SetInt("TutorialShownTutorialFire", 1);
        }
    }

    /// <summary>Online, in a new room of the in-process server whose mode property is this mode id.</summary>
    public static void Online(PlayerSpawner.GameMode mode)
    {
        PhotonNetwork.ConnectUsingSettings("1.0");
        RoomOptions options = new RoomOptions();
        options.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable { { NetworkLauncher.ModeKey, ((int)mode).ToString() } };
        PhotonNetwork.CreateRoom("match", options, null);
    }

    /// <summary>
    /// Loads the training level under this scene name, with the screens, ad manager and orbital
    /// support button of the other game scenes, and runs until the first screen.
    /// </summary>
    public static GameManager Load(string scene = TrainingLevel.SceneName)
    {
        Engine.RegisterScene(scene, () => TrainingLevel.Build(ui =>
        {
            foreach (UIScreen.UIScreenType type in new[] { UIScreen.UIScreenType.GameRespawnUI, UIScreen.UIScreenType.GameGetCrystalsUI,
                UIScreen.UIScreenType.GameLoginUI, UIScreen.UIScreenType.GameNoAdUI })
            {
                Child(type.ToString(), ui).AddComponent<UIScreenSimple>().screenType = type;
            }
            UIScreenMissionComplete complete = Child("MissionCompleteScreen", ui).AddComponent<UIScreenMissionComplete>();
            complete.screenType = UIScreen.UIScreenType.GameMissionCompleteUI;
            complete.unlockBonusText = Child("UnlockBonusText", complete.gameObject).AddComponent<Text>();
            ui.AddComponent<AdManager>();
            OrbitalSupportButtonHelper orbital = Child("OrbitalSupportButton", ui).AddComponent<OrbitalSupportButtonHelper>();
            orbital.button = orbital.gameObject.AddComponent<Button>();
        }));
        SceneManager.LoadScene(scene);
        Engine.Run(0.1f);
        return Object.FindObjectOfType<GameManager>();
    }

    /// <summary>
    /// The menu scene: its manager with the lost-connection panel, and the demo director with
    /// three Respawn points and the training target as its pooled enemy.
    /// </summary>
    public static void RegisterMenu()
    {
        Engine.RegisterScene("menu", () =>
        {
            MenuManager menu = new GameObject("MenuManager").AddComponent<MenuManager>();
            menu.disconnectedPanel = Child("DisconnectedPanel", menu.gameObject);
            menu.disconnectedPanel.SetActive(false);
            menu.disconnectedText = Child("DisconnectedMsgText", menu.disconnectedPanel).AddComponent<Text>();
            for (int i = 0; i < 3; i++)
            {
                GameObject point = new GameObject("EnemySpawnPoint" + (i + 1));
                point.tag = "Respawn";
                point.transform.position = new Vector3(-6f + 6f * i, 0f, 10f);
            }
            new GameObject("DirectorDemo").AddComponent<DirectorDemo>().EnemyPrefab = TrainingLevel.TargetPrefab();
        });
    }

    public static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>The type of the screen shown.</summary>
    public static UIScreen.UIScreenType Shown()
    {
        return Array.Find((UIScreen[])Object.FindObjectsOfType(typeof(UIScreen)), s => s.isActiveAndEnabled).screenType;
    }

    public static T Find<T>(string name) where T : Component
    {
        return Array.Find(Object.FindObjectOfType<GameManager>().GetComponentsInChildren<T>(true), c => c.name == name);
    }

    /// <summary>The characters that are not players: training targets, demo enemies.</summary>
    public static NetworkAgent[] Targets()
    {
        return Array.FindAll((NetworkAgent[])Object.FindObjectsOfType(typeof(NetworkAgent)), a => a.GetComponent<PlayerController>() == null);
    }

    public static CharacterStats Player()
    {
        return Object.FindObjectOfType<PlayerController>().GetComponent<CharacterStats>();
    }

    /// <summary>A shot from this player's bullet that takes more than any health.</summary>
    public static void Kill(Component character, int hitterId)
    {
        character.GetComponent<CharacterStats>().TakeDamage(100000f, character.transform.position, Bullet.BulletType.Ballistic, hitterId);
    }

    public static void AssertNoErrors()
    {
        Xunit.Assert.DoesNotContain("Error:", Log.ToString());
    }
}
