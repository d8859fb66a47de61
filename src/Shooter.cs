/*
 * Base weapon component whose Awake runs the FindComponents, SetBullet and CreatePool hooks that
 * subclasses fill in. StartFire sets shooting and starts ShootCor, which loops while shooting: it
 * asks weaponManager for permission, calls Shoot on this weapon or, in twin mode, on the
 * synchronised shooter in turn, then waits cooldownTime and reloads once the clip is empty.
 * cooldownTimeLeft is a single countdown shared by ShootCor and CooldownCor, so time left over
 * after StopFire carries into the next StartFire. OnEnable and ReInitialize restart the weapon and
 * resume that countdown, while OnDisable stops every coroutine and clears the running flags.
 */
using System.Collections;
using UnityEngine;

public class Shooter : MonoBehaviour {
    /// <summary>
    /// Passed to weaponManager.ReloadWeapon when a player reload starts and ends.
    /// </summary>
    public int weaponId = 1;

    [Space(10)]
    public float damage = -999;

    [Space(10)]
    public bool specialWeapon = false;
    public GameObject bulletPrefab;

    /// <summary>
    /// Shots per minute; FindComponents derives both shootByRPC and cooldownTime from it.
    /// </summary>
    public int fireRate = 0;
    public float shootHeat = 0.1f;
    public float bulletsConsuption = 1;
    public int clipSize; //in bullets. 0 clipSize = infinity
    public float reloadTime = 1;
    public bool startShootDelay = false;

    public bool rpcPosition = false;

    public int weaponPoseId = 2;

    [Space(10)]
    public bool isMortar = false;

    public float minMortarHitDistance = 8;

    [Space(10)]
    public bool randomSoundPitch = false;

    public AudioSource reloadAudio;

    [Space(10)]
    public GameObject synchronisedWeapon;

    protected int enemyMultyply = 1;

    protected bool shootByRPC = false;

    /// <summary>
    /// Set through SetSlave by the shooter that owns this one as its synchronised weapon; a slave
    /// ignores StartFire and only fires when the master's ShootCor calls its Shoot.
    /// </summary>
    protected bool slave = false;
    protected int weaponIndex;

    protected int bulletNum;
    protected int bulletInQueue = 0;
    protected int maxBulletInQueue;

    protected int ammoInClip;

    protected Animation recoilAnimation;
    protected Animator weaponAnimator;

    protected Bullet myStaticBullet;

    protected bool isPlayer;

    protected Transform barrelEndTransform;
    protected Transform shellOutTransform;

    protected Vector3 barrelEndPosition;

    protected GameObject shootParticles;

    protected GameObject bullet;

    protected Quaternion barrelEndRotation;

    protected Light shootLight;

    protected bool shooting;
    protected bool shootingThis;
    protected bool cdDone;
    protected bool localControl;
    protected bool localGame;

    protected Shooter synchronisedShooter;
    protected AudioSource gunAudio;

    protected float bulletSpeed;
    protected float cooldownTime;
    protected float halfCoolDown;
    /// <summary>
    /// One countdown reused for the tap delay, the gap between shots, reloads and the leftover
    /// cooldown that CooldownCor runs down.
    /// </summary>
    protected float cooldownTimeLeft;
    protected float startPitch;

    protected int poolSize;
    protected int animationIndexId;
    protected int animationSpeedId;
    protected int animationRecoilTriggerId;
    protected GameObject myGameObject;
    protected NetworkAgent networkAgent;
    protected WeaponManager weaponManager;

    protected Ai ai;

    protected Transform mainCameraTransform;
    protected WaitForSeconds shootFireWait;

    protected Transform myTransform;
    /// <summary>
    /// These two flags keep StartFire and StartCooldown from launching a second copy of the same
    /// coroutine.
    /// </summary>
    protected bool shootCorRunning;
    protected bool cooldownCorRunning;

    protected bool isNaN;
    protected bool isZero;

    protected bool twoWeaponMode;
    /// <summary>
    /// In twin mode, true when the synchronised weapon fires next; ShootCor flips it after every
    /// shot that is allowed.
    /// </summary>
    protected bool secondWeaponTurn;
    protected bool canShoot;

    private Coroutine cooldownCor = null;
    private Coroutine shootCor = null;

    /// <summary>
    /// FindComponents runs first so that SetBullet and CreatePool can use the references it
    /// collects.
    /// </summary>
    private void Awake() {
        FindComponents();
        SetBullet();
        CreatePool();
    }

    public bool LocalControl {
        get {
            return localControl;
        }

        private set {
            localControl = value;
        }
    }

    public Ai Ai {
        set {
            ai = value;
        }
    }

    public int WeaponIndex {
        get {
            return weaponIndex;
        }

        set {
            weaponIndex = value;
        }
    }

    public WeaponManager WeaponManager {
        get {
            return weaponManager;
        }

        set {
            weaponManager = value;
        }
    }

    public virtual void CreatePool() {
    }

