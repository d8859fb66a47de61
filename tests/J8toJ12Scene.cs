using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// What the J8-J12 tests share: a fresh game with the training level registered and a bare game
/// scene, the room and its players, characters as their prefabs hold them, and shots.
/// </summary>
static class J8J12Scene
{
    /// <summary>The console of the running test: the engine logs caught exceptions there as "Error:".</summary>
    public static StringWriter Log;

    /// <summary>The spawner of the local player in the bare game scene Begin makes.</summary>
    public static PlayerSpawner Spawner;

    /// <summary>
    /// A fresh game: no objects, no connection, a new PlayerPrefs file, the training level
    /// registered, and a bare game scene in this mode (offline): the base health bars and the
    /// spawner, which also sets the mode the game classes read.
    /// </summary>
    public static void Begin(PlayerSpawner.GameMode mode = PlayerSpawner.GameMode.Training)
    {
        Engine.Reset();
        PhotonNetwork.Disconnect();
        Engine.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "J8-J12.PlayerPrefs.txt");
        File.Delete(Engine.PlayerPrefsPath);
        SettingsManager.enableThirdPersonMode = false;
        Log = new StringWriter();
        Console.SetOut(Log);
        TrainingLevel.Register();
        BaseBars(null);
        GameObject go = new GameObject("PlayerSpawner");
        go.SetActive(false);
        Spawner = go.AddComponent<PlayerSpawner>();
        Spawner.gameMode = mode;
        Spawner.playerPrefab = Resources.Load<GameObject>("Player");
        go.SetActive(true);
    }

    public static void NoErrors()
    {
        Xunit.Assert.DoesNotContain("Error:", Log.ToString());
    }

    /// <summary>Online (the spawner keeps the mode and its counter), master of a new room, with the director and the score manager that counts the players.</summary>
    public static void Online()
    {
        PhotonNetwork.ConnectUsingSettings("1.0");
        PhotonNetwork.CreateRoom("match", null, null);
        new GameObject("Director").AddComponent<Director>();
        GameObject go = new GameObject("NetworkScoreManager");
        go.SetActive(false);
        NetworkScoreManager scores = go.AddComponent<NetworkScoreManager>();
        scores.redTeamScoreSlider = Part(go.transform, "Red").AddComponent<Slider>();
        scores.blueTeamScoreSlider = Part(go.transform, "Blue").AddComponent<Slider>();
        scores.individualScoreSlider = Part(go.transform, "Mine").AddComponent<Slider>();
        go.SetActive(true);
    }

    /// <summary>The room's score counters made up to n players; online the score manager then counts them.</summary>
    public static void Players(int n)
    {
        List<NetworkScoreCounter> counters = NetworkScoreCounter.NetworkScoreCounters;
        while (counters.Count > n)
        {
            counters[counters.Count - 1].gameObject.SetActive(false);
        }
        while (counters.Count < n)
        {
            int id = counters.Count + 1;
            new GameObject("ScoreCounter" + id).AddComponent<NetworkScoreCounter>().playerId = id;
        }
        Engine.Run(0.2f);
    }

    public static void BaseBars(Transform parent)
    {
        foreach (string name in new[] { "AllyBaseHealthSlider", "EnemyBaseHealthSlider" })
        {
            GameObject bar = Part(parent, name);
            bar.tag = "HealthSlider";
            Part(bar.transform, "Slider").AddComponent<Slider>();
            bar.AddComponent<HealthSlider>();
        }
    }

    /// <summary>The local player as PlayerSpawner spawns it, two frames on.</summary>
    public static CharacterStats LocalPlayer()
    {
        Spawner.PlayerSpawn();
        CharacterStats player = Object.FindObjectOfType<PlayerController>().GetComponent<CharacterStats>();
        Engine.Run(2f / 60f);
        return player;
    }

    /// <summary>A character in the scene with what setup adds, given its ids as a spawner does, two frames on.</summary>
    public static CharacterStats Character(string name, int playerId, int teamId, Vector3 position, float health = 100f, bool player = false, Action<GameObject> setup = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        Body(go, health, player);
        setup?.Invoke(go);
        go.SetActive(true);
        go.GetComponent<NetworkAgent>().SetCharacter(playerId, teamId);
        Engine.Run(2f / 60f);
        return go.GetComponent<CharacterStats>();
    }

    /// <summary>A character prefab registered for PhotonNetwork under its name.</summary>
    public static GameObject Prefab(string name, float health, int power = 1)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.AddComponent<PhotonView>();
        Body(go, health, false);
        go.GetComponent<CharacterStats>().power = power;
        Engine.RegisterResource(name, go);
        return go;
    }

    /// <summary>The body collider on a target layer, ComponentFinder, PlayerController for a player, CharacterStats, NetworkAgent.</summary>
    static void Body(GameObject go, float health, bool player)
    {
        go.layer = 11;
        go.AddComponent<SphereCollider>().radius = 1f;
        go.AddComponent<ComponentFinder>();
        if (player)
        {
            go.AddComponent<PlayerController>();
        }
        go.AddComponent<CharacterStats>().maxHealth = health;
        go.AddComponent<NetworkAgent>();
    }

    /// <summary>An empty child; under a prefab it is part of the prefab.</summary>
    public static GameObject Part(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A shot as a shooter fires it: taken from the pool at the point, then given the shooter's ids and damage.</summary>
    public static T Shoot<T>(GameObject prefab, Vector3 position, float yaw, int playerId, int teamId, float damage) where T : Bullet
    {
        T bullet = prefab.Spawn(position, Quaternion.Euler(0f, yaw, 0f)).GetComponent<T>();
        bullet.SetBullet(playerId, teamId, damage);
        return bullet;
    }

    /// <summary>Clicks an on-screen button wired, as the scene wires one, to this call on the scene's ButtonsListener.</summary>
    public static void Press(Action<ButtonsListener> call)
    {
        ButtonsListener listener = Object.FindObjectOfType<ButtonsListener>();
        Button button = new GameObject("Button").AddComponent<Button>();
        button.onClick.AddListener(() => call(listener));
        button.onClick.Invoke();
    }

    /// <summary>Active copies of the prefab of that name.</summary>
    public static int Count(string prefabName)
    {
        return Array.FindAll((Transform[])Object.FindObjectsOfType(typeof(Transform)), t => t.name == prefabName + "(Clone)").Length;
    }
}
