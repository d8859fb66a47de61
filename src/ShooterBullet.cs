/*
 * Fires a weapon either by spawning pooled bullet prefabs or by retriggering a static bullet
 * object that stays attached to the weapon, then updates ammo, the recoil animation and network
 * sync. FindComponents must run first: it locates barrel, shell and particle transforms by child
 * name, reads the bullet speed and sets the spread cap and the wait used to reset the animation.
 * Shoot calls PlayShootEffect on the prefab path, and PlayShootEffect starts ResetAnimationCor.
 * ActivateWeapon and DeactivateWeapon stop or hide what a shot left running.
 */
using UnityEngine;

public class ShooterBullet : Shooter {
	public GameObject bulletStatic;
	public GameObject shellPrefab;
	public float spreadX = 3f;
	public float spreadY = 3f;
	public int bulletsAtOnce;
	public int bulletsPoolSize;
	public int maxBulletsOnScene;
	public bool chaoticSpread = true;
	public int recoilAnimIndex = 3;
	public int reloadAnimIndex = 1;
	public bool sendRpc = true;
	public bool playRecoilAnimation = true;
	private Quaternion rpcRotation;
	private Vector3 rpcCoord;
	private Coroutine resetAnimationCor;
	private float distanceToCamera;
	private float lastShootTime;
	private float dotToCamera = 1f;

	/// <summary>
	/// Slave instances return before pooling, so only the non-slave weapon creates pools for the
	/// bullet and shell prefabs.
	/// </summary>
	public override void CreatePool() {
		if (slave) {
			return;
		}

		if (bulletPrefab != null) {
			bulletPrefab.CreatePool();
		}

		if (shellPrefab != null) {
			shellPrefab.CreatePool();
		}
	}

	public override void Shoot(Quaternion rpcBulletDir, Vector3 rpcBulletPos) {
		if (myGameObject == null || !myGameObject.activeSelf) {
			return;
		}

		if (weaponManager != null && !weaponManager.CanShoot()) {
			return;
		}

		// A remote player's RPC shots are throttled to one per 20/fireRate seconds; at fireRate
		// 600 that is about 0.033 s, and extra calls are dropped.
		if (shootByRPC && sendRpc && isPlayer && !localControl) {
			if (Time.time > lastShootTime + 20f / fireRate) {
				lastShootTime = Time.time;
			} else {
				return;
			}
		}

		// An identity rotation means no network direction was given, so only a non-identity
		// rotation that fails IsValid is reset to identity.
		if (rpcBulletDir != Quaternion.identity && !IsValid(rpcBulletDir)) {
			rpcBulletDir = Quaternion.identity;
		}

		if (bulletStatic != null) {
			// Turning the static bullet off and then on restarts it even if it is still active
			// from the previous shot; the audio is stopped and replayed for the same reason.
			BulletStaticActivate(false);
			BulletStaticActivate(true);

			if (SettingsManager.enableSounds && gunAudio != null) {
				if (gunAudio.isPlaying) {
					gunAudio.Stop();
				}

				gunAudio.Play();
			}

			if (myStaticBullet != null) {
				myStaticBullet.SetBullet(networkAgent.PlayerIdAi, networkAgent.TeamIdAi, damage);
			}
		} else {
			bullet = null;
			bulletNum = 0;

			bulletNum = 0;

			while (bulletNum < bulletsAtOnce) {
				if (chaoticSpread) {
					// The random cone is scaled by 1 + bulletInQueue/maxBulletInQueue, so it
					// widens as multi-bullet shots raise bulletInQueue toward its cap.
					barrelEndRotation = Quaternion.Euler(Random.Range(-spreadX, spreadX) * (1 + (bulletInQueue / maxBulletInQueue)), Random.Range(-spreadY, spreadY) * (1 + (bulletInQueue / maxBulletInQueue)), 0);

					if (bulletsAtOnce > 1) {
						bulletInQueue = bulletInQueue > maxBulletInQueue ? maxBulletInQueue : bulletInQueue + 1;
					}
				} else {
					// The bullets form an even fan across spreadY. With 3 bullets and spreadY 10,
					// the yaw offsets are -5, 0 and 5 degrees; a single bullet flies straight.
					barrelEndRotation = Quaternion.Euler(0, bulletsAtOnce > 1 ? spreadY * ((bulletNum * 1f / (bulletsAtOnce * 1f - 1f)) - 0.5f) : 0, 0);
				}

				// A network direction replaces the barrel rotation and the spread computed above.
				barrelEndRotation = rpcBulletDir == Quaternion.identity ? barrelEndTransform.rotation * barrelEndRotation : rpcBulletDir;

				if (rpcBulletPos == Vector3.zero) {
					// The mortar aims at the AI target, raised to at least minMortarHitDistance
					// and scattered by spread. A target 5 units away with a minimum of 10 lands 10
					// units out at the target's height. If the AI is inactive, the previous
					// barrelEndPosition is reused.
					if (isMortar) {
						if (ai.isActiveAndEnabled) {
							var bulDirMortar = ai.TargetPositionCorrected - transform.position;
							var distanceMortar = bulDirMortar.magnitude;
							distanceMortar = distanceMortar < minMortarHitDistance ? minMortarHitDistance : distanceMortar;
							bulDirMortar = bulDirMortar.normalized * distanceMortar + new Vector3(Random.Range(-spreadX, spreadX), 0, Random.Range(-spreadY, spreadY));
							barrelEndPosition = transform.position + bulDirMortar;
							barrelEndPosition.y = ai.TargetPositionCorrected.y;
						}
					} else {
						barrelEndPosition = barrelEndTransform.position;
					}
				} else {
					barrelEndPosition = rpcBulletPos;
				}

				bullet = bulletPrefab.Spawn(barrelEndPosition, barrelEndRotation);
				bullet.GetComponent<Bullet>().SetBullet(networkAgent.PlayerIdAi, networkAgent.TeamIdAi, damage);
				bulletNum++;
			}

			PlayShootEffect(true);
		}

		// A clipSize of 0 means the clip is not tracked.
		if (clipSize != 0) {
			ammoInClip--;
		}


		if (weaponManager != null) {
			weaponManager.UpdateAmmo(-bulletsConsuption);
		}

		if (weaponAnimator != null) {
			weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
			weaponAnimator.SetTrigger(animationRecoilTriggerId);
		}

		if (shootByRPC && sendRpc) {
			// Multi-bullet and static shots send an identity rotation, and a zero position unless
			// rpcPosition or isMortar is set. Receivers then fall back to their own barrel and
			// spread through the checks above.
			rpcRotation = bulletsAtOnce > 1 || bulletStatic != null ? Quaternion.identity : barrelEndRotation;
			rpcCoord = rpcPosition || isMortar ? barrelEndPosition : Vector3.zero;
			networkAgent.SendShootRPC(weaponIndex, rpcRotation, rpcCoord);
		}
	}

