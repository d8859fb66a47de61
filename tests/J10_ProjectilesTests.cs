/*
 * Drives projectile behavior through the J8J12Scene helpers. Each test calls Begin, builds prefabs
 * and characters, and fires with Shoot, Spawn or the fire button. It then advances simulated time
 * with Engine.Frame or Engine.Run and checks health, activeSelf and Count of a prefab name.
 * Finished shots are expected to be deactivated rather than destroyed, so several tests assert
 * both activeSelf false and a zero count. ChangeTimes samples health after every frame and Cadence
 * checks the spacing of those samples, which is how the beam tests verify a tick rate.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static J8J12Scene;

public class J10_ProjectilesTests
{
    /// <summary>The times at which the character's health changed during these seconds.</summary>
    static List<float> ChangeTimes(CharacterStats stats, float seconds)
    {
        List<float> times = new List<float>();
        float last = stats.currentHealth;
        for (float end = Time.time + seconds; Time.time < end - 0.001f;)
        {
            Engine.Frame();
            if (stats.currentHealth != last)
            {
                times.Add(Time.time);
                last = stats.currentHealth;
            }
        }
        return times;
    }

    /// <summary>
    /// Requires at least atLeast changes, and every gap between neighbours must lie from every −
    /// 0.001 to every + 0.04. A tick may land late by frame rounding but never early: for every
    /// 0.25, a gap of 0.2667 passes and 0.2 fails.
    /// </summary>
    static void Cadence(List<float> times, int atLeast, float every)
    {
        Assert.True(times.Count >= atLeast, times.Count + " changes");
        for (int i = 1; i < times.Count; i++)
        {
            Assert.InRange(times[i] - times[i - 1], every - 0.001f, every + 0.04f);
        }
    }

    [Fact]
    public void J10_APlayersShotHitsATrainingTargetOnceAndGoesBackToThePool()
    {
        Begin();
        // Seeds Random so the sequence drawn from here on repeats in every run.
        Random.InitState(10);
        TrainingLevel.Load();
        Engine.Run(1f);
        Object.FindObjectOfType<GameManager>().RespawnPlayer();
        Transform player = Object.FindObjectOfType<PlayerController>().transform;
        // Array.Find returns null when no agent has TeamId 777, and the GetComponent call on it
        // then throws, failing the test here.
        CharacterStats target = System.Array.Find((NetworkAgent[])Object.FindObjectsOfType(typeof(NetworkAgent)), a => a.TeamId == 777).GetComponent<CharacterStats>();
        player.rotation = Quaternion.LookRotation(target.transform.position - player.position);
        float health = target.currentHealth;

        ButtonsListener fireButton = Object.FindObjectOfType<ButtonsListener>();
        fireButton.PlayerWeaponFireAuto(true);
        // Looked up straight after pressing fire, so the shot is expected to exist before any
        // frame runs.
        BulletSlow shot = Object.FindObjectOfType<BulletSlow>();
        Engine.Frame();
        // Releasing after one frame limits the burst to a single shot, so the expected loss is
        // exactly one hit of 25.
        fireButton.PlayerWeaponFireAuto(false);
        Engine.Run(1f);

        Assert.Equal(health - 25f, target.currentHealth);
        Assert.False(shot.gameObject.activeSelf);
        Assert.Equal(0, Count("Bullet"));
        NoErrors();
    }

    [Fact]
    public void J10_ASlowBulletHitsAnotherTeamOnceWithFullDamageUpTo60PercentOfItsRangeAndLessAfter()
    {
        Begin();
        GameObject prefab = TrainingLevel.BulletPrefab();
        BulletSlow bullet = prefab.GetComponent<BulletSlow>();
        bullet.reduceDamageWithDistance = true;
        bullet.bulletSpeed = 60f;
        bullet.shootDistance = 100f;
        // Falloff is on, with speed 60 and range 100, so full damage is expected up to 60 units.
        // Near, at 31.7, takes all 100; Far, at 81.7, is past that point and takes only 47. Ally
        // shares the shooters' 1 and takes none.
        CharacterStats near = Character("Near", 2, 2, new Vector3(0f, 0f, 31.7f), 1000f);
        CharacterStats far = Character("Far", 2, 2, new Vector3(5f, 0f, 81.7f), 1000f);
        CharacterStats ally = Character("Ally", 3, 1, new Vector3(-5f, 0f, 10f), 1000f);

        Shoot<BulletSlow>(prefab, Vector3.zero, 0f, 1, 1, 100f);
        Shoot<BulletSlow>(prefab, new Vector3(5f, 0f, 0f), 0f, 1, 1, 100f);
        Shoot<BulletSlow>(prefab, new Vector3(-5f, 0f, 0f), 0f, 1, 1, 100f);
        // Two seconds at speed 60 is 120 units, beyond the 100-unit range, so every shot has hit
        // or expired before the asserts.
        Engine.Run(2f);

        Assert.Equal(900f, near.currentHealth);
        Assert.Equal(953f, far.currentHealth);
        Assert.Equal(1000f, ally.currentHealth);
    }

    [Fact]
    public void J10_ASlowBulletPassesItsOwnPlayersBulletsAndIsRecycledAtTheEndOfItsRange()
    {
        Begin();
        GameObject prefab = TrainingLevel.BulletPrefab();
        // Two lanes with shots 8 units apart flying head-on. The x 0 lane has two shots from owner
        // 1, 1; the x 3 lane has one from 1, 1 and one from 2, 2. At 0.5 s the same-owner pair
        // must still fly and the mixed pair must be gone.
        BulletSlow mine = Shoot<BulletSlow>(prefab, Vector3.zero, 0f, 1, 1, 25f);
        BulletSlow mineBack = Shoot<BulletSlow>(prefab, new Vector3(0f, 0f, 8f), 180f, 1, 1, 25f);
        BulletSlow other = Shoot<BulletSlow>(prefab, new Vector3(3f, 0f, 0f), 0f, 1, 1, 25f);
        BulletSlow othersBack = Shoot<BulletSlow>(prefab, new Vector3(3f, 0f, 8f), 180f, 2, 2, 25f);

        Engine.Run(0.5f);
        Assert.True(mine.gameObject.activeSelf && mineBack.gameObject.activeSelf);
        Assert.False(other.gameObject.activeSelf || othersBack.gameObject.activeSelf);
        // Alive at 0.95 s and gone by 1.05 s, which brackets the moment the prefab's range runs
        // out.
        Engine.Run(0.45f);
        Assert.True(mine.gameObject.activeSelf);
        Engine.Run(0.1f);
        Assert.False(mine.gameObject.activeSelf);
    }

    /// <summary>
    /// Builds a trigger shot with a 0.2 s trail on a child named Trail. At speed 20 and range 5 its
    /// flight takes 0.25 s, which leaves most of each 1 s round for the delayed removal under test.
    /// </summary>
    static GameObject TrailedShot<T>(string name, float fadeTime, bool curve) where T : BulletSlow
    {
        GameObject prefab = Engine.CreatePrefab(name);
        prefab.AddComponent<SphereCollider>().isTrigger = true;
        prefab.AddComponent<TrailRenderer>().time = 0.2f;
        T shot = prefab.AddComponent<T>();
        shot.destroyWithDelay = true;
        shot.trailDisappearTime = fadeTime;
        shot.makeCurveTrail = curve;
        shot.trailTransform = Part(prefab.transform, "Trail").transform;
        shot.bulletSpeed = 20f;
        shot.shootDistance = 5f;
        return prefab;
    }

    [Fact]
    public void J10_ShotsAndTracersWithADelayedDestroyFadeTheirTrailAndGoBackToThePool()
    {
        Begin();
        GameObject[] prefabs = { TrailedShot<BulletSlow>("Faded", 0.2f, false), TrailedShot<BulletSlow>("Curved", 0f, true), TrailedShot<BulletSmart>("Missile", 0.2f, false), Engine.CreatePrefab("Tracer") };
        FakeFastBullet tracer = prefabs[3].AddComponent<FakeFastBullet>();
        tracer.fakeBullet = Part(prefabs[3].transform, "Body").transform;
        tracer.fakeBullet.gameObject.AddComponent<TrailRenderer>();
        tracer.fadeTime = 0.2f;
        tracer.trailChance = 0f;
        // In the second round, objects that went back to the pool in the first are spawned again,
        // so a shot left in a bad state shows up as a leftover count or an error.
        for (int i = 0; i < 2; i++)
        {
            foreach (GameObject prefab in prefabs)
            {
                // ?. skips SetBullet when the spawned object has no Bullet component.
                prefab.Spawn(Vector3.zero).GetComponent<Bullet>()?.SetBullet(1, 1, 10f);
            }
            Engine.Run(1f);
            Assert.All(prefabs, p => Assert.Equal(0, Count(p.name)));
        }
        NoErrors();
    }

    [Fact]
    public void J10_AHomingBulletTurnsToTheNearestVisibleEnemyInItsCone()
    {
        Begin();
        GameObject prefab = Engine.CreatePrefab("Missile");
        SphereCollider collider = prefab.AddComponent<SphereCollider>();
        collider.isTrigger = true;
        collider.radius = 0.2f;
        BulletSmart missile = prefab.AddComponent<BulletSmart>();
        missile.homingSensitivity = 5f;
        missile.lockAngle = 40f;
        missile.bulletSpeed = 10f;
        missile.shootDistance = 40f;
        // Only Enemy should draw the missile: it is 21.5 units away, about 22 degrees right of +z.
        // Cloaked is nearer (12.6 units, 18 degrees left) but invisible. Flank is nearest (4.1
        // units) but about 76 degrees off, beyond lockAngle 40. Ally shares the shooter's 1.
        Character("Enemy", 2, 2, new Vector3(8f, 0f, 20f));
        Character("Cloaked", 3, 3, new Vector3(-4f, 0f, 12f)).MySearchableCharacter.IsInvisible = true;
        Character("Flank", 4, 4, new Vector3(-4f, 0f, 1f));
        Character("Ally", 5, 1, new Vector3(-2f, 0f, 15f));

        BulletSmart shot = Shoot<BulletSmart>(prefab, Vector3.zero, 0f, 1, 1, 10f);
        Engine.Run(1f);

        // Flying 10 units in 1 s, the missile ends right of x 1 only if it turned toward Enemy; a
        // straight path fails.
        Assert.True(shot.transform.position.x > 1f, shot.transform.position.ToString());
    }

    [Fact]
    public void J10_AreaDamageHitsAtMostMaxHitsColliders()
    {
        Begin();
        GameObject prefab = Engine.CreatePrefab("Blast");
        BulletSphereDamage blast = prefab.AddComponent<BulletSphereDamage>();
        // All five enemies, at x −2..2 and z 2, are at most 2.83 units away, inside the 5-unit
        // radius. Only maxHits limits the hits, so two fall to 70 and three stay at 100, already
        // at 0.6 s, before the 1 s prewarmTime ends.
        blast.maxHits = 2;
        blast.prewarmTime = 1f;
        blast.explosionRadius = 5f;
        CharacterStats[] enemies = new CharacterStats[5];
        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i] = Character("Enemy" + i, 2, 2, new Vector3(i - 2f, 0f, 2f));
        }

        Bullet shot = Shoot<Bullet>(prefab, Vector3.zero, 0f, 1, 1, 30f);
        Engine.Run(0.6f);
        Assert.Equal(2, System.Array.FindAll(enemies, e => e.currentHealth == 70f).Length);
        Assert.Equal(3, System.Array.FindAll(enemies, e => e.currentHealth == 100f).Length);
        Engine.Run(0.6f);
        Assert.False(shot.gameObject.activeSelf);
    }

    [Fact]
    public void J10_AnAreaBlastThatHitsAtOnceHasItsShootersTeamAndDamage()
    {
        Begin();
        GameObject prefab = Engine.CreatePrefab("Blast");
        BulletSphereDamage blast = prefab.AddComponent<BulletSphereDamage>();
        blast.maxHits = 5;
        blast.prewarmTime = 0.5f;
        blast.explosionRadius = 5f;
        CharacterStats enemy = Character("Enemy", 2, 2, new Vector3(0f, 0f, 2f));
        CharacterStats ally = Character("Ally", 3, 1, new Vector3(0f, 0f, -2f));

        // The blast carries the shooter's arguments: Enemy loses 30 within 0.1 s, and Ally,
        // sharing the 1, is untouched.
        Shoot<Bullet>(prefab, Vector3.zero, 0f, 1, 1, 30f);
        Engine.Run(0.1f);
        Assert.Equal(70f, enemy.currentHealth);
        Assert.Equal(100f, ally.currentHealth);
    }

    [Fact]
    public void J10_TheFlameThrowerAndTheHealingBeamApplyTheirEffectOnTheirCadence()
    {
        Begin();
        GameObject flamePrefab = Engine.CreatePrefab("Flame");
        flamePrefab.AddComponent<ParticleSystem>();
        BeamFlameThrower flame = flamePrefab.AddComponent<BeamFlameThrower>();
        flame.maxLifeTime = 2f;
        flame.hetEverySeconds = 0.25f;
        flame.shootDistance = 10f;
        flame.layerMask = 1 << 11;
        CharacterStats burning = Character("Burning", 2, 2, new Vector3(0f, 0f, 5f), 1000f);

        Bullet flameShot = Shoot<Bullet>(flamePrefab, Vector3.zero, 0f, 1, 1, 10f);
        // Over the 2 s maxLifeTime at one tick every 0.25 s, at least 6 evenly spaced hits are
        // required. The next frame must then find the flame deactivated.
        Cadence(ChangeTimes(burning, 2f), 6, 0.25f);
        Engine.Frame();
        Assert.False(flameShot.gameObject.activeSelf);

        GameObject beamPrefab = HealingBeamPrefab(3f);
        Transform medic = new GameObject("Medic").transform;
        medic.position = new Vector3(20f, 0f, 0f);
        CharacterStats wounded = Character("Wounded", 2, 2, new Vector3(20f, 0f, 5f), 1000f);
        wounded.TakeDamage(900f, Vector3.zero, Bullet.BulletType.Ballistic, 5);

        // The damage of −10 turns the beam into a heal. The medic stands 5 units behind Wounded,
        // inside the 10-unit reach, and Wounded starts at 100 of 1000 after the 900 damage.
        beamPrefab.Spawn(medic).GetComponent<Bullet>().SetBullet(5, 2, -10f);
        List<float> heals = ChangeTimes(wounded, 3f);
        Cadence(heals, 8, 0.3f);
        // Each heal adds exactly 10, so 9 recorded heals must leave 190.
        Assert.Equal(100f + 10f * heals.Count, wounded.currentHealth);
    }

    [Fact]
    public void J10_AHealingBeamHealsADamagedAllyAndNotAnotherTeam()
    {
        Begin();
        // A 2 s beam ticking every 0.3 s more than covers the 50 lost, so Ally at exactly 100
        // shows healing stops at full. Other does not match the beam's 2 and stays at 50.
        GameObject prefab = HealingBeamPrefab(2f);
        CharacterStats ally = Character("Ally", 2, 2, new Vector3(0f, 0f, 5f));
        CharacterStats other = Character("Other", 3, 3, new Vector3(20f, 0f, 5f));
        foreach (CharacterStats wounded in new[] { ally, other })
        {
            wounded.TakeDamage(50f, Vector3.zero, Bullet.BulletType.Ballistic, 3);
            Transform medic = new GameObject("Medic").transform;
            medic.position = wounded.transform.position - new Vector3(0f, 0f, 5f);
            prefab.Spawn(medic).GetComponent<Bullet>().SetBullet(5, 2, -10f);
        }
        Engine.Run(2.5f);

        Assert.Equal(100f, ally.currentHealth);
        Assert.Equal(50f, other.currentHealth);
    }

    // A medic's beam: heals 10 every 0.3 s within 30 degrees and 10 units.
    static GameObject HealingBeamPrefab(float lifeTime)
    {
        GameObject prefab = Engine.CreatePrefab("HealingBeam");
        BeamHealing beam = prefab.AddComponent<BeamHealing>();
        beam.lineRenderer = prefab.AddComponent<LineRenderer>();
        beam.damage = -10f;
        beam.maxLifeTime = lifeTime;
        beam.lockAngle = 30f;
        beam.hetEverySeconds = 0.3f;
        beam.shootDistance = 10f;
        return prefab;
    }

    [Fact]
    public void J10_AFlameKeepsItsInspectorParticleSystemOnAChildAndTurnsItOnAndOff()
    {
        Begin();
        GameObject prefab = Engine.CreatePrefab("ChildFlame");
        BeamFlameThrower flame = prefab.AddComponent<BeamFlameThrower>();
        flame.flamePs = Part(prefab.transform, "Fire").AddComponent<ParticleSystem>();
        flame.maxLifeTime = 1f;
        ParticleSystem fire = prefab.Spawn(Vector3.zero, Quaternion.identity).GetComponentInChildren<ParticleSystem>();
        Assert.Equal(10f, fire.emission.rateOverTime.constant);
        Engine.Run(0.7f);
        Assert.Equal(0f, fire.emission.rateOverTime.constant);
        NoErrors();
    }
}
