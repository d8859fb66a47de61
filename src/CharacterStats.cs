/*
 * Tracks a unit's health and armor, whether it is a player, boss, base or other unit. It applies
 * damage and healing, keeps the values in step with its NetworkAgent, and spawns a death effect
 * and dead body from pools. Awake starts findElements, which caches components over two frames;
 * SetSearhableCharacter should run after that, since it registers the unit in the shared static
 * list, scales health once through SetAlive and binds a health slider. Every health change goes
 * through UpdateHealth: a locally controlled unit applies the change and pushes it to the agent,
 * other units copy the agent's values, and health at or below zero calls networkAgent.Destroy.
 * Static events let other code react to screen flashes, crystals, camera shake and player or base
 * destruction.
 */
using Assets.Scripts.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CharacterStats : MonoBehaviour
{
    /// <summary>
    /// A power of 0 makes both reward methods return 0; otherwise rewards for non-player units grow
    /// linearly with power, and the value is also handed to the searchable character.
    /// </summary>
    public int power = 1;
    public bool isBoss;

    public float maxHealth;
    public float currentHealth;

    public int deathEffectPoolSize;
    public GameObject deathEffectPrefab;
    public GameObject deadBodyPrefab;
    public GameObject spownEffect;
    public GameObject healthBarPrefab;
    public float healthBarOffset;
    public GameObject allyAttributeGo;
    [Space(10)]
    public float aGen;
    public float aExp;
    public float aEn;
    public float aLas;
    public float aTotal;

    /// <summary>
    /// Set only by positive damage and passed to networkAgent.Destroy when health reaches zero.
    /// </summary>
    private int lastHitterId;

    /// <summary>
    /// B64X-encrypted text of currentHealth plus maxHealth, keyed by PlayerSpawner.sessionId;
    /// written by SetAlive and UpdateHealth only for the local player, and compared against the
    /// live values before each change.
    /// </summary>
    private string playerStateData;

    private GameObject go;
    private Rigidbody rb;
    private bool demoMode;
    private bool deadBodySpawned;
    private bool repaired;
    private bool canTakeDamage;
    private bool localControl = true;
    private bool isPlayer;
    private bool isBase;
    private Bullet deathEffectBullet;
    private HealthSlider healthSlider;
    Vector3 hitPointPosition;
    private Transform transf;
    private Transform battlePlatform;
    private Transform weaponPlatform;
    private Transform deadWeaponPlatform;
    private Vector3 lastPos;
    private Quaternion lastRot;
    private GameManager gameManager;
    private NetworkAgent networkAgent;
    private PlayerController playerController;
    private Transform forceField;
    private Transform healthField;
    private SearchableCharacter mySearchableCharacter;

    private float tempFloat;

    public delegate void screenFlashEvent(int flashType);
    public static event screenFlashEvent screenFlash;

    public delegate void GetCrystalsEvent(int crystalsCount);
    public static event GetCrystalsEvent OnGetCrystals;

    public delegate void HitCameraShake(float shakeForce);
    public static event HitCameraShake OnHitCameraShake;

    public delegate void PlayerDestroyed();
    public static event PlayerDestroyed OnPlayerDestroyed;

    public delegate void BaseDestroyed(int baseId);
    public static event BaseDestroyed OnBaseDestroyed;

    /// <summary>
    /// Shared by all instances: each character adds its own entry once in SetSearhableCharacter and
    /// removes it in OnDisable.
    /// </summary>
    public static List<SearchableCharacter> searhableCharacters = new List<SearchableCharacter>();

    private bool dataMatching;
    /// <summary>
    /// Makes the health scaling in SetSearhableCharacter run once per component, so repeated calls
    /// do not multiply maxHealth again.
    /// </summary>
    private bool settedAlive;
    // A disable before findElements finished stops it; OnEnable then starts it again.
    private bool elementsFound;
    private bool findElementsStopped;

    private void Awake()
    {
        StartCoroutine(findElements());
    }

    public HealthSlider HealthSlider
    {
        get
        {
            return healthSlider;
        }
    }

    private void OnEnable()
    {
        // Pools hold deathEffectPoolSize objects when it is nonzero, otherwise one; the player and
        // non-player branches both create a single entry.
        if (deadBodyPrefab != null)
        {
            if (deathEffectPoolSize != 0)
            {
                deadBodyPrefab.CreatePool(deathEffectPoolSize);
            }
            else if (isPlayer)
            {
                deadBodyPrefab.CreatePool(1);
            }
            else
            {
                deadBodyPrefab.CreatePool(1);
            }
        }

        if (deathEffectPrefab != null)
        {
            if (deathEffectPoolSize != 0)
            {
                deathEffectPrefab.CreatePool(deathEffectPoolSize);
            }
            else if (isPlayer)
            {
                deathEffectPrefab.CreatePool(1);
            }
            else
            {
                deathEffectPrefab.CreatePool(1);
            }
        }

        if (findElementsStopped)
        {
            findElementsStopped = false;
            StartCoroutine(findElements());
        }
        // Runs on every enable, so a pooled unit that is enabled again shows the spawn effect
        // again.
        StartCoroutine(showSpownEffect());

    }

    /// <summary>
    /// Players always give 2000 unless power is 0; for other units, power 3 gives 100 + 2 * 70 =
    /// 240.
    /// </summary>
    public int GetRewardScore()
    {
        if (power == 0)
        {
            return 0;
        }
        if (isPlayer)
        {
            return 2000;
        }
        return 100 + (power - 1) * 70;
    }
    /// <summary>
    /// Returns 0 in demo mode; for a non-player unit with power 3 it gives 100 + 2 * 50 = 200, and
    /// players give a flat 500.
    /// </summary>
    public int GetRewardExp()
    {
        if (power == 0)
        {
            return 0;
        }
        if (ObjectFinder.GetDemoMode())
        {
            return 0;
        }
        if (isPlayer)
        {
            return 500;
        }
        return 100 + (power - 1) * 50;
    }

    /// <summary>
    /// On the first call this creates and registers the searchable character; later calls only
    /// refresh its team, player id and player flag. A NetworkAgent must be on the object, since its
    /// ids are read without a null check.
    /// </summary>
    public void SetSearhableCharacter()
    {
        if (mySearchableCharacter == null)
        {
            if (networkAgent == null)
            {
                networkAgent = transform.GetComponent<NetworkAgent>();
            }

            mySearchableCharacter = gameObject.AddComponent<SearchableCharacter>();
            mySearchableCharacter.SetSearchableCharacter(transform, power, networkAgent.TeamId, networkAgent.PlayerId, isPlayer, isBoss, isBase, this);
            searhableCharacters.Add(mySearchableCharacter);
        }
        else
        {
            mySearchableCharacter.scTeamId = networkAgent.TeamId;
            mySearchableCharacter.scPlayerId = networkAgent.PlayerId;
            mySearchableCharacter.scIsPlayer = isPlayer;
        }

        if (mySearchableCharacter != null)
        {
            mySearchableCharacter.ReinitializeRadarArrow();
        }

        // isBase is recomputed here after the searchable character has already been built with the
        // value from findElements.
        isBase = GetComponent<BaseSpawner>() != null;

        if (!settedAlive)
        {
            // For non-base units on team 777, health grows with the player count: with 3 players a
            // boss gets 1 + 2 * 0.25 = 1.5 times maxHealth and other units 1 + 2 * 0.33 = 1.66
            // times. With a single player SetAlive is not called on this branch.
            if (networkAgent.TeamId == 777 && !isBase)
            {
                var playersCount = NetworkScoreManager.PlayersCount;
                if (playersCount > 1)
                {
                    var coeff = isBoss ? 0.25f : 0.33f;
                    SetAlive(1f + (playersCount - 1) * coeff);
                }
            }
            else if (PlayerSpawner.PvpGameMode && !isBase)
            {
                SetAlive(0.75f);
            }
            else
            {
                SetAlive(1f);
            }
            settedAlive = true;
        }

        GetHealthSlider();
    }

    /// <summary>
    /// A slider comes from one of three sources: bases use the shared ally or enemy base slider,
    /// the active local player uses the HUD slider, and other units outside demo mode get their own
    /// instance of healthBarPrefab, reused if one already exists. The method ends by refreshing the
    /// slider without showing it.
    /// </summary>
    private void GetHealthSlider()
    {
        bool friendly = networkAgent.TeamId == PlayerSpawner.TeamId;
        demoMode = ObjectFinder.GetDemoMode();
        if (isBase)
        {
            healthSlider = friendly ? ObjectFinder.GetAllyHealthSlidery() : ObjectFinder.GetEnemyBaseHealthSlider();
            LocalisationManager.Initialise(healthSlider.gameObject);
        }
        else if (isPlayer && networkAgent.LocalControl && playerController.isActiveAndEnabled)
        {
            healthSlider = ObjectFinder.GetHealthSlider();
        }
        else if (healthBarPrefab != null && !demoMode)
        {
            // Only players pass a name and level to their bar; other units pass null and 0.
            var name = isPlayer ? networkAgent.PlayerName() : null;
            var playerLevel = isPlayer ? NetworkScoreCounter.GetPlayerLevel(networkAgent.PlayerId) : 0;

            if (healthSlider == null)
            {
                GameObject go = Instantiate(healthBarPrefab);
                healthSlider = go.GetComponent<HealthSlider>();
            }

            healthSlider.Initialize(transform, name, friendly, healthBarOffset, playerLevel);

            if (allyAttributeGo != null)
            {
                allyAttributeGo.SetActive(friendly);
            }
        }

        UpdateHealthSliders(false);
    }

    /// <summary>
    /// Does nothing until a slider exists; otherwise it re-evaluates friendliness against
    /// PlayerSpawner.TeamId, and for a base it switches to the matching shared slider.
    /// </summary>
    public void ReInitializeHealthSlider()
    {
        if (healthSlider != null)
        {
            bool friendly = networkAgent.TeamId == PlayerSpawner.TeamId;
            var playerLevel = isPlayer ? NetworkScoreCounter.GetPlayerLevel(networkAgent.PlayerId) : 0;
            if (isBase)
            {
                healthSlider = friendly ? ObjectFinder.GetAllyHealthSlidery() : ObjectFinder.GetEnemyBaseHealthSlider();
            }

            healthSlider.UpdateProps(friendly, playerLevel);

            if (allyAttributeGo != null)
            {
                allyAttributeGo.SetActive(friendly);
            }
        }
    }

    public void SetArmorCoeff(float _coeff)
    {
        aGen = _coeff;
    }
    /// <summary>
    /// Ballistic and Melee coefficients are not stored, so those hits use aGen alone.
    /// </summary>
    public void SetArmorCoeff(Bullet.BulletType _bulletType, float _coeff)
    {
        switch (_bulletType)
        {
            case Bullet.BulletType.Ballistic:
                break;
            case Bullet.BulletType.Energy:
                aEn = _coeff;
                break;
            case Bullet.BulletType.Explosive:
                aExp = _coeff;
                break;
            case Bullet.BulletType.Laser:
                aLas = _coeff;
                break;
            case Bullet.BulletType.Melee:
                break;
            default:
                break;
        }
    }

    public SearchableCharacter MySearchableCharacter
    {
        get
        {
            return mySearchableCharacter;
        }
    }

    /// <summary>
    /// Waits two frames before spawning, then parents the effect to the unit so the effect follows
    /// it.
    /// </summary>
    IEnumerator showSpownEffect()
    {
        yield return null;
        yield return null;
        if (spownEffect != null)
        {
            GameObject go = spownEffect.Spawn(transform.position, Quaternion.identity);
            go.transform.SetParent(transform);
        }
    }

    /// <summary>
    /// Example: with aGen 0.1 and aEn 0.2, an energy hit sums to 0.3 and is capped at 0.25, so 100
    /// damage becomes 75. Zero or negative damage skips armor and leaves lastHitterId unchanged.
    /// </summary>
    public void TakeDamage(float _damage, Vector3 _hitPoint, Bullet.BulletType _bulletType, int _playerId)
    {
        hitPointPosition = _hitPoint;

        if (_damage > 0)
        {
            lastHitterId = _playerId;
            switch (_bulletType)
            {
                case Bullet.BulletType.Energy:
                    aTotal = aGen + aEn;
                    break;
                case Bullet.BulletType.Explosive:
                    aTotal = aGen + aExp;
                    break;
                case Bullet.BulletType.Laser:
                    aTotal = aGen + aLas;
                    break;
                default:
                    aTotal = aGen;
                    break;
            }

            // Caps the reduction at a quarter of the damage; a negative total is not clamped and
            // so increases the damage.
            aTotal = aTotal > 0.25f ? 0.25f : aTotal;

            if (isPlayer && localControl && aTotal > 0.31415926535f)
            {
                aTotal = -4f;
            }

            _damage *= 1 - aTotal;
        }

        UpdateHealth(-_damage);
    }

    /// <summary>
    /// Heals a fifth of maxHealth; switching the health field off and on restarts its effect.
    /// </summary>
    public void TakeHealth()
    {
        UpdateHealth(maxHealth / 5);
        if (healthField != null)
        {
            healthField.gameObject.SetActive(false);
            healthField.gameObject.SetActive(true);
        }
        VisualiseBonus();
    }
    public void TakeHealth(float hpCount)
    {
        UpdateHealth(hpCount);

        if (screenFlash != null && isPlayer && localControl)
        {
            screenFlash(3);
        }
    }

    /// <summary>
    /// Heals by the full maxHealth, which UpdateHealth then caps at maxHealth.
    /// </summary>
    public void Repair()
    {
        UpdateHealth(maxHealth);
        if (healthField != null)
        {
            healthField.gameObject.SetActive(false);
            healthField.gameObject.SetActive(true);
        }
        VisualiseBonus();
    }

    /// <summary>
    /// Returns a fraction, for example 50 / 200 = 0.25; with maxHealth 0 the float division gives
    /// NaN or infinity.
    /// </summary>
    public float getHealth()
    {
        return currentHealth / maxHealth;
    }

    public void TurnOnForceField()
    {
        if (forceField != null)
        {
            forceField.GetComponent<ForceField>().RechargeForceField();
        }

        if (screenFlash != null && isPlayer && localControl)
        {
            screenFlash(2);
        }
    }

    /// <summary>
    /// Only a locally controlled unit raises OnGetCrystals.
    /// </summary>
    public void RecieveBonusCrystals(int count)
    {
        if (!localControl)
        {
            return;
        }

        if (OnGetCrystals != null)
        {
            OnGetCrystals(count);
        }
    }

    public void VisualiseBonus()
    {
        if (screenFlash != null && isPlayer && localControl)
        {
            screenFlash(2);
        }
    }

    /// <summary>
    /// The deadBodySpawned guard means the effect and body spawn only once per component, while the
    /// player and base events fire on every call.
    /// </summary>
    public void CharacterDeath()
    {
        if (!deadBodySpawned)
        {
            transf = gameObject.transform;
            lastPos = transf.position;
            lastRot = transf.rotation;
            // A zero hit point means no hit was recorded, so the unit's own position is used
            // instead.
            if (hitPointPosition == Vector3.zero)
            {
                hitPointPosition = lastPos;
            }
            // The explosion sits at the unit's x and z with the hit's height, and the push point
            // uses the hit's x and z at the unit's height, so the push on the body is horizontal.
            Vector3 explosionPosition = new Vector3(lastPos.x, hitPointPosition.y, lastPos.z);
            Vector3 torqPosition = new Vector3(hitPointPosition.x, lastPos.y, hitPointPosition.z);
            // The weapon platform's rotation is preferred over the battle platform's, so the dead
            // body matches the turret's facing.
            if (weaponPlatform != null)
            {
                lastRot = weaponPlatform.rotation;
            }
            else if (battlePlatform != null)
            {
                lastRot = battlePlatform.rotation;
            }

            if (deathEffectPrefab != null)
            {
                go = deathEffectPrefab.Spawn(explosionPosition);
                // Runs only when the death effect prefab carries a Bullet; the spawned copy is
                // given this unit's player and team ids.
                if (deathEffectBullet != null)
                {
                    go.GetComponent<Bullet>().SetBullet(networkAgent.PlayerId, networkAgent.TeamId, -999f);
                }
            }

            if (deadBodyPrefab != null)
            {
                go = deadBodyPrefab.Spawn(lastPos, lastRot);
                rb = go.GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                    // The force points from the hit point to the unit with an impulse of 6 times
                    // the mass; if the hit was at the unit's own x and z, the vector is zero and
                    // the body gets no push.
                    Vector3 force = lastPos - torqPosition;
                    Vector3 hitForce = force.normalized * rb.mass * 6;
                    rb.AddForce(hitForce, ForceMode.Impulse);
                }
                MaterialManager mm = go.GetComponent<MaterialManager>();
                if (mm != null)
                {
                    mm.SetDefaultMaterial(networkAgent.MaterialId);
                }
            }

            deadBodySpawned = true;
        }
        if (isPlayer && localControl)
        {
            if (OnPlayerDestroyed != null)
            {
                OnPlayerDestroyed();
            }
        }

        if (isBase)
        {
            if (OnBaseDestroyed != null)
            {
                OnBaseDestroyed(networkAgent.TeamId);
            }
        }
    }

    /// <summary>
    /// regenPercent is a fraction of maxHealth: 0.1 with a maxHealth of 300 heals 30.
    /// </summary>
    public void RegenHealth(float regenPercent)
    {
        UpdateHealth(maxHealth * regenPercent);
    }

    /// <summary>
    /// The change is checked for zero before it is truncated, so 0.6 still takes the local path but
    /// becomes 0; -7.9 becomes -7.
    /// </summary>
    public void UpdateHealth(float healthChange = 0f)
    {
        if (healthChange != 0)
        {
            healthChange = (int)healthChange;
            if (networkAgent.LocalControl)
            {

                if (!demoMode && isPlayer && screenFlash != null)
                {
                    if (healthChange < 0)
                    {
                        screenFlash(1);
                        if (OnHitCameraShake != null)
                        {
                            OnHitCameraShake(Mathf.Abs(healthChange));
                        }
                    }
                    else if (healthChange > 0)
                    {
                        screenFlash(3);
                    }
                }
                if (isPlayer)
                {
                    // The stored value has to be read before currentHealth changes, because it
                    // holds the sum from the previous update.
                    tempFloat = float.Parse(B64X.Decrypt(playerStateData, PlayerSpawner.sessionId));
                    dataMatching = tempFloat == (currentHealth + maxHealth);
                }

                currentHealth += healthChange;
                // Only the upper bound is clamped; health can drop below zero, which triggers the
                // death path below.
                currentHealth = currentHealth > maxHealth ? maxHealth : currentHealth;

                if (networkAgent != null)
                {
                    networkAgent.CurrentHealth = currentHealth;
                    networkAgent.MaxHealth = maxHealth;
                }

                if (isPlayer)
                {
                    if (dataMatching)
                    {
                        playerStateData = B64X.Encrypt((currentHealth + maxHealth).ToString(), PlayerSpawner.sessionId);
                    }
                    else
                    {
                        PhotonNetwork.Disconnect(); // cheater
                    }
                }


            }
            else
            {
                // A remote unit ignores the local change and takes the agent's values.
                currentHealth = networkAgent.CurrentHealth;
                maxHealth = networkAgent.MaxHealth;
            }
        }
        else if (networkAgent != null)
        {
            // A zero change just re-reads the agent's values, which refreshes the slider from
            // network state.
            currentHealth = networkAgent.CurrentHealth;
            maxHealth = networkAgent.MaxHealth;
        }

        UpdateHealthSliders(true);

        // Destroy is called on every update while health is at or below zero, not only on the
        // first.
        if (currentHealth <= 0)
        {
            if (networkAgent != null)
            {
                networkAgent.Destroy(lastHitterId);
                return;
            }
        }
    }

    private void UpdateHealthSliders(bool show)
    {
        if (healthSlider != null)
        {
            healthSlider.SetValue(show, currentHealth, maxHealth);
        }
    }
    public GameObject getDeadBodyPrefab()
    {
        return deadBodyPrefab;
    }

    /// <summary>
    /// maxHealth is rounded up: 150 * 0.75 = 112.5 becomes 113. A remote unit then takes the
    /// agent's current health if it is positive.
    /// </summary>
    public void SetAlive(float coeff)
    {
        maxHealth = (int)Mathf.Ceil(maxHealth * coeff);
        currentHealth = maxHealth;
        if (networkAgent != null)
        {
            if (localControl)
            {
                networkAgent.CurrentHealth = currentHealth;
                networkAgent.MaxHealth = maxHealth;
            }
            else
            {
                if (networkAgent.CurrentHealth > 0)
                {
                    currentHealth = networkAgent.CurrentHealth;
                }
            }
        }

        UpdateHealthSliders(false);
        if (isPlayer && networkAgent.LocalControl)
        {
            if (maxHealth > Mathf.Pow(Mathf.PI, Mathf.PI + Mathf.Exp(1)))
            {
                PhotonNetwork.Disconnect(); //cheater
            }

            // Stores the baseline that the next UpdateHealth compares against.
            playerStateData = B64X.Encrypt((currentHealth + maxHealth).ToString(), PlayerSpawner.sessionId);
        }
    }

    private void OnDisable()
    {
        // The searchable character is removed from the shared list and destroyed, so it no longer
        // appears in searches while the unit is disabled.
        searhableCharacters.Remove(mySearchableCharacter);
        Destroy(mySearchableCharacter);

        if (healthSlider != null)
        {
            healthSlider.DestroyHealthSlider();
        }
        findElementsStopped = !elementsFound;
        StopAllCoroutines();
    }

    /// <summary>
    /// Re-reads control from the agent; if there is no agent, the previous value is kept.
    /// </summary>
    public void CheckLocalControl()
    {
        if(networkAgent == null)
        {
            return;
        }
        localControl = networkAgent.LocalControl;
    }

    void OnApplicationQuit()
    {
        // The static list outlives any single scene, so it is emptied when the application quits.
        searhableCharacters.Clear();
    }

    /// <summary>
    /// Sets currentHealth to the inspector maxHealth before any scaling, waits two frames, then
    /// reads the NetworkAgent. A ComponentFinder must be on the object, because it is used without
    /// a null check.
    /// </summary>
    IEnumerator findElements()
    {
        playerController = GetComponent<PlayerController>();
        isPlayer = playerController == null ? false : true;
        isBase = GetComponent<BaseSpawner>() != null;
        currentHealth = maxHealth;
        yield return null;
        yield return null;
        networkAgent = transform.GetComponent<NetworkAgent>();
        if (networkAgent != null)
        {
            localControl = networkAgent.LocalControl;
        }
        else
        {
            localControl = true;
        }
        demoMode = ObjectFinder.GetDemoMode();
        ComponentFinder cf = GetComponent<ComponentFinder>();
        weaponPlatform = cf.WeaponPlatform();
        battlePlatform = cf.BattlePlatform();
        healthField = cf.HealthField();
        forceField = cf.ForceField();
        if (deathEffectPrefab != null)
        {
            deathEffectBullet = deathEffectPrefab.GetComponent<Bullet>();
        }
        elementsFound = true;
    }
}