	protected override void PlayShootEffect(bool play) {
		// Without a camera, the last stored distance and dot are reused; at start these are 0 and
		// 1, so the effects play.
		if (mainCameraTransform != null) {
			distanceToCamera = Vector3.Distance(mainCameraTransform.position, myTransform.position);
			dotToCamera = Vector3.Dot(mainCameraTransform.forward, myTransform.position - mainCameraTransform.position);
		}

		// Particles play only within 40 units of the camera and in front of it. Shells follow the
		// same facing rule, within 20 units, or at any distance for a mortar.
		if (shootParticles != null && distanceToCamera < 40f && dotToCamera > 0f) {
			shootParticles.SetActive(false);
			shootParticles.SetActive(true);
		}

		if (shellPrefab != null && shellOutTransform != null && dotToCamera > 0f) {
			if (isMortar || distanceToCamera < 20f) {
				shellPrefab.Spawn(shellOutTransform.position, shellOutTransform.rotation);
			}
		}

		if (myGameObject.activeSelf) {
			resetAnimationCor = StartCoroutine(ResetAnimationCor());
		}

		if (gunAudio != null && SettingsManager.enableSounds) {
			if (randomSoundPitch) {
				gunAudio.pitch = Random.Range(startPitch * 0.9f, startPitch * 1.1f);
			}

			gunAudio.Play();
		}
	}

	private void BulletStaticActivate(bool mode) {
		if (bulletStatic != null) {
			bulletStatic.SetActive(mode);
		}
	}

