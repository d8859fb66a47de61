/*
 * Drone weapon that, on each shot, spawns its bullet prefab by name through the NetworkAgent at
 * the barrel end, but only on the copy under local control. FindComponents finds named child
 * parts, hashes the animator parameters, fills the clip, caps bulletSpeed and the bullet queue,
 * and builds the wait that ends the recoil animation. Every shot plays the effects, spends ammo,
 * sets the recoil animation, and starts ResetAnimationCor to return the animator to index 0. On
 * deactivation the particles and light are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShooterDrone : Shooter {

    public int recoilAnimIndex; //index of recoil animation for this weapon

    public int dronePoolSize = 5;

    private Coroutine resetAnimationCor;
    private int bulletNumber;

    public override void CreatePool() {
        if (slave) {
            return;
        }
    }

    public override void Shoot(Quaternion rpcBulletDir, Vector3 rpcBulletPos) {
        if (myGameObject == null || !myGameObject.activeSelf || !networkAgent.LocalControl)
            return;

        if (weaponManager != null) { 
            if (!weaponManager.CanShoot()) return;
        }

        // For team 777 no bullet spawns while SearchableCharacter counts more than 24 characters
        // of that team.
        if (networkAgent.TeamId == 777) {
            bulletNumber = SearchableCharacter.CountSearchableCharacters(networkAgent.TeamId, false);
            if (bulletNumber > 24) return;
        }

        networkAgent.ClientSpawn(bulletPrefab.name, false, barrelEndTransform.position, barrelEndTransform.rotation);

        PlayShootEffect(true);

        // A clipSize of 0 means an endless clip, so no ammo is counted.
        if (clipSize != 0) ammoInClip--;

        if (weaponManager != null) weaponManager.UpdateAmmo(-bulletsConsuption);

        if (weaponAnimator != null) {
            weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
            weaponAnimator.SetTrigger(animationRecoilTriggerId);
        }
    }

    protected override void PlayShootEffect(bool play) {
        if (shootParticles != null) {
            // Switching the particle object off and on again restarts the effect on every shot.
            shootParticles.SetActive(false);
            shootParticles.SetActive(true);
        }

        // StartCoroutine needs an active object, so the reset is skipped when the drone is
        // inactive.
        if (myGameObject.activeSelf) resetAnimationCor = StartCoroutine(ResetAnimationCor());

        if (gunAudio != null && SettingsManager.enableSounds) {
            gunAudio.Play();
        }
    }

    public override void ActivateWeapon() {
        base.ActivateWeapon();

        if (resetAnimationCor != null) StopCoroutine(resetAnimationCor);

        FindNetworkAgent();

        shooting = false;

        if (weaponAnimator != null) {
            // This replaces the linear speed set in FindComponents with a softer curve: at 120
            // shots per minute the speed becomes (120/60)^0.7 ≈ 1.62 instead of 2.
            weaponAnimator.SetFloat(animationSpeedId, Mathf.Pow(fireRate / 60f, 0.7f));
            weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
        }

        StartCooldown();
    }

    private IEnumerator ResetAnimationCor() {
        yield return shootFireWait;

        ResetWeaponAnimation();
    }

    protected override void FindComponents() {
        base.FindComponents();

        gunAudio = GetComponent<AudioSource>();

        SetBullet();

        // Child parts are matched by exact name; with several matching children, the last one
        // found wins.
        foreach (Transform transform in transform.GetComponentsInChildren<Transform>(true)) {
            switch (transform.name) {
                case "ShootParticle":
                    shootParticles = transform.gameObject;
                    break;
                case "ShootLight":
                    shootLight = transform.GetComponent<Light>();
                    break;
                case "BarrelEnd":
                    barrelEndTransform = transform;
                    break;
                case "ShellOut":
                    shellOutTransform = transform;
                    break;
            }
        }

        weaponAnimator = GetComponentInChildren<Animator>();
        animationIndexId = Animator.StringToHash("AnimationIndex");
        animationSpeedId = Animator.StringToHash("AnimationSpeed");
        animationRecoilTriggerId = Animator.StringToHash("ShootTrigger");
        ammoInClip = clipSize;

        if (weaponAnimator != null) {
            weaponAnimator.SetFloat(animationSpeedId, fireRate / 60f);
            weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
        }

        if (shootLight != null) shootLight.enabled = false;
        if (shootParticles != null) shootParticles.SetActive(false);
        if (bulletPrefab != null) {
            try {
                // Speeds above 20 are capped at 90; a prefab without a Bullet component throws on
                // the null result, and the catch sets 999.
                bulletSpeed = bulletPrefab.GetComponent<Bullet>().bulletSpeed;
                if (bulletSpeed > 20)
                    bulletSpeed = 90;
            } catch {
                bulletSpeed = 999;
            }
        } else {
            bulletSpeed = 999;
        }

        // The queue cap is fireRate/30 kept within 1 to 5: 90 gives 3, 300 gives 5 and 20 gives 1.
        maxBulletInQueue = fireRate / 30;
        maxBulletInQueue = maxBulletInQueue < 5 ? maxBulletInQueue : 5;
        maxBulletInQueue = maxBulletInQueue == 0 ? 1 : maxBulletInQueue;

        shootFireWait = new WaitForSeconds(halfCoolDown);
        // Shoot returns early until this is set, so no shot can fire before FindComponents has
        // finished.
        myGameObject = gameObject;
    }

    protected override void DeactivateWeapon() {
        base.DeactivateWeapon();

        if (shootParticles != null) {
            shootParticles.SetActive(false);
        }

        if (shootLight != null) {
            shootLight.enabled = false;
        }
    }
}
