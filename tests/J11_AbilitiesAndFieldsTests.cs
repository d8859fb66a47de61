/*
 * Tests special-weapon abilities and the fields they drop, using the J8J12Scene helpers and
 * Engine's simulated clock. Equipped rebuilds the player prefab with three abilities and registers
 * a training scene whose HUD gets three WeaponSpecialButtonHelper objects. Those helpers are
 * stored in buttons, so tests that read buttons must call Equipped first. The field tests fire one
 * field with Field at the origin from shooter 1, 1, then check speed, hack state, visibility or
 * force-field scale at chosen times.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using static J8J12Scene;

public class J11_AbilitiesAndFieldsTests
{
    /// <summary>
    /// Adds T to a new prefab and lets setup set its fields before any spawn. It then fires it from
    /// the origin, facing 0 degrees with zero damage, so only the field's own effect can change the
    /// targets.
    /// </summary>
    static T Field<T>(string name, System.Action<T> setup) where T : Bullet
    {
        GameObject prefab = Engine.CreatePrefab(name);
        setup(prefab.AddComponent<T>());
        return Shoot<T>(prefab, Vector3.zero, 0f, 1, 1, 0f);
    }

    static GameObject Effect(string name)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.AddComponent<HitEffect>();
        return go;
    }

    /// <summary>
    /// Filled by the scene-build callback in Equipped. xUnit creates a new instance of the test
    /// class per test, so each test sees only its own scene's buttons.
    /// </summary>
    WeaponSpecialButtonHelper[] buttons = new WeaponSpecialButtonHelper[3];

    /// <summary>
    /// The training level with the ability buttons, and the local player with its abilities: 1 a
    /// launcher of up to three drones, 2 a class gun that drops a healing field, 3 a melee. Each
    /// holds 3 charges, 1 s between uses, 3 s to regain one.
    /// </summary>
    AbilitiesManager Equipped()
    {
        Begin();
        // The loaded Player prefab is changed before RespawnPlayer, so the spawned player is
        // expected to carry the abilities added below.
        Transform player = Resources.Load<GameObject>("Player").transform;
        player.gameObject.AddComponent<AbilitiesManager>();

        GameObject launcher = Part(player, "Special1");
        Part(launcher.transform, "BarrelEnd").transform.localPosition = new Vector3(0f, 0f, 2f);
        ShooterSpecialDrone drones = launcher.AddComponent<ShooterSpecialDrone>();
        drones.spawnPrefab = Prefab("Drone", 50f);
        drones.spawnCount = 3;

        GameObject field = Engine.CreatePrefab("HealingField");
        HealingField healing = field.AddComponent<HealingField>();
        healing.healingPower = 50f;
        healing.totalLifetime = 3f;
        ShooterSpecialBullet classAbility = Part(player, "Special2").AddComponent<ShooterSpecialBullet>();
        classAbility.prewarmTime = 0.1f;
        classAbility.shootingTime = 0.3f;
        GameObject gun = Part(classAbility.transform, "FieldGun");
        Part(gun.transform, "BarrelEnd");
        ShooterBullet shooter = gun.AddComponent<ShooterBullet>();
        shooter.specialWeapon = true;
        shooter.bulletPrefab = field;
        shooter.bulletsAtOnce = 1;
        shooter.fireRate = 300;

        ShooterSpecial melee = Part(player, "Special3").AddComponent<ShooterSpecialBullet>();
        foreach (ShooterSpecial special in new[] { drones, classAbility, melee })
        {
            special.startAmmo = 3;
            special.regularCooldownTime = 1f;
            special.regenCooldownTime = 3f;
        }

        // Must be registered before TrainingLevel.Load so the HUD built there gets the buttons.
        // Button i lives on child SpecialButton(i+1) with an ammo Text, a button Image and a
        // Cooldown child Image.
        Engine.RegisterScene(TrainingLevel.SceneName, () => TrainingLevel.Build(hud =>
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i] = Part(hud.transform, "SpecialButton" + (i + 1)).AddComponent<WeaponSpecialButtonHelper>();
                buttons[i].ammoText = buttons[i].gameObject.AddComponent<Text>();
                buttons[i].buttonImage = buttons[i].gameObject.AddComponent<Image>();
                buttons[i].cooldownImage = Part(buttons[i].transform, "Cooldown").AddComponent<Image>();
            }
        }));
        TrainingLevel.Load();
        Engine.Run(1f);
        Object.FindObjectOfType<GameManager>().RespawnPlayer();
        Engine.Run(2f / 60f);
        return Object.FindObjectOfType<AbilitiesManager>();
    }

    [Fact]
    public void J11_AbilitiesOneTwoAndThreeLaunchDronesToTheCapDropAHealingFieldAndSendOnlyTheMelee()
    {
        AbilitiesManager abilities = Equipped();
        CharacterStats player = abilities.GetComponent<CharacterStats>();
        CharacterStats enemy = Character("Enemy", 2, 2, new Vector3(2f, 0f, 0f));
        player.TakeDamage(300f, Vector3.zero, Bullet.BulletType.Ballistic, 2);
        enemy.TakeDamage(60f, Vector3.zero, Bullet.BulletType.Ballistic, 1);

        // Straight after the press the cooldown image is full. After 1.5 s the player's side
        // counts 3 searchable characters, 2 of them objects named Drone, and the button shows 1.
        Press(l => l.PlayerUseAbility(1));
        Assert.Equal(1f, buttons[0].cooldownImage.fillAmount);
        Engine.Run(1.5f);
        Assert.Equal(3, SearchableCharacter.CountSearchableCharacters(PlayerSpawner.PlayerId, false));
        Assert.Equal(2, Count("Drone"));
        Assert.Equal("1", buttons[0].ammoText.text);

        // The field heals only its owner's side: the player ends at 250, while the enemy stays at
        // 100 − 60 = 40.
        Press(l => l.PlayerUseAbility(2));
        Engine.Run(1.5f);
        Assert.Equal(250f, player.currentHealth);
        Assert.Equal(40f, enemy.currentHealth);
        Assert.Equal("2", buttons[1].ammoText.text);
        NoErrors();

        // Once out of the room, direct UseAbility calls must log nothing about AbilityRPC, while
        // the button path for ability 3 must log that the RPC was not sent.
        PhotonNetwork.LeaveRoom();
        abilities.UseAbility(1);
        abilities.UseAbility(2);
        Assert.DoesNotContain("AbilityRPC", Log.ToString());
        Press(l => l.PlayerUseAbility(3));
        Assert.Contains("RPC AbilityRPC was not sent", Log.ToString());
    }

    [Fact]
    public void J11_ASpecialWeaponSpendsAmmoRefusesDuringCooldownAndRegainsOneChargeWhenEmpty()
    {
        ShooterSpecial classAbility = Equipped().transform.Find("Special2").GetComponent<ShooterSpecial>();
        // Traced with 3 charges, 1 s between uses and 3 s to regain one: use at 0.5 (2 left),
        // refused at 1.0 in cooldown, use at 1.6 (1 left), use at 2.7 (0 left). Then refused at
        // 3.8, use at 5.8 after a charge returned 3 s after emptying, refused at 6.9. The refusal
        // at 3.8 shows regaining starts only once empty.
        float[] waits = { 0.5f, 0.5f, 0.6f, 1.1f, 1.1f, 2f, 1.1f };
        bool[] uses = new bool[waits.Length];
        for (int i = 0; i < uses.Length; i++)
        {
            Engine.Run(waits[i]);
            uses[i] = classAbility.Shoot();
        }
        Assert.Equal(new[] { true, false, true, true, false, true, false }, uses);
        // An empty weapon shows - instead of a count.
        Assert.Equal("-", buttons[1].ammoText.text);
    }

    [Fact]
    public void J11_ABonusEndsTheCooldownButLetsTheBurstEndAndAReenabledWeaponRunsItsCooldownAgain()
    {
        ShooterSpecialBullet classAbility = Equipped().transform.Find("Special2").GetComponent<ShooterSpecialBullet>();
        // The 2 s burst outlasts the 0.5 s wait, so the bonus lands mid-burst. 5.5 s later the
        // glow must be off and the 3 s field gone, so the burst still ended.
        classAbility.shootingTime = 2f;
        classAbility.graphicsEffect = Part(classAbility.transform, "Glow");
        Assert.True(classAbility.Shoot());
        Engine.Run(0.5f);
        classAbility.RecieveBonusAmmo();
        Engine.Run(5.5f);
        Assert.False(classAbility.graphicsEffect.activeSelf);
        Assert.Equal(0, Count("HealingField"));

        // Disabling and re-enabling 0.5 s into a use restarts the 1 s cooldown: Shoot is refused
        // at once and succeeds 1.1 s later.
        Assert.True(classAbility.Shoot());
        Engine.Run(0.5f);
        classAbility.gameObject.SetActive(false);
        classAbility.gameObject.SetActive(true);
        Assert.False(classAbility.Shoot());
        Engine.Run(1.1f);
        Assert.True(classAbility.Shoot());
        NoErrors();
    }

    [Fact]
    public void J11_ARemoteCopysSpecialWeaponKeepsItsAmmoAndCoolsDown()
    {
        Begin();
        // The copy is owned by ownerId 2, not the local player. Its melee has 3 charges and a 0.5
        // s cooldown and must fire again 0.6 s after the first use, so a remote copy tracks its
        // own ammo and cooldown.
        Online();
        ShooterSpecial melee = null;
        Character("Remote", 2, 2, Vector3.zero, player: true, setup: go =>
        {
            go.AddComponent<PhotonView>().ownerId = 2;
            melee = Part(go.transform, "Special3").AddComponent<ShooterSpecialBullet>();
            melee.startAmmo = 3;
            melee.regularCooldownTime = 0.5f;
        });
        Assert.True(melee.Shoot());
        Engine.Run(0.6f);
        Assert.True(melee.Shoot());
        NoErrors();
    }

    [Fact]
    public void J11_TheFreezeFieldSlowsEnemiesAndPlayersForHalfTheTime()
    {
        Begin();
        GameObject ice = Effect("IceCube");
        // Adds the applier that takes the ice effect; the same setup is reused for all three
        // characters.
        System.Action<GameObject> frost = go => go.AddComponent<SpecialBulletEffectApplyer>().iceCubePrefab = ice;
        PlayerController pilot = Character("Pilot", 2, 2, new Vector3(2f, 0f, 0f), player: true, setup: frost).GetComponent<PlayerController>();
        NavMeshAgent walker = Character("Walker", 777, 777, new Vector3(-2f, 0f, 0f), setup: go =>
        {
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<Ai>();
            frost(go);
        }).GetComponent<NavMeshAgent>();
        PlayerController friend = Character("Friend", 3, 1, new Vector3(0f, 0f, 2f), player: true, setup: frost).GetComponent<PlayerController>();

        // All three targets sit 2 units from the origin, inside the 5-unit reach, so only their
        // teams decide. Pilot drops from 5 to 1 and Walker's agent from 3.5 to 0.7, a fifth each;
        // Friend keeps 5. The player is back to 5 after half the 4 s freezeTime, while Walker
        // stays slow past 2.1 s and recovers by 4.1 s.
        Field<FrozenField>("FrozenField", f =>
        {
            f.iceCubePrefab = ice;
            f.freezeDistance = 5f;
            f.freezeTime = 4f;
        });
        Engine.Run(0.1f);
        Assert.Equal(1f, pilot.PlayerSpeed, 4);
        Assert.Equal(0.7f, walker.speed, 4);
        Assert.Equal(5f, friend.PlayerSpeed);
        Engine.Run(2f);
        Assert.Equal(5f, pilot.PlayerSpeed);
        Assert.Equal(0.7f, walker.speed, 4);
        Engine.Run(2f);
        Assert.Equal(3.5f, walker.speed);
    }

    [Fact]
    public void J11_TheHackFieldHacksOnlyNonPlayerAiAndTheStrongerForLess()
    {
        Begin();
        Character("Hacker", 1, 1, new Vector3(0f, 0f, -3f), player: true);
        System.Action<GameObject> ai = go => go.AddComponent<Ai>();
        Ai weak = Character("Weak", 777, 777, new Vector3(2f, 0f, 0f), setup: ai).GetComponent<Ai>();
        Ai strong = Character("Strong", 777, 777, new Vector3(-2f, 0f, 0f), setup: go =>
        {
            go.GetComponent<CharacterStats>().power = 100;
            ai(go);
        }).GetComponent<Ai>();
        Ai pilot = Character("Pilot", 2, 2, new Vector3(0f, 0f, 2f), player: true, setup: ai).GetComponent<Ai>();
        Ai ally = Character("Ally", 1, 1, new Vector3(0f, 0f, 1f), setup: ai).GetComponent<Ai>();

        // Weak and Strong, created with 777, 777 and an Ai component, are hacked within 0.2 s, and
        // Weak moves to TeamIdAi 1. Pilot is a player and Ally shares the 1, so neither is hacked.
        // Power 100 shortens the hack: Strong is free by 7.7 s, while Weak stays hacked until some
        // point before 15.2 s.
        Field<HackField>("HackField", f =>
        {
            f.hitEffectPrefab = Effect("HackEffect");
            f.totalLifeTime = 1f;
        });
        Engine.Run(0.2f);
        Assert.True(weak.IsHacked && strong.IsHacked);
        Assert.False(pilot.IsHacked || ally.IsHacked);
        Assert.Equal(1, weak.GetComponent<NetworkAgent>().TeamIdAi);
        Engine.Run(7.5f);
        Assert.False(strong.IsHacked);
        Assert.True(weak.IsHacked);
        Engine.Run(7.5f);
        Assert.False(weak.IsHacked);
    }

    [Fact]
    public void J11_TheInvisibilityFieldCloaksEveryCharacterOfItsPlayerAndRevertsWhenDisabled()
    {
        Begin();
        Material paint = new Material();
        Material cloak = new Material();
        // The field sits on an inactive child and is enabled only after Drone and Other exist.
        GameObject field = null;
        System.Action<GameObject> painted = go =>
        {
            go.AddComponent<MaterialManager>();
            Part(go.transform, "Hull").AddComponent<MeshRenderer>().material = paint;
        };
        CharacterStats owner = Character("Owner", 1, 1, Vector3.zero, setup: go =>
        {
            painted(go);
            field = Part(go.transform, "Cloak");
            field.SetActive(false);
            field.AddComponent<InvisibilityField>().invisibleMaterial = cloak;
        });
        CharacterStats drone = Character("Drone", 1, 1, Vector3.one, setup: painted);
        CharacterStats other = Character("Other", 2, 1, Vector3.one, setup: painted);

        // After 0.6 s Owner and Drone, both created with 1, 1, are invisible and Drone wears the
        // cloak material. Other, whose first number is 2, keeps its paint.
        field.SetActive(true);
        Engine.Run(0.6f);
        Assert.True(owner.MySearchableCharacter.IsInvisible && drone.MySearchableCharacter.IsInvisible);
        Assert.False(other.MySearchableCharacter.IsInvisible);
        Assert.Same(cloak, drone.GetComponentInChildren<MeshRenderer>().material);
        Assert.Same(paint, other.GetComponentInChildren<MeshRenderer>().material);

        // Disabling must undo the cloak at once, with no frame run: both flags clear and Owner's
        // original material returns.
        field.SetActive(false);
        Assert.False(owner.MySearchableCharacter.IsInvisible || drone.MySearchableCharacter.IsInvisible);
        Assert.Same(paint, owner.GetComponentInChildren<MeshRenderer>().material);
    }

    [Fact]
    public void J11_AShieldShrinksWithDamageAndRegrowsAfterItsDelay()
    {
        Begin();
        // The 2-unit shield sphere around Owner at z 10 has maxLifeTime 0 and a 3 s
        // timeUntillRegen.
        CharacterStats owner = Character("Owner", 2, 2, new Vector3(0f, 0f, 10f), setup: go =>
        {
            GameObject shield = Part(go.transform, "Shield");
            shield.AddComponent<SphereCollider>().radius = 2f;
            shield.AddComponent<MeshRenderer>();
            ForceFieldNetworked forceField = shield.AddComponent<ForceFieldNetworked>();
            forceField.maxLifeTime = 0f;
            forceField.timeUntillRegen = 3f;
        });
        NetworkAgent agent = owner.GetComponent<NetworkAgent>();
        Engine.Run(0.1f);
        Assert.Equal(1f, agent.ForceFieldScale);

        // The 120-damage shot is absorbed, so health stays 100 while the scale drops to 1 − 60/360
        // ≈ 0.8333. The scale is unchanged at 3.1 s and back to 1 by 4.6 s, so regrowth waits out
        // the delay instead of creeping back during it.
        Shoot<BulletSlow>(TrainingLevel.BulletPrefab(), Vector3.zero, 0f, 1, 1, 120f);
        Engine.Run(0.5f);
        Assert.Equal(1f - 60f / 360f, agent.ForceFieldScale, 4);
        Assert.Equal(100f, owner.currentHealth);
        Engine.Run(2.5f);
        Assert.Equal(1f - 60f / 360f, agent.ForceFieldScale, 4);
        Engine.Run(1.5f);
        Assert.Equal(1f, agent.ForceFieldScale);
    }
}
