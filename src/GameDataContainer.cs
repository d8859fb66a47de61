/*
 * Holds the game's item and scene stat tables and serves them by item type and id through static
 * lookups on a singleton that is found in the scene or created. The item arrays are assigned on
 * the component, and their lengths are cached once on first access to the instance property, so a
 * lookup compares the id with that cached count rather than with the live array. The scene table
 * is rebuilt in Start from the collection loaded from pathLevelsPVEStatsContainer, which replaces
 * any scene array set on the component and refreshes its count. An id at or past the cached count
 * returns null instead of throwing.
 */
using UnityEngine;
using System.Xml.Serialization;

public class GameDataContainer : MonoBehaviour {
    private static GameDataContainer _instance;

    [Space(10)]
    public ItemStats[] playerModelStats;
    [Space(10)]
    public ItemStats[] weaponsStats;
    [Space(10)]
    public ItemStats[] meleeWeaponsStats;
    [Space(10)]
    public ItemStats[] dronesStats;
    [Space(10)]
    public ItemStats[] materialsStats;
    [Space(10)]
    public ItemStats[] perkStats;
    [Space(10)]
    public SceneStats[] scenesStats;

    /// <summary>
    /// These counts stay zero until FindComponents runs (FillCollections also sets the scenes
    /// count), so a lookup before the instance property has run returns null for every id.
    /// </summary>
    private int playerModelStatsCount = 0;
    private int weaponsStatsCount = 0;
    private int meleeWeaponsStatsCount = 0;
    private int dronesStatsCount = 0;
    private int materialsStatsCount = 0;
    private int perkStatsCount = 0;
    private int scenesStatsCount = 0;

    /// <summary>
    /// Set by FindComponents, so the instance property caches the array lengths just once per
    /// component.
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// Path names for the stat collections; FillCollections passes pathLevelsPVEStatsContainer to
    /// LevelsPVEStatsContainer.Load.
    /// </summary>
    public const string pathPlayerModels = "CyberspheresStatsCollection";
    public const string pathSupportDrones = "SupportDronesStatsCollection";
    public const string pathWeapons = "WeaponsStatsCollection";
    public const string meleeWeapons = "MeleeWeaponsStatsCollection";
    public const string pathMaterials = "MaterialsCollection";
    public const string pathLevelsPVEStatsContainer = "LevelsPVEStatsCollection";

    #region PRIVATE

    /// <summary>
    /// Runs only when Unity starts the component, so scene lookups made before then see the
    /// component's own scenesStats, not the loaded levels.
    /// </summary>
    void Start() {
        FillCollections();
    }

    void FillCollections() {

        LevelsPVEStatsContainer levelsPVEStatsCollection = LevelsPVEStatsContainer.Load(pathLevelsPVEStatsContainer);

        // Sized from the loaded list and filled in list order, so position i holds the i-th level;
        // GetSceneStatsInstance looks up by this position, not by the Id copied from ItemIndex.
        scenesStats = new SceneStats[levelsPVEStatsCollection.LevelsPVEStatsList.Count];

        SceneStats sceneStat = null;

        for (int i = 0; i < levelsPVEStatsCollection.LevelsPVEStatsList.Count; i++) {

            sceneStat = new SceneStats();

            sceneStat.Id = levelsPVEStatsCollection.LevelsPVEStatsList[i].ItemIndex;
            sceneStat.MaxGameTime = levelsPVEStatsCollection.LevelsPVEStatsList[i].MaxGameTime;
            sceneStat.StartEnemyCount = levelsPVEStatsCollection.LevelsPVEStatsList[i].StartEnemyCount;
            sceneStat.StartEnemyPower = levelsPVEStatsCollection.LevelsPVEStatsList[i].StartEnemyPower;
            sceneStat.StartWaveScore = levelsPVEStatsCollection.LevelsPVEStatsList[i].StartWaveScore;
            sceneStat.StartEnemyTier = levelsPVEStatsCollection.LevelsPVEStatsList[i].StartEnemyTier;
            sceneStat.MaxWaveNum = levelsPVEStatsCollection.LevelsPVEStatsList[i].MaxWaveNum;
            sceneStat.BossWaveEvery = levelsPVEStatsCollection.LevelsPVEStatsList[i].BossWaveEvery;

            scenesStats[i] = sceneStat;
        }

        // The rebuilt array replaces the one whose length FindComponents may already have cached.
        scenesStatsCount = scenesStats.Length;
    }

    void CreatePricesList() {
        // Starting from null works because concatenating null yields an empty string, so each list
        // begins with a separator: weapon prices 100 and 250 log as ";100;250".
        string stringPricesFinal = null;

        for (int i = 0; i < weaponsStats.Length; i++) {
            stringPricesFinal = stringPricesFinal + ";" + weaponsStats[i].Price.ToString();
        }

        Debug.Log(stringPricesFinal);

        // Reset so the perk prices log as their own line instead of being appended to the weapon
        // list.
        stringPricesFinal = null;

        for (int i = 0; i < perkStats.Length; i++) {
            stringPricesFinal = stringPricesFinal + ";" + perkStats[i].Price.ToString();
        }

        Debug.Log(stringPricesFinal);

    }

