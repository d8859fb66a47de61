/*
 * Spawns drones over the network from a barrel point instead of firing bullets. Awake finds the
 * barrel and light children, picks the drone prefab from the saved tier when none is assigned, and
 * starts the inherited network lookup. Shoot refuses during cooldown, while inactive or before a
 * NetworkAgent is known, then runs SpawnCor alongside the inherited cooldown. SpawnCor spawns up
 * to spawnCount drones half a second apart, spending one encoded ammo per drone, and stops early
 * once the player already has maxBulletsOnScene counted characters unless noCountLimit is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class ShooterSpecialDrone : ShooterSpecial
{
    public GameObject spawnPrefab;
    public bool noCountLimit;
    public bool setDroneProtector = true;
    public int spawnCount = 1;
    public GameObject[] droneModels;

    private int activeDroneTier;
    /// <summary>
    /// A cap of 3, e.g. two counted characters allow one more spawn.
    /// </summary>
    private int maxBulletsOnScene = 3;
    private Light shootLight;
    private Transform barrelEndTransform;

    private void Awake()
    {
        FindComponents();
        SetShooter();
        StartCoroutine(FindNetworkAgent());
        // Clamped after SetShooter, so a count of 0 or less still spawns one drone.
        if (spawnCount < 1)
            spawnCount = 1;
    }

    public override bool Shoot(int _weaponId = -1)
    {
        if (cooldown)
        {
            if (myButton != null)
            {
                myButton.VisualiseError();
            }
            return false;
        }
        if (!this.gameObject.activeSelf)
        {
            return false;
        }
        if (networkAgent == null)
        {
            // networkAgent stays null for the first two frames and after that if no agent sits on
            // the player root.
            return false;
        }
        StartCoroutine(SpawnCor());
        // StartCoroutine runs SpawnCor up to its first yield, so the first drone is spawned and
        // its ammo spent before WaitForCooldown checks ammo; later drones spend ammo while the
        // cooldown is running.
        cooldownCoroutine = StartCoroutine(WaitForCooldown());
        return true;
    }

    private IEnumerator SpawnCor()
    {
        int spawned = 0;
        while (spawned < spawnCount) 
        {
            if (!noCountLimit)
            {
                // Checked before each drone, so a burst stops as soon as the cap is reached.
                int bulletsOnScene = SearchableCharacter.CountSearchableCharacters(networkAgent.PlayerId, false);
                if (bulletsOnScene >= maxBulletsOnScene)
                {
                    if (myButton != null)
                    {
                        myButton.VisualiseError();
                    }
                    yield break;
                }
            }
            // Each drone is offset along world z by its index: the second one appears 1 unit past
            // the first.
            Vector3 spawnPos = new Vector3(barrelEndTransform.position.x, barrelEndTransform.position.y, barrelEndTransform.position.z + spawned);
            networkAgent.ClientSpawn(spawnPrefab.name, setDroneProtector, spawnPos, barrelEndTransform.rotation);
            if (startAmmo < 999 && localControl)
            {
                ammoDecr = int.Parse(Assets.Scripts.Common.B64X.Decrypt(ammoData, PlayerSpawner.sessionId));
                ammo = ammoDecr;
                ammo -= 1;
                UpdateButton();
            }
            spawned++;
            yield return new WaitForSeconds(0.5f);
        }
    }

    protected void SetShooter()
    {
        // The saved tier indexes droneModels and is used only when spawnPrefab is unassigned.
        activeDroneTier = PlayerPrefs.GetInt("ActiveDroneModel", 0);
        if (spawnPrefab == null)
        {
            spawnPrefab = droneModels[activeDroneTier];
        }
    }

    protected override void FindComponents()
    {
        // Scans inactive children too; if several share a name, the last one found is kept.
        foreach (Transform t in this.transform.GetComponentsInChildren<Transform>(true))
        {
            switch (t.name)
            {
                case "ShootLight":
                    shootLight = t.GetComponent<Light>();
                    break;
                case "BarrelEnd":
                    this.barrelEndTransform = t;
                    break;
                default:
                    break;
            }
        }

        if (shootLight != null)
        {
            shootLight.enabled = false;
        }

        playerController = transform.root.GetComponent<PlayerController>();
        ownerGameManager = ObjectFinder.GetGameManager();
        if (playerController != null)
        {
            isPlayer = true;
        }

        Match m = Regex.Match(gameObject.transform.name, @"(\d+)");
        if (m.Success) 
        {
            this.weaponSpecialNum = int.Parse(m.Groups[1].Value);
        }
        ammo = startAmmo;
    }
}
