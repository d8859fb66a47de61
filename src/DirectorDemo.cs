/*
 * Keeps a capped number of enemies alive by spawning them in turn at the scene's "Respawn" points.
 * FindElements collects those points and builds the wait, then DirectorStart runs a loop that
 * checks every cooldownTime seconds and spawns one enemy if too few remain. OnDisable stops the
 * loop.
 */
using UnityEngine;
using System.Collections;

public class DirectorDemo : Director
{
    public GameObject EnemyPrefab;
    public GameObject flashPrefab;

    private GameObject spawnedObject;
    private GameObject[] respawnPositions;
    private int spawnedEnemiesCount;

    private int spawnPosCount;
    private int currentSpawnPosNum;

    private WaitForSeconds cooldownWait;
    private NetworkAgent na;

    public float maxEnemiesCount = 3f;
    public float cooldownTime = 1f;
    private int playerId = 777;
    /// <summary>
    /// Spawned enemies get this team, and the loop counts characters by it, so the cap holds only
    /// while both uses match.
    /// </summary>
    private int teamId = 777;

    public override void DirectorStart()
    {
        StartCoroutine(BonusDispenserSpawnCor());
    }

    IEnumerator BonusDispenserSpawnCor()
    {
        while (true)
        {
            yield return cooldownWait;
            // With maxEnemiesCount 3, counts of 0 to 2 spawn one enemy per tick, and a count of 3
            // spawns nothing.
            spawnedEnemiesCount = SearchableCharacter.CountSearchableCharacters(teamId, true);
            if (spawnedEnemiesCount < maxEnemiesCount)
            {
                SpawnEnemy(respawnPositions[currentSpawnPosNum].transform.position);
                // Positions are used round-robin: with three points the index runs 0, 1, 2, 0.
                currentSpawnPosNum++;
                if (currentSpawnPosNum >= spawnPosCount)
                {
                    currentSpawnPosNum = 0;
                }
            }
        }
    }

    public void SpawnEnemy(Vector3 spawnPos)
    {
        if (flashPrefab != null)
        {
            flashPrefab.Spawn(spawnPos, Quaternion.identity);
        }
        // These fields keep only the most recent spawn.
        spawnedObject = EnemyPrefab.Spawn(spawnPos, Quaternion.identity);
        na = spawnedObject.GetComponent<NetworkAgent>();
        if (na != null)
        {
            na.SetCharacter(playerId, teamId);
        }
    }

    protected override void FindElements()
    {
        base.FindElements();
        respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
        spawnPosCount = respawnPositions.Length;

        // The wait is built once here, so later changes to cooldownTime don't reach the running
        // loop.
        cooldownWait = new WaitForSeconds(cooldownTime);
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
