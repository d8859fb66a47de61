using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base (HQ) that spawns units of its own team. Every spawnCooldown seconds it refreshes its
/// settings through GetWaveSettings and, while CheckSpawnStartConditions allows it, spawns one
/// regular unit, one medic and one boss, each only while the power of the live units it spawned in
/// that category is under the category's cap.
/// </summary>
public class BaseSpawner : MonoBehaviour
{
    /// <summary>
    /// Regular unit prefabs by tier, 1 to 4.
    /// </summary>
    public GameObject[] actorsTier1 = new GameObject[0];
    public GameObject[] actorsTier2 = new GameObject[0];
    public GameObject[] actorsTier3 = new GameObject[0];
    public GameObject[] actorsTier4 = new GameObject[0];
    public GameObject[] medicPrefabs = new GameObject[0];
    public GameObject[] bossPrefabs = new GameObject[0];
    public Transform[] spawnPoints = new Transform[0];
    /// <summary>
    /// The base's turret; GetWaveSettings picks its weapon.
    /// </summary>
    public Ai ai;
    public int startTier = 1;
    public float spawnCooldown = 2f;

    protected GameObject[] actorPrefabs;
    protected int currentActorInListNum;
    protected float health;
    protected CharacterStats characterStats;
    protected int currentTier, tierTemp, baseEnemyCount, playersCount;
    protected int maxPowerOnSceneRegular, maxPowerOnSceneMedic, maxPowerOnSceneBoss;
    protected float gameTime;
    protected GameObject spawnedActor;
    protected int playerId, teamId;
    protected float healthPersent;
    protected float startHealth;
    protected ForceFieldNetworked forceField;

    private NetworkAgent networkAgent;
    private List<CharacterStats> spawnedRegular = new List<CharacterStats>();
    private List<CharacterStats> spawnedMedic = new List<CharacterStats>();
    private List<CharacterStats> spawnedBoss = new List<CharacterStats>();
    private int spawnPointNum;
    private int lastPlayersCount = -1;

    private void Start()
    {
        FindElements();
        StartCoroutine(SpawnCor());
    }

    private IEnumerator SpawnCor()
    {
        WaitForSeconds wait = new WaitForSeconds(spawnCooldown);
        while (true)
        {
            yield return wait;
            gameTime += spawnCooldown;

            // The first pass always sets the health for the start tier and player count.
            if (lastPlayersCount != NetworkScoreManager.PlayersCount)
            {
                lastPlayersCount = NetworkScoreManager.PlayersCount;
                UpdateBaseHealth();
            }

            GetWaveSettings();

            if (!CheckSpawnStartConditions())
                continue;

            // Spawned units get the base's own ids, which SetCharacter may have changed since Start.
            if (networkAgent != null)
            {
                playerId = networkAgent.PlayerId;
                teamId = networkAgent.TeamId;
            }

            if (actorPrefabs.Length > 0 && LivePower(spawnedRegular) < maxPowerOnSceneRegular)
            {
                currentActorInListNum = currentActorInListNum >= actorPrefabs.Length ? 0 : currentActorInListNum;
                Spawn(actorPrefabs[currentActorInListNum], spawnedRegular);
                currentActorInListNum++;
            }

            if (medicPrefabs.Length > 0 && LivePower(spawnedMedic) < maxPowerOnSceneMedic)
            {
                Spawn(medicPrefabs[Random.Range(0, medicPrefabs.Length)], spawnedMedic);
            }

            if (bossPrefabs.Length > 0 && LivePower(spawnedBoss) < maxPowerOnSceneBoss)
            {
                Spawn(bossPrefabs[Random.Range(0, bossPrefabs.Length)], spawnedBoss);
            }
        }
    }

    /// <summary>
    /// Spawns at the next spawn point in turn (the base itself when there are none) and keeps the
    /// unit in its category list. SpawnActor leaves spawnedActor unset on clients that do not spawn.
    /// </summary>
    private void Spawn(GameObject prefab, List<CharacterStats> category)
    {
        Transform spawnPos = transform;
        if (spawnPoints.Length > 0)
        {
            spawnPointNum = spawnPointNum >= spawnPoints.Length ? 0 : spawnPointNum;
            spawnPos = spawnPoints[spawnPointNum];
            spawnPointNum++;
        }

        spawnedActor = null;
        SpawnActor(prefab, spawnPos);

        if (spawnedActor != null)
        {
            CharacterStats cs = spawnedActor.GetComponent<CharacterStats>();
            if (cs != null)
            {
                category.Add(cs);
            }
        }
    }

    /// <summary>
    /// Total power of the units in the list that are still alive; dead ones are dropped.
    /// </summary>
    private int LivePower(List<CharacterStats> category)
    {
        int power = 0;
        for (int i = category.Count - 1; i >= 0; i--)
        {
            if (category[i] == null || !category[i].isActiveAndEnabled)
            {
                category.RemoveAt(i);
                continue;
            }
            power += category[i].power;
        }
        return power;
    }

    /// <summary>
    /// Regular prefabs of a tier; tiers below 1 give tier 1 and above 4 give tier 4.
    /// </summary>
    protected GameObject[] GetActorsColletion(int tier)
    {
        if (tier <= 1) return actorsTier1;
        if (tier == 2) return actorsTier2;
        if (tier == 3) return actorsTier3;
        return actorsTier4;
    }

    protected virtual void GetWaveSettings()
    {
    }

    protected virtual bool CheckSpawnStartConditions()
    {
        return true;
    }

    protected virtual void SpawnActor(GameObject actorPrefab, Transform spawnPosTransform)
    {
    }

    protected virtual void UpdateBaseHealth()
    {
    }

    protected virtual void FindElements()
    {
        characterStats = GetComponent<CharacterStats>();
        networkAgent = GetComponent<NetworkAgent>();
        networkAgent.SetCharacter(networkAgent.PlayerId, networkAgent.TeamId);
        forceField = GetComponentInChildren<ForceFieldNetworked>(true);
        startHealth = characterStats.maxHealth;
    }
}
