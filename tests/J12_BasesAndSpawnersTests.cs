/*
 * Drives enemy and ally bases, a standalone enemy gate and bonus-drop carriers through the
 * simulated engine, then counts the clones they leave. Base builds each base inside the Character
 * setup callback: turret, Ai, spawner with a 1-second cooldown, then the caller's prefabs.
 * Engine.Run advances time before each count. Damage takes a fraction of the base's current
 * maxHealth, so the fractions keep their meaning when the player count has rescaled that maximum.
 * Unit counts are always compared in the fixed order T1, T2, Medic, Boss.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static J8J12Scene;

public class J12_BasesAndSpawnersTests
{
    /// <summary>
    /// A base with its turret (WeaponManager and Ai) and spawner: 3000 health, a spawn every
    /// second; setup gives it the unit prefabs.
    /// </summary>
    static T Base<T>(int teamId, Vector3 position, System.Action<T> setup) where T : BaseSpawner
    {
        // The caller's setup runs last, so the spawner already has its ai and cooldown when the
        // prefabs are added. The spawner is then read back from the returned stats' object.
        CharacterStats stats = Character("Base", teamId, teamId, position, 3000f, false, go =>
        {
            go.AddComponent<WeaponManager>();
            T spawner = go.AddComponent<T>();
            spawner.ai = go.AddComponent<Ai>();
            spawner.spawnCooldown = 1f;
            setup(spawner);
        });
        return stats.GetComponent<T>();
    }

    /// <summary>Unit prefabs of power 1 (T1, T2, Medic) and 15 (Boss) given to the base.</summary>
    static void Units(BaseSpawner spawner)
    {
        spawner.actorsTier1 = new[] { Prefab("T1", 50f) };
        spawner.actorsTier2 = new[] { Prefab("T2", 50f) };
        spawner.medicPrefabs = new[] { Prefab("Medic", 50f) };
        spawner.bossPrefabs = new[] { Prefab("Boss", 50f, 15) };
    }

    static void AssertUnitCounts(int t1, int t2, int medics, int bosses)
    {
        // Comparing whole arrays shows all four counts at once on failure, instead of stopping at
        // the first mismatch.
        Assert.Equal(new[] { t1, t2, medics, bosses }, new[] { Count("T1"), Count("T2"), Count("Medic"), Count("Boss") });
    }

    static void Damage(BaseSpawner hq, float fraction)
    {
        CharacterStats stats = hq.GetComponent<CharacterStats>();
        // The hit is a fraction of the current maximum, for example 0.5 of 3000 is 1500. Calls of
        // 0.5 then 0.2 leave 30% when the maximum does not change in between.
        stats.TakeDamage(stats.maxHealth * fraction, Vector3.zero, Bullet.BulletType.Ballistic, 1);
    }

    [Fact]
    public void J12_AnEnemyBaseSpawnsItsUnitsAndItsDestructionEndsTheMatchWon()
    {
        Begin();
        Engine.RegisterScene(TrainingLevel.SceneName, () => TrainingLevel.Build(hud => BaseBars(hud.transform)));
        TrainingLevel.Load();
        Engine.Run(1f);
        GameManager game = Object.FindObjectOfType<GameManager>();
        game.RespawnPlayer();
        BaseSpawnerEnemy hq = Base<BaseSpawnerEnemy>(777, new Vector3(0f, 0f, 30f), Units);
        // With a 1-second cooldown, 3.5 seconds give three T1 spawns, and a base at full health
        // brings no higher tiers.
        Engine.Run(3.5f);
        AssertUnitCounts(3, 0, 0, 0);
        // Spawned units take the base's team 777, not the player's.
        Assert.Equal(777, GameObject.Find("T1(Clone)").GetComponent<NetworkAgent>().TeamId);

        // A hit worth all of maxHealth destroys the base; one frame later Unity's null check sees
        // the destroyed object and the match is over and won.
        Damage(hq, 1f);
        Engine.Frame();
        Assert.True(hq == null);
        Assert.True(game.GameIsOver);
        Assert.True(game.Win);
        NoErrors();
    }

    [Fact]
    public void J12_EnemyBaseTiersAndCapsFollowItsHealthThePlayersAndTheMatchTime()
    {
        Begin(PlayerSpawner.GameMode.CoopAssault);
        Online();
        BaseSpawnerEnemy hq = Base<BaseSpawnerEnemy>(777, Vector3.zero, Units);
        WeaponManager turret = hq.GetComponent<WeaponManager>();
        // 12.5 seconds would allow twelve spawns at a 1-second cooldown, but the test expects ten,
        // so the count stops at a cap before more players join.
        Engine.Run(12.5f);
        AssertUnitCounts(10, 0, 0, 0);
        Players(4);
        // With four players the cap rises: three more T1 in three seconds, reaching 13.
        Engine.Run(3f);
        AssertUnitCounts(13, 0, 0, 0);

        // At half health the test expects two T2, two medics and one boss within two seconds, with
        // the turret still on weapon 0.
        Damage(hq, 0.5f);
        Engine.Run(2f);
        AssertUnitCounts(13, 2, 2, 1);
        Assert.Equal(0, turret.ActiveWeaponNum);
        // Another 0.2 leaves 30%: one more T2, a second boss, and the turret moves to weapon 1.
        Damage(hq, 0.2f);
        Engine.Run(2f);
        AssertUnitCounts(13, 3, 2, 2);
        Assert.Equal(1, turret.ActiveWeaponNum);

        // Repairing and killing every unit except the object named Base empties the field, so
        // later counts come only from new spawns.
        hq.GetComponent<CharacterStats>().Repair();
        foreach (CharacterStats unit in (CharacterStats[])Object.FindObjectsOfType(typeof(CharacterStats)))
        {
            if (unit.name != "Base")
            {
                unit.TakeDamage(1000f, Vector3.zero, Bullet.BulletType.Ballistic, 1);
            }
        }
        // A long run in quarter-second steps: at full health only T1 return, refilled to 13. Three
        // seconds later the higher tiers come back without any damage, which the test name ties to
        // match time.
        Engine.Run(220f, 0.25f);
        AssertUnitCounts(13, 0, 0, 0);
        Engine.Run(3f);
        AssertUnitCounts(13, 2, 2, 1);
        Players(1);
    }

    [Fact]
    public void J12_AllyBaseSpawnsOnlyForUpToTwoPlayersAndBringsBossesBelowAThirdOfItsHealth()
    {
        Begin(PlayerSpawner.GameMode.CoopAssault);
        Online();
        Players(3);
        BaseSpawnerAlly hq = Base<BaseSpawnerAlly>(0, Vector3.zero, Units);
        // With three players the ally base spawns nothing.
        Engine.Run(3.5f);
        AssertUnitCounts(0, 0, 0, 0);

        Players(1);
        // Back to one player, 14 seconds give twelve T1, so this count also stops short of one per
        // second.
        Engine.Run(14f);
        AssertUnitCounts(12, 0, 0, 0);
        Damage(hq, 0.5f);
        Engine.Run(2f);
        // Half health brings T2 and medics, but the ally base sends no boss yet.
        AssertUnitCounts(12, 2, 2, 0);
        Damage(hq, 0.2f);
        Engine.Run(1f);
        // At 30%, below a third, the first boss comes within one second and the turret is on
        // weapon 1.
        AssertUnitCounts(12, 3, 2, 1);
        Assert.Equal(1, hq.GetComponent<WeaponManager>().ActiveWeaponNum);
    }

    [Fact]
    public void J12_BaseHealthKeepsItsFractionWhenThePlayerCountChanges()
    {
        Begin(PlayerSpawner.GameMode.CoopAssault);
        Online();
        CharacterStats hq = Base<BaseSpawnerAlly>(0, Vector3.zero, b =>
        {
            Units(b);
            b.startTier = 2;
        }).GetComponent<CharacterStats>();
        Engine.Run(1.1f);
        // With startTier 2, the test expects a maximum of 4500 after just over a second.
        Assert.Equal(4500f, hq.maxHealth);
        // 1500 off 4500 leaves 3000, two thirds of the maximum.
        hq.TakeDamage(1500f, Vector3.zero, Bullet.BulletType.Ballistic, 1);

        Players(3);
        Engine.Run(1f);
        // Three players raise the maximum to 5500, and current health is rescaled to the same two
        // thirds, about 3666.7.
        Assert.Equal(5500f, hq.maxHealth);
        Assert.Equal(5500f * 2f / 3f, hq.currentHealth, 1);
        Players(1);
        Engine.Run(1f);
        // Back to one player the maximum is 4500 again, and two thirds of it is 3000.
        Assert.Equal(3000f, hq.currentHealth, 1);
    }

    [Fact]
    public void J12_ABasePlacedInTheSceneIsSearchableAndShowsItsHealthOnTheEnemyBaseBar()
    {
        Begin();
        GameObject bar = GameObject.Find("EnemyBaseHealthSlider");
        GameObject hq = Prefab("HQ", 3000f);
        // teamId is non-public, so reflection writes 777 on the prefab's agent before Instantiate
        // and the placed clone starts with it.
        typeof(NetworkAgent).GetField("teamId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(hq.GetComponent<NetworkAgent>(), 777);
        hq.AddComponent<WeaponManager>();
        hq.AddComponent<BaseSpawnerEnemy>().ai = hq.AddComponent<Ai>();
        BaseSpawnerEnemy placed = Object.Instantiate(hq).GetComponent<BaseSpawnerEnemy>();
        Engine.Run(0.1f);

        Damage(placed, 0.25f);
        Assert.Equal(1, SearchableCharacter.CountSearchableCharacters(777, true));
        Assert.True(bar.activeSelf);
        // A quarter lost leaves 0.75 on the enemy base bar's slider.
        Assert.Equal(0.75f, bar.GetComponentInChildren<Slider>().value);
        NoErrors();
    }

    [Fact]
    public void J12_OnlyTheMasterSpawns()
    {
        Begin();
        // Disconnected and not in offline mode, this client is not master, so neither the base nor
        // the gate should spawn.
        PhotonNetwork.Disconnect();
        GameObject trooper = Prefab("Trooper", 50f);
        Base<BaseSpawnerEnemy>(777, Vector3.zero, hq => hq.actorsTier1 = new[] { trooper });
        GameObject gate = new GameObject("Spawner");
        // The gate stays inactive until its children and enemyPrefab are in place, so its
        // components wake with them.
        gate.SetActive(false);
        Part(gate.transform, "BarrelEnd");
        Part(gate.transform, "SpownPoint");
        gate.AddComponent<Spawner>().enemyPrefab = trooper;
        gate.SetActive(true);
        Engine.Run(3.5f);
        gate.GetComponent<Spawner>().SpawnEnemy();
        Assert.Equal(0, Count("Trooper"));

        // Offline mode makes this client master. Two seconds give two troopers from the base, and
        // the direct SpawnEnemy call gives a third.
        PhotonNetwork.offlineMode = true;
        Engine.Run(2f);
        Assert.Equal(2, Count("Trooper"));
        gate.GetComponent<Spawner>().SpawnEnemy();
        Assert.Equal(3, Count("Trooper"));
        // Four searchable characters on team 777: the base plus the three troopers.
        Assert.Equal(4, SearchableCharacter.CountSearchableCharacters(777, true));
        NoErrors();
    }

    [Fact]
    public void J12_ADyingCarrierDropsItsBonusPackByTheDropChances()
    {
        Begin();
        // A fixed seed makes the 200 drop rolls repeat from run to run.
        Random.InitState(12);
        GameObject ammo = Engine.CreatePrefab("Ammo");
        GameObject repair = Engine.CreatePrefab("Repair");
        GameObject never = Engine.CreatePrefab("Never");
        for (int i = 0; i < 200; i++)
        {
            Character("Carrier", 777, 777, Vector3.zero, setup: go =>
            {
                BonusSpawner bonuses = go.AddComponent<BonusSpawner>();
                bonuses.overallDropChance = 50f;
                bonuses.bonusDropCount = 2;
                bonuses.bonusPrefabs.Add(new BonusPrefab { bp = never, dropChance = 0 });
                bonuses.bonusPrefabs.Add(new BonusPrefab { bp = ammo, dropChance = 10 });
                bonuses.bonusPrefabs.Add(new BonusPrefab { bp = repair, dropChance = 30 });
            }).TakeDamage(1000f, Vector3.zero, Bullet.BulletType.Ballistic, 1);
        }
        int dropped = Count("Ammo") + Count("Repair");

        Assert.Equal(0, Count("Never"));
        // Each drop gives bonusDropCount items, so the total stays even.
        Assert.Equal(0, dropped % 2);
        // At 50% over 200 deaths, about 100 drops of two items each are expected, 200 items in
        // all; the range allows for spread.
        Assert.InRange(dropped, 140, 260);
        // Ammo's share is 10 / (10 + 30) = 0.25; the zero-chance entry never appears.
        Assert.InRange(Count("Ammo") / (float)dropped, 0.15f, 0.35f);
    }

    [Fact]
    public void J12_EachBonusPackHoldsOnlyItsOwnDrops()
    {
        Begin();
        BonusSpawner bonuses = new GameObject("Carrier").AddComponent<BonusSpawner>();
        bonuses.overallDropChance = 100f;
        bonuses.bonusDropCount = 2;
        bonuses.bonusPrefabs.Add(new BonusPrefab { bp = Engine.CreatePrefab("Ammo"), dropChance = 1 });
        bonuses.GetBonusPack();
        // The first call's items must not carry into the second pack: two items, not four.
        Assert.Equal(2, bonuses.GetBonusPack().Count);
    }
}
