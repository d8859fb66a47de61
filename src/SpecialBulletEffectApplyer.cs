/*
 * Applies frost, fire and healing bullet effects to the character it sits on. Each effect spawns a
 * visual HitEffect parented to the character on the first hit and, while that visual exists,
 * recharges it and sets its lifetime again on later hits. Frost and fire also run a gameplay
 * coroutine on the locally controlled copy only: frost lowers movement speed for a duration and
 * fire deals damage at intervals. A new hit while one of them runs restarts its timer instead of
 * starting a second coroutine. OnDisable stops these coroutines and clears their running flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
/// <summary>
/// Class that controls special bullet effects.
/// </summary>
public class SpecialBulletEffectApplyer : MonoBehaviour {
    /// <summary>
    /// Effects prefabs.
    /// </summary>
    public GameObject iceCubePrefab, fireEffectPrefab, healingEffectPrefab;
    /// <summary>
    /// Kept so later hits reuse the same instance instead of spawning another.
    /// </summary>
    private GameObject spawnedIceCube, spawnedFireEffect, spawnedHealingEffect;
    private NetworkAgent networkAgent;
    private PlayerController playerController;
    private Ai ai;
    private NavMeshAgent navMeshAgent;
    private CharacterStats characterStats;
    private HitEffect hitEffectFreeze, hitEffectFire, hitEffectHeal;
    private bool isPlayer;

    //Current effects times
    private float freezeTime;
    /// <summary>
    /// Shared with FireCor so a new hit can restart its timers from outside.
    /// </summary>
    private float fireTime, fireCooldown;
    /// <summary>
    /// Tell a new hit whether to reset a running timer or start a coroutine.
    /// </summary>
    private bool frostCorRunning, fireCorRunning;
    private Coroutine freezeCor, fireCor;
    // Use this for initialization
    void Start() {
        networkAgent = GetComponent<NetworkAgent>();
        playerController = GetComponent<PlayerController>();
        characterStats = GetComponent<CharacterStats>();
        ai = GetComponent<Ai>();
        navMeshAgent = GetComponent<NavMeshAgent>();

        // Decided once at Start: a missing or disabled PlayerController sends frost down the
        // NavMeshAgent path.
        if (playerController != null && playerController.isActiveAndEnabled)
        {
            isPlayer = true;
        }
    }

    private void OnDisable() 
    {
        if (freezeCor != null)
        {
            StopCoroutine(freezeCor);
        }
        if (fireCor != null)
        {
            StopCoroutine(fireCor);
        }
        // The flags are cleared because the stopped coroutines never reach their own reset, which
        // would otherwise block new effects.
        StopAllCoroutines();
        fireCorRunning = false;
        frostCorRunning = false;
    }

    /// <summary>
    /// Apply special effect to the character.
    /// </summary>
    /// <param name="effectType">Effect type.</param>
    /// <param name="effectPower">Effect power.</param>
    /// <param name="effectTime">Effect time.</param>
    /// <param name="playerId">Player identifier.</param>
    public void ApplyEffect(Bullet.BulletSpecialEffect effectType, float effectPower, float effectTime, int playerId)
    {
        // Any other effect type is ignored.
        switch (effectType)
        {
            case Bullet.BulletSpecialEffect.Frost:
                Freeze(effectPower, effectTime);
                break;
            case Bullet.BulletSpecialEffect.Fire:
                Fire(effectPower, effectTime, playerId);
                break;
            case Bullet.BulletSpecialEffect.Healing:
                Heal(effectPower, effectTime);
                break;
        }
    }

    /// <summary>
    /// Healing is visual only here: it starts no coroutine and does nothing without a prefab.
    /// </summary>
    private void Heal(float effectPower, float effectTime)
    {
        if (healingEffectPrefab == null)
        {
            return;
        }
        if (spawnedHealingEffect == null)    // если еффект не создан
        {
            spawnedHealingEffect = healingEffectPrefab.Spawn(transform.position, Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0));
            spawnedHealingEffect.transform.SetParent(transform);
            hitEffectHeal = spawnedHealingEffect.GetComponent<HitEffect>();
            hitEffectHeal.maxLifeTime = effectTime;
        }
        else
        {
            hitEffectHeal.Recharge();
            hitEffectHeal.maxLifeTime = effectTime;
        }
    }
    private void Freeze(float effectPower, float effectTime)
    {
        // Unlike fire and healing, a new cube is also spawned when the old one has been
        // deactivated.
        if (spawnedIceCube == null || !spawnedIceCube.activeSelf)    // если еффект не создан
        {
            spawnedIceCube = iceCubePrefab.Spawn(transform.position, Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0));
            spawnedIceCube.transform.SetParent(transform);
            hitEffectFreeze = spawnedIceCube.GetComponent<HitEffect>();
            hitEffectFreeze.maxLifeTime = effectTime;
        }
        else
        {
            hitEffectFreeze.Recharge();
            hitEffectFreeze.maxLifeTime = effectTime;
        }
        if (networkAgent.LocalControl)
        {
            if (frostCorRunning) // если коренина финиша уже запущена
            {
                // Restarting the timer extends the freeze, but the running coroutine keeps its
                // first power and duration: with a 3 s freeze hit again at 2 s, the slow ends 3 s
                // after the second hit.
                freezeTime = 0;
            }
            else
            {
                freezeCor = StartCoroutine(FreezeCor(effectPower, effectTime));
            }
        }
    }

    private IEnumerator FreezeCor(float freezePower, float freezeDuration)
    {
        frostCorRunning = true;
        if (isPlayer)
        {
            // The slow scales the maximum speed: power 0.4 on a max of 10 gives 6, and power 1
            // stops the character.
            playerController.PlayerSpeed = playerController.MaxSpeed * (1f - freezePower);
        }
        else
        {
            if (navMeshAgent != null && ai != null)
            {
                navMeshAgent.speed = ai.MaxSpeed * (1f - freezePower);
            }
        }
        freezeTime = 0f;
        while (freezeTime < freezeDuration)
        {
            freezeTime += Time.deltaTime;
            yield return null;
        }

        // Speed returns to the maximum, not to whatever it was before the freeze.
        if (isPlayer)
        {
            playerController.PlayerSpeed = playerController.MaxSpeed;
        }
        else
        {
            if (navMeshAgent != null && ai != null)
            {
                navMeshAgent.speed = ai.MaxSpeed;
            }
        }
        frostCorRunning = false;
    }
    private void Fire(float effectPower, float effectTime, int playerId)
    {

        if (spawnedFireEffect == null)       // если еффект не создан
        {
            spawnedFireEffect = fireEffectPrefab.Spawn(transform.position, Quaternion.identity);
            spawnedFireEffect.transform.SetParent(transform);
            hitEffectFire = spawnedFireEffect.GetComponent<HitEffect>();
            hitEffectFire.maxLifeTime = effectTime;
        }
        else
        {
            hitEffectFire.Recharge();
            hitEffectFire.maxLifeTime = effectTime;
        }
        if (networkAgent.LocalControl)
        {
            if (fireCorRunning) // если коренина финиша уже запущена
            {
                // Both timers restart, while the first hit's power, duration and player id stay in
                // use.
                fireTime = 0;
                fireCooldown = 0;
            }
            else
            {
                fireCor = StartCoroutine(FireCor(effectPower, effectTime, playerId));
            }
        }
    }
    private IEnumerator FireCor(float firePower, float fireDuration, int playerId)
    {
        fireCorRunning = true;
        fireTime = 0;
        fireCooldown = 0;

        while (fireTime < fireDuration)
        {
            fireTime += Time.deltaTime;
            fireCooldown += Time.deltaTime;

            // Damage ticks every duration / 3.5 seconds: a 7 s burn hits roughly at 2, 4 and 6 s,
            // three ticks, each landing on the first frame past the interval.
            if (fireCooldown > fireDuration / 3.5f)
            {
                fireCooldown = 0; 
                // The player id from the hit is passed along with the damage.
                characterStats.TakeDamage(firePower, Vector3.zero, Bullet.BulletType.Ballistic, playerId);
            }
            yield return null;
        }
        fireCorRunning = false;
    }
}
