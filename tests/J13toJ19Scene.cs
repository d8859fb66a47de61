using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene pieces the J13-J19 tests share, built as the scene files and prefabs hold them.
/// </summary>
static class J13J19Scene
{
    /// <summary>The console of the running test: the engine logs caught exceptions there as "Error:".</summary>
    public static StringWriter Log;

    /// <summary>A fresh game: no objects, no connection, a new PlayerPrefs file, default settings.</summary>
    public static void Begin()
    {
        Engine.Reset();
        PhotonNetwork.Disconnect();
        Engine.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "J13-J19.PlayerPrefs.txt");
        File.Delete(Engine.PlayerPrefsPath);
        SettingsManager.enableThirdPersonMode = false;
        SettingsManager.enableDynJoystick = false;
        Log = new StringWriter();
        Console.SetOut(Log);
    }

    /// <summary>Online, in a new room of the in-process server with these properties, as its master (player 1).</summary>
    public static void Online(string mode, int fragLimit)
    {
        PhotonNetwork.ConnectUsingSettings("1.0");
        RoomOptions options = new RoomOptions();
        options.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable { { NetworkLauncher.ModeKey, mode }, { NetworkLauncher.FragLimitKey, fragLimit } };
        PhotonNetwork.CreateRoom("match", options, null);
    }

    /// <summary>An object as a scene file holds it before load: inactive, so Awake waits for the values set on it.</summary>
    public static GameObject Off(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    public static T Ui<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go.AddComponent<T>();
    }

    /// <summary>ObjectFinder, the camera 20 units above the origin looking down, and the canvases of the bars.</summary>
    public static void Hud()
    {
        new GameObject("ObjectFinder").AddComponent<ObjectFinder>();
        GameObject cam = new GameObject("Main Camera");
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0f, 20f, 0f);
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        new GameObject("HealthBarsCanvas").tag = "HealthSlider";
        new GameObject("TextCanvasPanel").tag = "HealthSlider";
    }

    /// <summary>The floating bar prefab: slider, fill, target frame and chat icon.</summary>
    public static GameObject HoverBarPrefab()
    {
        GameObject prefab = Engine.CreatePrefab("HealthBarHover");
        prefab.AddComponent<RectTransform>();
        prefab.AddComponent<CanvasGroup>();
        Ui<Slider>("Slider", prefab.transform);
        HealthSliderHover bar = prefab.AddComponent<HealthSliderHover>();
        bar.sliderImage = Ui<Image>("Fill", prefab.transform);
        bar.targetFrameImage = Ui<Image>("TargetFrame", prefab.transform);
        bar.chatIconImage = Ui<Image>("ChatIcon", prefab.transform);
        return prefab;
    }

    /// <summary>
    /// A character; ownerId 0 gives no PhotonView (offline), 1 is this client's, another id a remote copy.
    /// Two frames pass so CharacterStats has found its parts.
    /// </summary>
    public static CharacterStats Character(string name, int ownerId, bool player, GameObject healthBar, Vector3 position)
    {
        GameObject go = Off(name);
        go.transform.position = position;
        if (ownerId != 0)
        {
            go.AddComponent<PhotonView>().ownerId = ownerId;
        }
        go.AddComponent<NetworkAgent>();
        if (player)
        {
            go.AddComponent<PlayerController>();
        }
        CharacterStats stats = go.AddComponent<CharacterStats>();
        stats.maxHealth = 100f;
        stats.healthBarPrefab = healthBar;
        go.AddComponent<ComponentFinder>();
        go.SetActive(true);
        Engine.Run(2f / 60f);
        return stats;
    }

    public static void Near(Color expected, Color actual)
    {
        Xunit.Assert.True(Math.Abs(expected.r - actual.r) < 1e-3 && Math.Abs(expected.g - actual.g) < 1e-3
            && Math.Abs(expected.b - actual.b) < 1e-3 && Math.Abs(expected.a - actual.a) < 1e-3, expected + " != " + actual);
    }

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Xunit.Assert.True(Vector3.Distance(expected, actual) < tolerance, expected + " != " + actual);
    }

    public static void NoErrors()
    {
        Xunit.Assert.True(!Log.ToString().Contains("Error:"), Log.ToString());
    }
}
