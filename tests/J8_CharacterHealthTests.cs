/*
 * Exercises CharacterStats damage and death through the J8J12Scene helpers: a training target shot
 * down by the player, armour per bullet type, death effects and the static player and base events,
 * deathmatch kill counting and the kill feed, health scaling of team 777 by player count, and the
 * disconnect when stored health is changed directly.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static J8J12Scene;

public class J8_CharacterHealthTests
{
    /// <summary>
    /// Every hit comes from player id 2 at the origin; the type defaults to Ballistic.
    /// </summary>
    static void Hit(CharacterStats stats, float damage, Bullet.BulletType type = Bullet.BulletType.Ballistic)
    {
        stats.TakeDamage(damage, Vector3.zero, type, 2);
    }

    [Fact]
    public void J8_TheFirstTrainingTargetShotDownLeavesOneExplosionAndWreckAndScores()
    {
        Begin();
        Random.InitState(8);
        CharacterStats targetPrefab = Resources.Load<GameObject>("TrainingTarget").GetComponent<CharacterStats>();
        // The effect prefabs are set on the loaded resource itself, so each target the level
        // spawns from it carries them.
        targetPrefab.deathEffectPrefab = Engine.CreatePrefab("Explosion");
        targetPrefab.deadBodyPrefab = Engine.CreatePrefab("Wreck");
        targetPrefab.deadBodyPrefab.AddComponent<Rigidbody>();
        TrainingLevel.Load();
        Engine.Run(1f);
        Object.FindObjectOfType<GameManager>().RespawnPlayer();
        Transform player = Object.FindObjectOfType<PlayerController>().transform;
        NetworkAgent target = System.Array.Find((NetworkAgent[])Object.FindObjectsOfType(typeof(NetworkAgent)), a => a.TeamId == 777);
        Vector3 targetPosition = target.transform.position;
        player.rotation = Quaternion.LookRotation(targetPosition - player.position);

        Object.FindObjectOfType<ButtonsListener>().PlayerWeaponFireAuto(true);
        // Firing stops once the target is destroyed or after 300 frames; Unity's == null then
        // reports the destroyed object as null.
        for (int frame = 0; frame < 300 && target != null; frame++)
        {
            Engine.Frame();
        }
        Object.FindObjectOfType<ButtonsListener>().PlayerWeaponFireAuto(false);
        Engine.Run(1f);

        Assert.True(target == null);
        Assert.Equal(100, ScoreManager.GetScore());
        Assert.Equal(1, Count("Explosion"));
        Assert.Equal(1, Count("Wreck"));
        Assert.Equal(targetPosition, GameObject.Find("Wreck(Clone)").transform.position);
        NoErrors();
    }

    [Fact]
    public void J8_ArmourByBulletTypeIsCappedAtAQuarterAndNonPositiveDamageHealsWithoutIt()
    {
        Begin();
        CharacterStats tank = Character("Tank", 2, 1, Vector3.zero, 1000f);
        tank.SetArmorCoeff(0.1f);
        tank.SetArmorCoeff(Bullet.BulletType.Energy, 0.2f);
        tank.SetArmorCoeff(Bullet.BulletType.Explosive, 0.05f);
        tank.SetArmorCoeff(Bullet.BulletType.Laser, -0.3f);

        // Starting from 1000, the expected values fit the general 0.1 added to the type's own
        // coefficient and capped at 0.25: Energy 0.3 caps to 0.25 so 100 does 75 (925); Explosive
        // 0.15 does 85 (840); Ballistic 0.1 does 90 (750); Laser -0.2 raises it to 120 (630).
        Hit(tank, 100f, Bullet.BulletType.Energy);
        Assert.Equal(925f, tank.currentHealth);
        Hit(tank, 100f, Bullet.BulletType.Explosive);
        Assert.Equal(840f, tank.currentHealth);
        Hit(tank, 100f, Bullet.BulletType.Ballistic);
        Assert.Equal(750f, tank.currentHealth);
        Hit(tank, 100f, Bullet.BulletType.Laser);
        Assert.Equal(630f, tank.currentHealth);
        // Negative damage heals the full 40 with no armour applied, and zero damage changes
        // nothing.
        Hit(tank, -40f, Bullet.BulletType.Energy);
        Assert.Equal(670f, tank.currentHealth);
        Hit(tank, 0f);
        Assert.Equal(670f, tank.currentHealth);
    }

    [Fact]
    public void J8_DeathSpawnsExplosionAndWreckOnceAndFiresThePlayerAndBaseEvents()
    {
        Begin();
        CharacterStats playerPrefab = Resources.Load<GameObject>("Player").GetComponent<CharacterStats>();
        playerPrefab.deathEffectPrefab = Engine.CreatePrefab("Explosion");
        playerPrefab.deadBodyPrefab = Engine.CreatePrefab("Wreck");
        CharacterStats player = LocalPlayer();
        CharacterStats enemy = Character("Enemy", 2, 2, Vector3.one);
        CharacterStats hq = Character("Base", 4, 3, Vector3.one, setup: go => go.AddComponent<BaseSpawner>());
        int playerDeaths = 0;
        int baseTeam = -1;
        CharacterStats.PlayerDestroyed onPlayer = () => playerDeaths++;
        CharacterStats.BaseDestroyed onBase = teamId => baseTeam = teamId;
        CharacterStats.OnPlayerDestroyed += onPlayer;
        CharacterStats.OnBaseDestroyed += onBase;
        try
        {
            // 600 exceeds the player's 500 health, so the hit kills; the extra CharacterDeath
            // raises the player event a second time but spawns no second explosion or wreck.
            Hit(player, 600f);
            player.CharacterDeath();
            Assert.Equal(2, playerDeaths);
            Assert.Equal(1, Count("Explosion"));
            Assert.Equal(1, Count("Wreck"));

            // An ordinary enemy's death raises neither event; only the character with a
            // BaseSpawner raises OnBaseDestroyed, passing its team 3.
            Hit(enemy, 600f);
            Assert.Equal(2, playerDeaths);
            Assert.Equal(-1, baseTeam);
            Hit(hq, 5000f);
            Assert.Equal(3, baseTeam);
            Engine.Frame();
            Assert.True(player == null && enemy == null && hq == null);
        }
        finally
        {
            // The events are static, so the handlers are removed even when an assert fails,
            // keeping them from firing in later tests.
            CharacterStats.OnPlayerDestroyed -= onPlayer;
            CharacterStats.OnBaseDestroyed -= onBase;
        }
    }

    [Fact]
    public void J8_AKillCountsForKillerAndVictimShowsTheKillAndRemovesTheCharacter()
    {
        Begin(PlayerSpawner.GameMode.Deathmatch);
        Players(2);
        GameObject row = Engine.CreatePrefab("KillRow");
        row.AddComponent<CanvasGroup>();
        row.AddComponent<KillMessage>();
        // The feed is built inactive and wired before activation, so its components start with the
        // panels and row prefabs already set.
        GameObject feed = new GameObject("NetworkMsgVisualizer");
        feed.SetActive(false);
        NetworkMsgVisualizer messages = feed.AddComponent<NetworkMsgVisualizer>();
        messages.chatButton = Part(feed.transform, "ChatButton").AddComponent<Button>();
        messages.killMessagePanelRegular = Part(feed.transform, "KillPanel").AddComponent<RectTransform>();
        messages.killMessagePanelPlayer = Part(feed.transform, "PlayerKillPanel").AddComponent<RectTransform>();
        // All three row prefabs are the same object, so only the panel a row lands in shows which
        // kind of message was chosen.
        messages.killRowPrefabRegular = messages.killRowPrefabMyFrag = messages.killRowPrefabMeFragged = row;
        feed.SetActive(true);
        CharacterStats victim = Character("Enemy", 2, 2, Vector3.zero, player: true);

        victim.TakeDamage(1000f, Vector3.zero, Bullet.BulletType.Ballistic, PlayerSpawner.PlayerId);
        Engine.Frame();

        NetworkScoreCounter killer = NetworkScoreCounter.GetCounter(PlayerSpawner.PlayerId);
        Assert.Equal(1, killer.kills);
        // The killer gets one kill and 2000 score, the victim one death, and the row goes to the
        // player panel because the local player made the kill.
        Assert.Equal(2000, killer.score);
        Assert.Equal(1, NetworkScoreCounter.GetCounter(2).deaths);
        Assert.Equal(1, messages.killMessagePanelPlayer.childCount);
        Assert.Equal(0, messages.killMessagePanelRegular.childCount);
        Assert.True(victim == null);
        Assert.Equal(0, SearchableCharacter.CountSearchableCharacters(2, false));
        NoErrors();
    }

    [Fact]
    public void J8_Team777HealthGrowsWithThePlayerCount()
    {
        Begin(PlayerSpawner.GameMode.CoopAssault);
        Online();
        Players(4);
        // With four players a team 777 drone of base health 100 gets 199 and a boss 175, while a
        // team 2 ally keeps 100; with one player the drone keeps 100.
        Assert.Equal(199f, Character("Drone", 777, 777, Vector3.zero).maxHealth);
        Assert.Equal(175f, Character("Boss", 777, 777, Vector3.zero, setup: go => go.GetComponent<CharacterStats>().isBoss = true).maxHealth);
        Assert.Equal(100f, Character("Ally", 2, 0, Vector3.zero).maxHealth);
        Players(1);
        Assert.Equal(100f, Character("Drone", 777, 777, Vector3.zero).maxHealth);
    }

    [Fact]
    public void J8_ATamperedStoredHealthDisconnects()
    {
        Begin();
        CharacterStats player = LocalPlayer();
        Hit(player, 100f);
        Assert.Equal(400f, player.currentHealth);
        Assert.True(PhotonNetwork.connected);

        // Setting currentHealth directly, outside TakeDamage, counts as tampering: the next hit
        // disconnects from Photon.
        player.currentHealth = 500f;
        Hit(player, 100f);
        Assert.False(PhotonNetwork.connected);
    }
}
