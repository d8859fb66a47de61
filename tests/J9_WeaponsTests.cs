/*
 * Tests WeaponManager, its WeaponSlot components and ShooterBullet guns, mostly on a local player
 * spawned in the bare game scene: the HUD fire, swap and change buttons, ammo per slot and the
 * ammo bonus, swap order and empty-slot fallback, overheat and reload timing, twin synchronised
 * guns, remote shots replayed over RPC, laser sights and a bare turret. Several tests change the
 * Player prefab's guns before a player is spawned from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static J8J12Scene;

public class J9_WeaponsTests
{
    /// <summary>A gun of the player prefab's weapons: Blaster (0), Launcher (20) or Plasma (30).</summary>
    static ShooterBullet Gun(string name)
    {
        return Resources.Load<GameObject>("Player").GetComponent<WeaponManager>().weaponsPrefab.transform.Find(name).GetComponent<ShooterBullet>();
    }

    static WeaponManager Weapons()
    {
        // Each call spawns a new local player through the spawner.
        return LocalPlayer().GetComponent<WeaponManager>();
    }

    [Fact]
    public void J9_TheFireButtonShootsTheSwappedSlotWhoseButtonCountsTheShotsLeft()
    {
        Begin();
        WeaponManager.WeaponType[] types = { WeaponManager.WeaponType.Primary, WeaponManager.WeaponType.Energy, WeaponManager.WeaponType.Explosive };
        WeaponButtonHelper[] buttons = new WeaponButtonHelper[types.Length];
        // The training level is rebuilt with three weapon buttons on its HUD, one per slot type,
        // each with the text and image it updates.
        Engine.RegisterScene(TrainingLevel.SceneName, () => TrainingLevel.Build(hud =>
        {
            for (int i = 0; i < types.Length; i++)
            {
                buttons[i] = Part(hud.transform, types[i] + "Button").AddComponent<WeaponButtonHelper>();
                buttons[i].weaponType = types[i];
                buttons[i].ammoText = buttons[i].gameObject.AddComponent<Text>();
                buttons[i].buttonImage = buttons[i].gameObject.AddComponent<Image>();
            }
        }));
        TrainingLevel.Load();
        Engine.Run(1f);
        // No player exists yet, so these three presses must reach the listener without a player
        // and without logging errors, which NoErrors checks at the end.
        Assert.Null(Object.FindObjectOfType<PlayerController>());
        Press(l => l.PlayerWeaponChange(1));
        Press(l => l.PlayerWeaponSwap());
        Press(l => l.PlayerUseAbility(1));
        Object.FindObjectOfType<GameManager>().RespawnPlayer();
        WeaponManager weapons = Object.FindObjectOfType<PlayerController>().GetComponent<WeaponManager>();
        // The buttons show the slots' ammo: 999 for the unlimited primary and 20 each for energy
        // and explosive.
        Assert.Equal(new[] { "999", "20", "20" }, System.Array.ConvertAll(buttons, b => b.ammoText.text));

        Press(l => l.PlayerWeaponSwap());
        Object.FindObjectOfType<ButtonsListener>().PlayerWeaponFireAuto(true);
        // One swap selects the energy slot, weapon 30; in 1.55 s of auto fire it spends three
        // shots (20 to 17), and its button takes the active colour while the primary's goes
        // inactive.
        Engine.Run(1.55f);

        Assert.Equal(30, weapons.ActiveWeaponNum);
        Assert.Equal("17", buttons[1].ammoText.text);
        Assert.Equal(buttons[1].activeColor, buttons[1].buttonImage.color);
        Assert.Equal(buttons[0].inactiveColor, buttons[0].buttonImage.color);
        Assert.True(Count("Bullet") > 0);
        // Casting the Explosive type to an int selects weapon 20.
        Press(l => l.PlayerWeaponChange((int)WeaponManager.WeaponType.Explosive));
        Assert.Equal(20, weapons.ActiveWeaponNum);
        NoErrors();
    }

    [Fact]
    public void J9_SlotsHoldAnUnlimitedPrimaryAndTwentyEnergyAndExplosiveOrTwentyFourWithTheAmmoBonus()
    {
        Begin();
        WeaponManager weapons = Weapons();
        WeaponSlot[] slots = weapons.GetComponents<WeaponSlot>();
        Assert.Equal(new[] { 999, 20, 20 }, System.Array.ConvertAll(slots, s => s.GetAmmo()));
        // Spending from the primary leaves it at 999, so its ammo is not consumed.
        weapons.UpdateAmmo(-1f);
        Assert.Equal(999, slots[0].GetAmmo());

        // A 0.2 bonus takes effect once the slots are recreated: 20 × 1.2 = 24 for energy and
        // explosive, while the primary stays 999.
        weapons.IncreaseAmmoCount(0.2f);
        weapons.CreateWeaponSlots();
        Engine.Frame();
        Assert.Equal(new[] { 999, 24, 24 }, System.Array.ConvertAll(weapons.GetComponents<WeaponSlot>(), s => s.GetAmmo()));
    }

    [Fact]
    public void J9_SwapCyclesPrimaryEnergyExplosiveAndAnEmptyEnergySlotFallsBackToPrimary()
    {
        Begin();
        WeaponManager weapons = Weapons();
        List<int> seen = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            weapons.WeaponSwap();
            seen.Add(weapons.ActiveWeaponNum);
        }
        // From the primary, swaps go to 30, then 20, then back to 0.
        Assert.Equal(new[] { 30, 20, 0 }, seen);

        weapons.WeaponSwap();
        for (int shot = 0; shot < 20; shot++)
        {
            Assert.True(weapons.CanShoot());
            weapons.UpdateAmmo(-1f);
        }
        // Twenty shots empty the energy slot; after CanShoot reports it cannot fire, the manager
        // is on the primary, so the next check passes.
        Assert.False(weapons.CanShoot());
        Assert.Equal(0, weapons.ActiveWeaponNum);
        Assert.True(weapons.CanShoot());
    }

    [Fact]
    public void J9_OverheatLocksTheSlotForTwoSecondsAndReleasesItNearlyHot()
    {
        Begin();
        // Each Blaster shot adds 0.3 heat, so four shots overheat the primary.
        Gun("Blaster").shootHeat = 0.3f;
        WeaponManager weapons = Weapons();
        WeaponSlot primary = weapons.GetComponents<WeaponSlot>()[0];
        for (int shot = 0; shot < 4; shot++)
        {
            weapons.UpdateAmmo(-1f);
        }
        Engine.Frame();
        Assert.False(primary.CanShoot());
        // The lock lasts about two seconds: still on at 1.9 s, off by 2.05 s.
        Engine.Run(1.9f);
        Assert.False(primary.CanShoot());
        Engine.Run(0.15f);
        Assert.True(primary.CanShoot());

        // The slot is released with heat left, so a single shot locks it again.
        weapons.UpdateAmmo(-1f);
        Engine.Frame();
        Assert.False(primary.CanShoot());
    }

    [Fact]
    public void J9_ShotsFollowTheFireRateAndAReloadBlocksThemForItsTime()
    {
        Begin();
        ShooterBullet plasma = Gun("Plasma");
        plasma.fireRate = 300;
        plasma.clipSize = 5;
        plasma.reloadTime = 2f;
        WeaponManager weapons = Weapons();
        WeaponSlot energy = weapons.GetComponents<WeaponSlot>()[1];
        weapons.WeaponSwap();
        weapons.StartFire(true);

        // With fireRate 300 shots come 0.2 s apart, three by 0.5 s (20 to 17); by 1.5 s the
        // five-round clip is spent (15) and the slot reloads, blocking network shots; it is still
        // at 15 at 2.9 s and firing again by 3.4 s.
        Engine.Run(0.5f);
        Assert.Equal(17, energy.GetAmmo());
        Engine.Run(1f);
        Assert.Equal(15, energy.GetAmmo());
        Assert.True(energy.reloading);
        Assert.False(weapons.CanShootByNetwork);
        Engine.Run(1.4f);
        Assert.Equal(15, energy.GetAmmo());
        Engine.Run(0.5f);
        Assert.False(energy.reloading);
        Assert.True(energy.GetAmmo() < 15);
    }

    [Fact]
    public void J9_TwoSynchronisedWeaponsTakeTurns()
    {
        Begin();
        ShooterBullet right = Gun("Blaster");
        // A second Blaster one unit to the left, with its own BarrelEnd and one bullet per shot,
        // is linked as the first one's synchronised weapon.
        GameObject left = Part(right.transform.parent, "BlasterLeft");
        left.transform.localPosition = new Vector3(-1f, 0f, 0f);
        Part(left.transform, "BarrelEnd");
        ShooterBullet twin = left.AddComponent<ShooterBullet>();
        twin.weaponId = 0;
        twin.fireRate = right.fireRate;
        twin.bulletPrefab = right.bulletPrefab;
        twin.bulletsAtOnce = 1;
        right.synchronisedWeapon = left;
        WeaponManager weapons = Weapons();

        List<float> shotsX = new List<float>();
        HashSet<BulletSlow> flying = new HashSet<BulletSlow>();
        weapons.StartFire(true);
        for (int frame = 0; frame < 40; frame++)
        {
            // Each frame the bullets absent in the previous frame are the new shots; their rounded
            // x tells which barrel fired, 0 for the right and -1 for the left.
            HashSet<BulletSlow> now = new HashSet<BulletSlow>((BulletSlow[])Object.FindObjectsOfType(typeof(BulletSlow)));
            foreach (BulletSlow bullet in now)
            {
                if (!flying.Contains(bullet))
                {
                    shotsX.Add(Mathf.Round(bullet.transform.position.x));
                }
            }
            flying = now;
            Engine.Frame();
        }
        Assert.Equal(new float[] { 0f, -1f, 0f, -1f, 0f, -1f }, shotsX.GetRange(0, 6));
    }

    [Fact]
    public void J9_ARemoteShotIsReplayedByWeaponIndexWithItsWeaponSwitchedIn()
    {
        Begin();
        Online();
        GameObject prefab = Resources.Load<GameObject>("Player");
        prefab.GetComponent<PhotonView>().ownerId = 2;
        GameObject remote = Object.Instantiate(prefab);
        // The stream is read as a received update, giving the copy its state; its shots then carry
        // player id 2.
        remote.GetComponent<NetworkAgent>().OnPhotonSerializeView(new PhotonStream(false, new object[] { 2, 1, 500f, 500f, 0f, 0, 0f }), new PhotonMessageInfo());
        WeaponManager weapons = remote.GetComponent<WeaponManager>();
        Engine.Run(0.5f);

        // Index 1 replays with weapon 20 and index 2 with weapon 30; each RPC switches that weapon
        // in before firing from the given point, and a yaw of 90° sends the bullet along +x.
        int[] indexes = { 1, 2, 2, 1 };
        int[] weaponIds = { 20, 30, 30, 20 };
        for (int i = 0; i < indexes.Length; i++)
        {
            Vector3 from = new Vector3(10f * i, 1f, 5f);
            remote.GetComponent<PhotonView>().RPC("ShootRPC", PhotonTargets.All, indexes[i], Quaternion.Euler(0f, 90f, 0f), from);
            Assert.Equal(weaponIds[i], weapons.ActiveWeaponNum);
            BulletSlow shot = System.Array.Find((BulletSlow[])Object.FindObjectsOfType(typeof(BulletSlow)), b => b.transform.position == from);
            Assert.Equal(1f, shot.transform.forward.x, 3);
            Assert.Equal(2, shot.PlayerId);
            Engine.Run(0.5f);
        }
        NoErrors();
    }

    [Fact]
    public void J9_LaserSightsGoOffOnACharacterWhoseStatsAreInactive()
    {
        Begin();
        GameObject laser = Part(Gun("Blaster").transform, "LaserSight");
        laser.AddComponent<LineRenderer>();
        laser.AddComponent<LaserSightScript>();
        Gun("Blaster").transform.parent.gameObject.AddComponent<DisableLaserSights>();
        GameObject prefab = Resources.Load<GameObject>("Player");

        // The prefab is instantiated once with CharacterStats disabled and once enabled; only the
        // first copy's laser sight is switched off, with width 0.075.
        prefab.GetComponent<CharacterStats>().enabled = false;
        LaserSightScript off = Object.Instantiate(prefab).GetComponentInChildren<LaserSightScript>(true);
        prefab.GetComponent<CharacterStats>().enabled = true;
        LaserSightScript on = Object.Instantiate(prefab).GetComponentInChildren<LaserSightScript>(true);

        Assert.False(off.enabled);
        Assert.Equal(0.075f, off.GetComponent<LineRenderer>().startWidth);
        Assert.True(on.enabled);
    }

    [Fact]
    public void J9_ASlotCapsGainedAmmoAt200AndADisabledSlotDropsItsOverheatLock()
    {
        Begin();
        Gun("Blaster").shootHeat = 0.3f;
        WeaponManager weapons = Weapons();
        WeaponSlot[] slots = weapons.GetComponents<WeaponSlot>();
        // 20 + 160 = 180, and adding 30 stops at the 200 cap.
        slots[1].ChangeAmmo(160f);
        Assert.Equal(180, slots[1].GetAmmo());
        slots[1].ChangeAmmo(30f);
        Assert.Equal(200, slots[1].GetAmmo());

        for (int shot = 0; shot < 4; shot++)
        {
            weapons.UpdateAmmo(-1f);
        }
        Engine.Frame();
        Assert.False(slots[0].CanShoot());
        // Turning the overheated slot off and on clears its lock without waiting out the two
        // seconds.
        slots[0].enabled = false;
        slots[0].enabled = true;
        Engine.Frame();
        Assert.True(slots[0].CanShoot());
    }

    [Fact]
    public void J9_AWeaponReinitialisedWhileFiringFiresAgainOnTheNextPress()
    {
        Begin();
        WeaponManager weapons = Weapons();
        WeaponSlot energy = weapons.GetComponents<WeaponSlot>()[1];
        weapons.WeaponSwap();
        weapons.StartFire(true);
        Engine.Run(0.5f);
        int ammo = energy.GetAmmo();
        // Reinitialising the gun mid-fire must not leave it stuck: a fresh StartFire spends ammo
        // again within a second.
        weapons.GetComponentInChildren<ShooterBullet>().ReInitialize();
        weapons.StartFire(true);
        Engine.Run(1f);
        Assert.True(energy.GetAmmo() < ammo);
    }

    [Fact]
    public void J9_ASingleBulletOfAnEvenFanFliesAlongTheBarrel()
    {
        Begin();
        // Without chaotic spread, a lone bullet of the fan leaves exactly along BarrelEnd's
        // forward.
        Gun("Blaster").chaoticSpread = false;
        WeaponManager weapons = Weapons();
        weapons.StartFire(true);
        Vector3 barrel = weapons.GetComponentInChildren<ShooterBullet>().transform.Find("BarrelEnd").forward;
        Assert.True(Vector3.Angle(barrel, Object.FindObjectOfType<BulletSlow>().transform.forward) < 0.01f);
    }

    [Fact]
    public void J9_AGunUnderARootWithoutANetworkAgentFiresAsLocallyControlled()
    {
        Begin();
        // The turret has no NetworkAgent above the gun, so the gun fires as locally controlled and
        // StartFire shows its BulletStatic child.
        GameObject turret = new GameObject("Turret");
        turret.SetActive(false);
        GameObject beam = Part(turret.transform, "BulletStatic");
        turret.AddComponent<ShooterBullet>().fireRate = 600;
        turret.SetActive(true);
        turret.GetComponent<ShooterBullet>().StartFire();
        Assert.True(beam.activeSelf);
        NoErrors();
    }
}
