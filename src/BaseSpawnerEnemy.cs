/*
 * Sets up waves for an enemy base from both its remaining health and the elapsed gameTime, with
 * the regular count growing with the number of players. The health bands pick a tier, power caps
 * and a weapon. Time thresholds then overwrite the tier and caps but not the weapon. Spawning is
 * always allowed and happens on the Photon master client only, and base health is rescaled the
 * same way as for the allied base.
 */
using UnityEngine;

public class BaseSpawnerEnemy : BaseSpawner
{
    protected override void GetWaveSettings()
    {
        health = characterStats.currentHealth / characterStats.maxHealth;
        tierTemp = currentTier;
        actorPrefabs = GetActorsColletion(currentTier);
        playersCount = NetworkScoreManager.PlayersCount;
        // Three players give 12, so with startTier 2 the top band's regular cap is 24.
        baseEnemyCount = 9 + playersCount;

        if (health > 0.7f)
        {
            currentTier = startTier;
            maxPowerOnSceneRegular = baseEnemyCount * startTier;
            maxPowerOnSceneMedic = 0;
            maxPowerOnSceneBoss = 0;
            ai.WeaponChange(0);
        }
        else if (health > 0.4f)
        {
            currentTier = startTier + 1;
            currentTier = currentTier > 4 ? 4 : currentTier;
            maxPowerOnSceneRegular = baseEnemyCount * currentTier;
            maxPowerOnSceneMedic = 2;
            // In the middle band bosses appear only with more than two players.
            if (NetworkScoreManager.PlayersCount > 2)
            {
                maxPowerOnSceneBoss = 15;
            }
            else
            {
                maxPowerOnSceneBoss = 0;
            }
            ai.WeaponChange(0);
        }
        else
        {
            currentTier = startTier + 1;
            currentTier = currentTier > 4 ? 4 : currentTier;
            maxPowerOnSceneRegular = (8 ) * currentTier;
            maxPowerOnSceneMedic = 2;
            // The boss cap grows with startTier: startTier 2 gives 3 * 15 = 45.
            maxPowerOnSceneBoss = (startTier + 1) * 15;
            ai.WeaponChange(1);
        }

        // Applied after the health bands, so past 360 s the lowest-health caps hold even at full
        // health. Between 240 s and 360 s, 12 per tier replaces baseEnemyCount. The weapon chosen
        // above stays.
        if (gameTime > 360f)
        {
            currentTier = startTier + 1;
            currentTier = currentTier > 4 ? 4 : currentTier;
            maxPowerOnSceneRegular = (8) * currentTier;
            maxPowerOnSceneMedic = 2;
            maxPowerOnSceneBoss = (startTier + 1) * 15;
        }
        else if (gameTime > 240f)
        {
            currentTier = startTier + 1;
            currentTier = currentTier > 4 ? 4 : currentTier;
            maxPowerOnSceneRegular = (12) * currentTier;
            maxPowerOnSceneMedic = 2;
            if (NetworkScoreManager.PlayersCount > 2)
            {
                maxPowerOnSceneBoss = 15;
            }
            else
            {
                maxPowerOnSceneBoss = 0;
            }
        }

        if (currentTier != tierTemp)
        {
            tierTemp = currentTier;
            actorPrefabs = GetActorsColletion(currentTier);
            // The integer overload excludes the upper bound, so the index falls in 0..Length-1.
            currentActorInListNum = UnityEngine.Random.Range(0, actorPrefabs.Length);
        }
    }

    protected override bool CheckSpawnStartConditions()
    {

        return true;
    }

    protected override void SpawnActor(GameObject actorPrefab, Transform spawnPosTransform)
    {
        // Non-master clients return without spawning, leaving spawnedActor unchanged.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        spawnedActor = PhotonNetwork.InstantiateSceneObject(actorPrefab.name, spawnPosTransform.position, spawnPosTransform.rotation, 0, null);
        spawnedActor.GetComponent<NetworkAgent>().SetCharacter(playerId, teamId);
    }

    protected override void UpdateBaseHealth()
    {
        playersCount = NetworkScoreManager.PlayersCount;
        // Ratio taken before maxHealth changes, so currentHealth keeps the same fraction of the
        // new maximum.
        healthPersent = characterStats.currentHealth / characterStats.maxHealth;
        characterStats.maxHealth = startHealth + (startTier - 1) * 1500f + ((playersCount - 1) * 500f);
        characterStats.currentHealth = characterStats.maxHealth * healthPersent;
        if (forceField != null)
        {
            forceField.SetMaxHp(1 + ((playersCount - 1) + (startTier - 1) ) * 0.2f);
        }
    }

    protected override void FindElements()
    {
        base.FindElements();
    }
}
