/*
 * Sets up waves for an allied base from its remaining health, rescales the base's health to the
 * player count and starting tier, and spawns actors through Photon on the master client only.
 * GetWaveSettings turns the health fraction into a tier and caps for regular, medic and boss
 * power. It reloads the prefab list and picks a random prefab index only when the tier moves.
 * Spawning is refused once more than two players are counted.
 */
using UnityEngine;

public class BaseSpawnerAlly : BaseSpawner
{
    protected override void GetWaveSettings()
    {
        // Fraction of health left, which picks the branch below; 600 of 1000 gives 0.6, the middle
        // branch.
        health = characterStats.currentHealth / characterStats.maxHealth;
        // Saved before the branches so the check at the end can tell whether the tier changed.
        tierTemp = currentTier;
        actorPrefabs = GetActorsColletion(currentTier);
        baseEnemyCount = 12;

        if (health > 0.7f)
        {
            // Not clamped here; with startTier 2 the regular cap is 12 * 2 = 24, with no medics or
            // bosses.
            currentTier = startTier;
            maxPowerOnSceneRegular = baseEnemyCount * startTier;
            maxPowerOnSceneMedic = 0;
            maxPowerOnSceneBoss = 0;
            ai.WeaponChange(0);
        }
        else if (health > 0.35f)
        {
            currentTier = startTier + 1;
            // Caps the raised tier at 4, so startTier 4 stays at 4 instead of 5.
            currentTier = currentTier > 4 ? 4 : currentTier;
            maxPowerOnSceneRegular = baseEnemyCount * currentTier;
            maxPowerOnSceneMedic = 2;
            maxPowerOnSceneBoss = 0;
            ai.WeaponChange(0);

        }
        else
        {
            currentTier = startTier + 1;
            currentTier = currentTier > 4 ? 4 : currentTier;
            // Lowest health band: 8 regulars per tier instead of 12, plus bosses and weapon index
            // 1.
            maxPowerOnSceneRegular = (8) * currentTier;
            maxPowerOnSceneMedic = 2;
            maxPowerOnSceneBoss = 15;
            ai.WeaponChange(1);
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
        if (NetworkScoreManager.PlayersCount > 2)
        {
            return false;
        }
        return true;
    }

    protected override void SpawnActor(GameObject actorPrefab, Transform spawnPosTransform)
    {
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
        // With startTier 2 and 3 players this is startHealth + 1500 + 1000.
        characterStats.maxHealth = startHealth + (startTier - 1) * 1500f + ((playersCount - 1) * 500f);
        characterStats.currentHealth = characterStats.maxHealth * healthPersent;
        if (forceField != null)
        {
            // Same example: 1 + (2 + 1) * 0.2 = 1.6.
            forceField.SetMaxHp(1 + ((playersCount - 1) + (startTier - 1)) * 0.2f);
        }
    }

    protected override void FindElements()
    {
        base.FindElements();
    }
}