    public void ReInitialize() {
        FindComponents();
        ActivateWeapon();
    }

    private void OnEnable() {
        ActivateWeapon();
    }

    public void SetSlave() {
        slave = true;
    }

    public virtual void ActivateWeapon() {
        // Restarting the weapon drops any running shoot, light or cooldown coroutine before the
        // leftover cooldown is resumed; their running flags are cleared with them.
        StopAllCoroutines();
        shootCorRunning = false;
        cooldownCorRunning = false;

        // Only a player weapon under local control that still has cooldown left resumes the
        // countdown here.
        StartCooldown();
    }

    protected virtual void DeactivateWeapon() {
    }

    public virtual void Shoot(Quaternion rpcBulletDir, Vector3 rpcBulletPos) {
    }

    protected virtual void SetBullet() {
    }

    protected virtual void FindComponents() {
        // Weapons below 200 shots per minute count as RPC-fired: 120 gives true and 600 gives
        // false.
        shootByRPC = fireRate < 200 ? true : false;

        Camera currentCamera = ObjectFinder.GetCamera();
        if (currentCamera != null)
            mainCameraTransform = currentCamera.transform;

        myTransform = transform;

        // The partner is marked as a slave so that it never starts its own firing loop.
        if (synchronisedWeapon != null) {
            synchronisedShooter = synchronisedWeapon.GetComponent<Shooter>();
            if (synchronisedShooter != null) {
                synchronisedShooter.SetSlave();
            }
        }

        // Twin mode halves the gap because both guns share one loop: at 600 shots per minute each
        // gap is 30/600 = 0.05 s, so each gun still fires every 0.1 s.
        if (synchronisedShooter != null) {
            twoWeaponMode = true;
            cooldownTime = 30 / (float) fireRate;
        } else {
            twoWeaponMode = false;
            cooldownTime = 60 / (float) fireRate;
        }
    }

    protected virtual void PlayShootEffect(bool play) {
    }

    protected void StartCooldown() {
        // cooldownCorRunning keeps a second countdown from starting.
        if (cooldownTimeLeft > 0 && isPlayer && localControl && !cooldownCorRunning) {
            cooldownCor = StartCoroutine(CooldownCor());
        }
    }

    public void StartFire() {
        if (slave) return;
        if (!isActiveAndEnabled) return;
        // Remote copies of RPC-fired weapons must not fire on their own. A weapon without a
        // NetworkAgent counts as locally controlled.
        if (networkAgent != null && !networkAgent.LocalControl && shootByRPC) return;

        shooting = true;

        if (!shootCorRunning) {
            shootCor = StartCoroutine(ShootCor());
        }

        // ShootCor now owns cooldownTimeLeft, so the background countdown is dropped to keep the
        // time from being subtracted twice per frame.
        if (cooldownCorRunning) {
            StopCoroutine(cooldownCor);
            cooldownCorRunning = false;
        }
    }

    public void StopFire() {
        if (shooting) {
            shooting = false;
        }

        // The coroutine is not stopped here; ShootCor finishes its current cooldown, and any
        // reload that follows, before the loop sees shooting is false and exits.
        bulletInQueue = 0;
    }

    /// <summary>
    /// Runs down time left over after firing stops, so a later StartFire only waits for what
    /// remains.
    /// </summary>
    protected IEnumerator CooldownCor() {
        cooldownCorRunning = true;

        while (cooldownTimeLeft > 0) {
            cooldownTimeLeft -= Time.deltaTime;
            yield return null;
        }

        cooldownCorRunning = false;
    }

