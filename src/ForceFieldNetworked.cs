/*
 * Force field whose size stands for its remaining strength, kept in sync through the root
 * NetworkAgent. The owning copy controls the scale: damage shrinks it, time without hits regrows
 * it, and a lifetime timer collapses it. Each frame the owner writes this value to
 * NetworkAgent.ForceFieldScale, and remote copies only read it. Every copy eases its visible scale
 * toward that target and turns off its renderer and collider once the scale drops below
 * disableSize. Enabling starts a timer that waits two frames, then sets the collision layer and,
 * for the owner only, starts the lifetime countdown.
 */
using UnityEngine;
using System.Collections;

public class ForceFieldNetworked : ForceField
{
    public float maxLifeTime = 10;
    public float startSize = 1f;
    public float disableSize = 0.05f;
    public float startHp = 300f;
    public float startDelay;
    public float timeUntillRegen;
    /// <summary>
    /// Health used to turn damage into shrinkage; SetMaxHp scales it from startHp.
    /// </summary>
    float maxHp;
    AudioSource audioEffect;
    Renderer rend;
    Collider col;
    Transform myTransform;

    float hp;
    float collapseCoef;
    float lifetime;
    float timeBeforeCollapse = 0.5f;
    float timeFromLastHit;

    /// <summary>
    /// Target scale as a fraction of full size, capped at 1 on the owning side.
    /// </summary>
    float forceFieldScale;
    /// <summary>
    /// Scale actually shown, eased toward forceFieldScale each frame.
    /// </summary>
    float localForceFieldScale;
    float startFFScale;

    NetworkAgent networkAgent;

    bool localControl;
    bool lastScaleChecked;
    bool forceFieldEnabled;
    Vector3 startSizeV3;

    // Local modifications
    bool lifeTimeIncreased;

    /// <summary>
    /// Registers itself on the root NetworkAgent so other code can reach it through that agent.
    /// </summary>
    void Awake()
    {
        col = GetComponent<Collider>();
        audioEffect = GetComponent<AudioSource>();
        rend = GetComponentInChildren<MeshRenderer>();
        myTransform = GetComponent<Transform>();
        startSizeV3 = new Vector3(startSize, startSize, startSize);
        networkAgent = transform.root.GetComponent<NetworkAgent>();
        maxHp = startHp;

        if (networkAgent != null)
        {
            networkAgent.ForceFieldNetworked = this;
        }
    }
    void Start()
    {
        if (SettingsManager.enableSounds && audioEffect != null)
        {
            audioEffect.Play();
        }
        // Recharge ForceField initially //

        if (networkAgent != null && networkAgent.LocalControl)
        {
            StartCoroutine(RechargeCor());
        }
    }

    public void SetMaxHp(float coeff)
    {
        maxHp = startHp * coeff;
    }

    /// <summary>
    /// Refreshes ownership, and puts fields on the local player's team on one layer and all others
    /// on another.
    /// </summary>
    public override void CheckLocalControl()
    {
        if (networkAgent == null)
        {
            return;
        }
        localControl = networkAgent.LocalControl;
        if (networkAgent.TeamId == PlayerSpawner.TeamId)
        {
            gameObject.layer = 21;
        }
        else
        {
            gameObject.layer = 22;
        }
    }

    void Update()
    {
        if (networkAgent == null)
        {
            return; 
        }
        // timeFromLastHit counts down to 0. Regrowth at 0.2 per second only happens at 0, and only
        // when timeUntillRegen is nonzero, so growing from 0 to full takes 5 s.
        if (localControl)
        {
            timeFromLastHit -= Time.deltaTime;
            timeFromLastHit = timeFromLastHit < 0 ? 0 : timeFromLastHit;

            if (timeFromLastHit == 0 && timeUntillRegen != 0)
            {
                forceFieldScale += 0.2f * Time.deltaTime;
            }
            forceFieldScale = forceFieldScale > 1 ? 1 : forceFieldScale;
            networkAgent.ForceFieldScale = forceFieldScale;
        }
        else
        {
            forceFieldScale = networkAgent.ForceFieldScale;
        }

        if (forceFieldScale < disableSize)
        {
            EnableForceField(false);
        }
        else
        {
            if (!forceFieldEnabled)
            {
                EnableForceField(true);
            }
            // A lerp factor of deltaTime*10 closes most of the gap within a fraction of a second
            // without an exact snap.
            if (localForceFieldScale != forceFieldScale)
            {
                localForceFieldScale = Mathf.Lerp(localForceFieldScale, forceFieldScale, Time.deltaTime * 10f);
                ApplyScale(localForceFieldScale);
            }
        }
    }