    /// <summary>
    /// Picks the array by item type, then checks the id only against the cached count, so ids must
    /// be non-negative; any type not tested above uses weaponsStats. Example: with three weapons
    /// cached, id 2 returns weaponsStats[2] and id 3 returns null.
    /// </summary>
    ItemStats GetItemStatsInstance(ArmoryManager.ItemType _itemType, int _id) {

        if (_itemType == ArmoryManager.ItemType.PlayerModel) {
            if (_id < playerModelStatsCount) {
                return playerModelStats[_id];
            }
            else {
                return null;
            }
        }
        else if (_itemType == ArmoryManager.ItemType.SuppotDrone) {
            if (_id < dronesStatsCount) {
                return dronesStats[_id];
            }
            else {
                return null;
            }
        }
        else if (_itemType == ArmoryManager.ItemType.Material) {
            if (_id < materialsStatsCount) {
                return materialsStats[_id];
            }
            else {
                return null;
            }
        }
        else if (_itemType == ArmoryManager.ItemType.Perk) {
            if (_id < perkStatsCount) {
                return perkStats[_id];
            }
            else {
                return null;
            }
        }
        else if (_itemType == ArmoryManager.ItemType.Melee) {
            if (_id < meleeWeaponsStatsCount) {
                return meleeWeaponsStats[_id];
            }
            else {
                return null;
            }
        }
        else {
            if (_id < weaponsStatsCount) {
                return weaponsStats[_id];
            }
            else {
                return null;
            }

        }

    }

    /// <summary>
    /// Uses the count cached in FindComponents, or in FillCollections once it rebuilt the array.
    /// </summary>
    SceneStats GetSceneStatsInstance(int _id) {

        // Same bound check as the item lookups: id 4 with four scenes loaded gives null.
        if (_id < scenesStatsCount) {
            return scenesStats[_id];
        }
        else {
            return null;
        }

    }

    /// <summary>
    /// Caches array lengths once; FillCollections recounts the scenes array it replaces.
    /// </summary>
    void FindComponents() {
        // All seven arrays must be assigned before the first access, since each Length is read
        // here.
        initialized = true;

        playerModelStatsCount = playerModelStats.Length;
        weaponsStatsCount = weaponsStats.Length;
        meleeWeaponsStatsCount = meleeWeaponsStats.Length;
        dronesStatsCount = dronesStats.Length;
        materialsStatsCount = materialsStats.Length;
        perkStatsCount = perkStats.Length;
        scenesStatsCount = scenesStats.Length;
    }


    #endregion

    #region PUBLIC


    /// <summary>
    /// Goes through the instance property, so the first call also finds or creates the container
    /// and caches the counts.
    /// </summary>
    public static ItemStats GetItemStats(ArmoryManager.ItemType _itemType, int _id) {
        return instance.GetItemStatsInstance(_itemType, _id);
    }

    public static SceneStats GetSceneStats(int _id) {
        return instance.GetSceneStatsInstance(_id);
    }

    public static GameDataContainer instance {
        get {
            if (_instance == null) {
                // A container already in the scene is used as is; only one built from the
                // GameDataContainer resource prefab is renamed and kept across scene loads.
                _instance = (GameDataContainer)FindObjectOfType(typeof(GameDataContainer));

                if (_instance == null) {

                    GameObject go = Instantiate(Resources.Load<GameObject>("GameDataContainer"));
                    _instance = go.GetComponent<GameDataContainer>();
                    go.name = "(singleton) " + typeof(GameDataContainer).ToString();

                    DontDestroyOnLoad(go);

                }
            }

            // Checked on every access but does its work only the first time for this component.
            if (!_instance.initialized) {
                _instance.FindComponents();
            }

            return _instance;
        }
    }


    #endregion
}

[System.Serializable]
public class ItemStats {
    public string Name;
    public int Id;
    public string DescriptionLocKey;
    public string Description;
    public float Health;
    public float Speed;
    public float Damage;
    public string Accuracy;
    public float Heat;
    public string Product;
    public int Price;
    public int LevelRequirement;

    bool localised = false;

    /// <summary>
    /// Translates once per object: the flag is set only after a translation, so with a null or
    /// empty key Description is kept and each later call checks again.
    /// </summary>
    public void LocaliseDescription() {
        if (!localised) {
            if (DescriptionLocKey != null && DescriptionLocKey.Length > 0) {
                Description = LocalisationManager.Translate(DescriptionLocKey);
                localised = true;
            }
        }
    }
}

[System.Serializable]
public class SceneStats {
    public string Name;
    public int Id;
    public int MaxGameTime;
    public int StartEnemyCount;
    public int StartEnemyPower;
    public int StartWaveScore;
    public int StartEnemyTier;
    public int MaxWaveNum;
    public int BossWaveEvery;
}