    protected IEnumerator ShootCor() {
        // In first-person mode, player RPC weapons and weapons with startShootDelay wait at least
        // 0.3 s before the first shot; a longer leftover cooldown is kept.
        if ((shootByRPC && isPlayer) || startShootDelay) {
            if (!SettingsManager.enableThirdPersonMode) cooldownTimeLeft = Mathf.Max(cooldownTimeLeft, 0.3f); //small delay for tap shooting in fist person mode
        }

        if (cooldownTimeLeft > 0 && isPlayer && localControl) {
            shootCorRunning = true;

            // Unlike the waits below, this one ends early when StopFire clears shooting, and the
            // loop after it is then skipped.
            while (cooldownTimeLeft > 0 && shooting) { //small delay for tap shooting
                cooldownTimeLeft -= Time.deltaTime;
                yield return null;
            }

            shootCorRunning = false;
        }

        while (shooting) {
            shootCorRunning = true;

            // Without a WeaponManager, firing is always allowed.
            canShoot = weaponManager == null || weaponManager.CanShoot();

            if (canShoot) {
                // In twin mode shots go to this weapon, then the partner, then this weapon again.
                if (twoWeaponMode && secondWeaponTurn) {
                    synchronisedShooter.Shoot(Quaternion.identity, Vector3.zero);
                } else {
                    Shoot(Quaternion.identity, Vector3.zero);
                }
                if (twoWeaponMode) {
                    secondWeaponTurn = !secondWeaponTurn;
                }
            }

            // The gap is waited out even when canShoot was false, so a refused shot still costs
            // one cooldown.
            cooldownTimeLeft = cooldownTime;

            while (cooldownTimeLeft > 0) {
                cooldownTimeLeft -= Time.deltaTime;
                yield return null;
            }

            // The turn is back on this weapon only after the partner has fired, so the partner's
            // recoil animation is reset then.
            if (twoWeaponMode && !secondWeaponTurn) {
                synchronisedShooter.ResetWeaponAnimation();
            }

            // In twin mode the reload check runs only after a full pair of shots, and it reads
            // this shooter's ammoInClip; a clipSize of 0 never reloads.
            if (!twoWeaponMode || (twoWeaponMode && !secondWeaponTurn)) {
                if (ammoInClip <= 0 && clipSize != 0) { //reload
                    // Player weapons that are not RPC-fired and have reloads longer than 1 s tell
                    // weaponManager when the reload starts and ends and play reloadAudio; a
                    // non-local copy in this branch skips the wait and refills at once.
                    if (isPlayer && reloadTime > 1 && !shootByRPC) {
                        if (localControl) {
                            weaponManager.ReloadWeapon(weaponId, true);

                            if (reloadAudio != null && SettingsManager.enableSounds) {
                                reloadAudio.Play();
                            }

                            cooldownTimeLeft = reloadTime;

                            while (cooldownTimeLeft > 0) {
                                cooldownTimeLeft -= Time.deltaTime;
                                yield return null;
                            }

                            weaponManager.ReloadWeapon(weaponId, false);
                        }
                    } else {
                        cooldownTimeLeft = reloadTime;

                        while (cooldownTimeLeft > 0) {
                            cooldownTimeLeft -= Time.deltaTime;
                            yield return null;
                        }
                    }

                    ammoInClip = clipSize;
                    bulletInQueue = 0;
                }
            }

            // Cleared at the end of each pass; the next pass sets it again while shooting stays
            // true.
            shootCorRunning = false;
        }
    }

    /// <summary>
    /// Stops the firing loop, clears any cooldown and refills the clip, while leaving shooting as
    /// it is.
    /// </summary>
    public void ResetWeaponCooldown() {
        if (shootCor != null) StopCoroutine(shootCor);

        shootCorRunning = false;
        cooldownTimeLeft = 0;
        ammoInClip = clipSize;
    }

    public void ResetWeaponAnimation() {
        if (weaponAnimator == null) return;
        weaponAnimator.SetInteger(animationIndexId, 0);
    }

    /// <summary>
    /// Lights shootLight for the length of shootFireWait, which subclasses build, and then switches
    /// it off.
    /// </summary>
    private IEnumerator ShootFireActive() {
        if (shootLight != null) {
            shootLight.enabled = true;
        }

        yield return shootFireWait;

        if (shootLight != null) {
            shootLight.enabled = false;
        }
    }

    public virtual void InstantFire() {
    }

    /// <summary>
    /// A quaternion with any NaN part makes the sum NaN, and (0,0,0,0) cannot encode a rotation, so
    /// both count as invalid.
    /// </summary>
    protected bool IsValid(Quaternion quaternion) {
        isNaN = float.IsNaN(quaternion.x + quaternion.y + quaternion.z + quaternion.w);
        isZero = quaternion.x == 0 && quaternion.y == 0 && quaternion.z == 0 && quaternion.w == 0;

        return !(isNaN || isZero);
    }

    public void setButtonText() {
	}

    public GameObject getBullet() {
        return bulletPrefab;
    }

    public float GetBulletSpeed() {
        return bulletSpeed;
    }

    public int GetWeaponPoseId() {
        return weaponPoseId;
    }

    public float GetShootHeat() {
        return shootHeat;
    }

    /// <summary>
    /// The NetworkAgent is looked up on the root object, and the weapon counts as a player's when a
    /// PlayerController sits beside that agent.
    /// </summary>
    protected void FindNetworkAgent() {
        if (networkAgent == null) {
            networkAgent = transform.root.GetComponent<NetworkAgent>();
        }

        if (networkAgent != null) {
            isPlayer = networkAgent.GetComponent<PlayerController>() != null;
            localControl = networkAgent.LocalControl;
        } else {
            // Without an agent the weapon is treated as local, and isPlayer keeps whatever value
            // it already had.
            localControl = true;
        }
    }

    public void CheckLocalControl() {
        if (networkAgent != null) {
            localControl = networkAgent.LocalControl;
            localGame = networkAgent.LocalGame;
        }
    }

    /// <summary>
    /// Clearing shooting here means the next StartFire starts a fresh ShootCor after the object is
    /// enabled again.
    /// </summary>
    private void OnDisable() {
        StopAllCoroutines();

        shooting = false;
        shootingThis = false;
        shootCorRunning = false;
        cooldownCorRunning = false;

        DeactivateWeapon();
    }
}