    /// <summary>
    /// Showing the field again is refused while it is disabled, so ending invisibility cannot
    /// reveal a collapsed field.
    /// </summary>
    public void SetInvisible(bool invisible)
    {
        if (invisible)
        {
            rend.enabled = false;
        }
        else if(forceFieldEnabled)
        {
            rend.enabled = true;
        }
    }

    /// <summary>
    /// Works only on the first call, e.g. 10 s with a coefficient of 0.5 becomes 15 s. Later calls
    /// are ignored.
    /// </summary>
    public void IncreaseMaxLifetime(float _coeff)
    {
        if (!lifeTimeIncreased)
        {
            maxLifeTime *= (1 + _coeff);
            lifeTimeIncreased = true;
        }
    }

    IEnumerator RechargeCor()
    {
        yield return new WaitForSeconds(startDelay);
        RechargeForceField();
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public override void RechargeForceField()
    {
        EnableForceField(true);
        forceFieldScale = startSize;
    }

    /// <summary>
    /// Only the owner applies damage, because its scale is the value that gets synced. Half the
    /// damage is measured against 1.2 times maxHp: with startSize 1 and maxHp 300, 120 damage
    /// removes 60/360 ≈ 0.167 of the scale. Each hit adds 3 s to the regen delay, capped at
    /// timeUntillRegen.
    /// </summary>
    public override void RecieveDamage(float damage)
    {
        if (localControl)
        {
            hp = damage / 2;
            forceFieldScale -= startSize * (hp / (maxHp * 1.2f));
            forceFieldScale = forceFieldScale < 0 ? 0 : forceFieldScale;
            timeFromLastHit += 3;
            timeFromLastHit = timeFromLastHit > timeUntillRegen ? timeUntillRegen : timeFromLastHit;
        }
    }

    /// <summary>
    /// Disabling turns off both renderer and collider, so the field neither shows nor blocks
    /// anything.
    /// </summary>
    void EnableForceField(bool enable)
    {
        if (enable)
        {
            StartCoroutine("StartTimer");
            rend.enabled = true;
            col.enabled = true;
            forceFieldEnabled = true;
        }
        else
        {
            StopCoroutine("LifeTime");
            rend.enabled = false;
            col.enabled = false;
            forceFieldEnabled = false;
        }
    }

    void ApplyScale(float scale)
    {
        myTransform.localScale = startSizeV3 * scale;
    }

    /// <summary>
    /// A maxLifeTime of 0 means the field never times out. In the last timeBeforeCollapse seconds,
    /// the scale captured on entry shrinks linearly toward 0, e.g. 0.8 becomes 0.4 halfway through
    /// that window. When the loop ends, the field is disabled directly.
    /// </summary>
    IEnumerator LifeTime()
    {
        if (maxLifeTime == 0)
        {
            yield break;
        }
        lifetime = 0f;
        lastScaleChecked = false;

        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            if (lifetime > maxLifeTime - timeBeforeCollapse)
            {
                if (!lastScaleChecked)
                {
                    startFFScale = forceFieldScale;
                    lastScaleChecked = true;
                }
                forceFieldScale = startFFScale * ((maxLifeTime - lifetime) / timeBeforeCollapse);
            }
            yield return null;
        }
        EnableForceField(false);
    }

    /// <summary>
    /// Without a NetworkAgent the field counts as remote, so no lifetime countdown starts.
    /// </summary>
    IEnumerator StartTimer()
    {
        yield return null;
        yield return null;

        if (networkAgent != null)
        {
            if (networkAgent.TeamId == PlayerSpawner.TeamId)
            {
                gameObject.layer = 21;
            }
            else
            {
                gameObject.layer = 22;
            }
            localControl = networkAgent.LocalControl;
        }
        else
        {
            localControl = false;
        }

        if (localControl)
        {
            StartCoroutine("LifeTime");
        }
    }
}