	public override void ActivateWeapon() {
		base.ActivateWeapon();

		if (resetAnimationCor != null) {
			StopCoroutine(resetAnimationCor);
		}

		FindNetworkAgent();

		shooting = false;
		BulletStaticActivate(false);

		if (weaponAnimator != null) {
			// The animator speed is set to (fireRate/60)^0.7, replacing the linear value from
			// FindComponents; at fireRate 600 it is 10^0.7, about 5.0.
			weaponAnimator.SetFloat(animationSpeedId, Mathf.Pow(fireRate / 60f, 0.7f));
			weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
		}

		StartCooldown();
	}

	/// <summary>
	/// Waits shootFireWait, which is halfCoolDown seconds, then resets the weapon animation.
	/// </summary>
	private System.Collections.IEnumerator ResetAnimationCor() {
		yield return shootFireWait;
		ResetWeaponAnimation();
	}

	protected override void FindComponents() {
		base.FindComponents();

		gunAudio = GetComponent<AudioSource>();

		if (gunAudio != null) {
			startPitch = gunAudio.pitch;
		}

		SetBullet();

		// The child search includes inactive children and matches names without regard to case.
		// Each slot keeps its first match, and the else-if chain lets one transform fill at most
		// one slot. BulletStatic is looked up only when there is no bullet prefab.
		foreach (var trans in transform.GetComponentsInChildren<Transform>(true)) {
			if (shootParticles == null && trans.name.IndexOf("ShootParticle", System.StringComparison.OrdinalIgnoreCase) != -1) {
				shootParticles = trans.gameObject;
			} else if (barrelEndTransform == null && trans.name.IndexOf("BarrelEnd", System.StringComparison.OrdinalIgnoreCase) != -1) {
				barrelEndTransform = trans;
			} else if (shellOutTransform == null && trans.name.IndexOf("ShellOut", System.StringComparison.OrdinalIgnoreCase) != -1) {
				shellOutTransform = trans;
			} else if (bulletPrefab == null && bulletStatic == null && trans.name.IndexOf("BulletStatic", System.StringComparison.OrdinalIgnoreCase) != -1) {
				bulletStatic = trans.gameObject;
			}
		}

		if (bulletStatic != null) {
			rpcCoord = Vector3.zero;
		}

		if (playRecoilAnimation) {
			weaponAnimator = GetComponentInChildren<Animator>();
		}

		animationIndexId = Animator.StringToHash("AnimationIndex");
		animationSpeedId = Animator.StringToHash("AnimationSpeed");

		animationRecoilTriggerId = Animator.StringToHash("ShootTrigger");

		ammoInClip = clipSize;

		if (weaponAnimator != null) {
			weaponAnimator.SetFloat(animationSpeedId, fireRate / 60f);
			weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
		}

		if (shootLight != null) {
			shootLight.enabled = false;
		}

		if (shootParticles != null) {
			shootParticles.SetActive(false);
		}

		if (bulletStatic != null) {
			myStaticBullet = bulletStatic.GetComponent<Bullet>();
		}

		if (bulletPrefab != null) {
			// If the prefab has no Bullet component, the exception sets bulletSpeed to 999, the
			// same as having no prefab at all.
			try {
				bulletSpeed = bulletPrefab.GetComponent<Bullet>().bulletSpeed;

				if (bulletSpeed > 20f) {
		 			bulletSpeed = 90f;
				}
			} catch {
				bulletSpeed = 999f;
			}
		} else {
			bulletSpeed = 999f;
		}

		if (synchronisedWeapon != null) {
			synchronisedWeapon.GetComponent<Shooter>().SetSlave();
	 	}

		// The spread cap is fireRate/30, truncated and clamped to the range 1..5. At fireRate 600
		// it becomes 20 and then 5; at fireRate 20 it becomes 0 and then 1.
		maxBulletInQueue = (int)(fireRate / 30f);
		maxBulletInQueue = maxBulletInQueue < 5 ? maxBulletInQueue : 5;
		maxBulletInQueue = maxBulletInQueue == 0 ? 1 : maxBulletInQueue;

		shootFireWait = new WaitForSeconds(halfCoolDown);
		myGameObject = gameObject;
	}

	/// <summary>
	/// Hides the static bullet, the particles and the light so nothing from the last shot stays
	/// visible.
	/// </summary>
	protected override void DeactivateWeapon() {
		base.DeactivateWeapon();

		BulletStaticActivate(false);

		if (shootParticles != null) {
			shootParticles.SetActive(false);
		}

		if (shootLight != null) {
			shootLight.enabled = false;
		}
	}
}
