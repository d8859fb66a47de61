/*
 * Fires a timed burst from every child Shooter flagged as a special weapon. Shoot refuses during
 * cooldown or while inactive, cancels any running sequence, starts FireCoroutine, spends one ammo
 * from the encoded copy and begins the inherited cooldown. FireCoroutine runs a prewarm phase, a
 * firing phase lasting shootingTime minus two prewarm times, then a wind-down phase, toggling the
 * animator's "armed" flag and the graphics effect around them. Awake gathers components and starts
 * the inherited network lookup; OnEnable also plays a short arm-and-disarm animation when an
 * animator is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;

public class ShooterSpecialBullet : ShooterSpecial
{
    /// <summary>
    /// Used for both the lead-in and the wind-down; with the defaults 0.5 and 5 the shooters fire
    /// for 4 s and the whole sequence lasts 5 s.
    /// </summary>
    public float prewarmTime = 0.5f;
    public float shootingTime = 5f;
    public Animator transformationAnimator;

    private List<Shooter> shooters = new List<Shooter>();
    private TargetingSystemEffect targetingEffect;
    private int transformationAnimId;
    /// <summary>
    /// Timer shared by FireCoroutine and WeaponSystemCheck, which Shoot stops before starting
    /// FireCoroutine.
    /// </summary>
    private float lifetime;

    private void Awake()
    {
        FindComponents();
        StartCoroutine(FindNetworkAgent());
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (transformationAnimator != null)
        {
            StartCoroutine(WeaponSystemCheck());
        }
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
        // Ends an earlier fire sequence or WeaponSystemCheck so they do not fight over lifetime
        // and the animator; cooldown is false here, so no running cooldown is cut short.
        StopAllCoroutines();
        StartCoroutine(FireCoroutine());
        // Reads ammo back from the encoded copy, spends one and re-encodes it through
        // UpdateButton.
        if (startAmmo < 999 && localControl)
        {
            ammoDecr = int.Parse(Assets.Scripts.Common.B64X.Decrypt(ammoData, PlayerSpawner.sessionId));
            ammo = ammoDecr;
            ammo -= 1;
            UpdateButton();
        }
        // Starts after the ammo change, so WaitForCooldown sees the new count: going from 1 to 0
        // picks regenCooldownTime.
        cooldownCoroutine = StartCoroutine(WaitForCooldown());
        return true;
    }

    private IEnumerator FireCoroutine()
    {
        for (int i = 0; i < shooters.Count; i++)
        {
            shooters[i].ResetWeaponCooldown();
        }

        if (transformationAnimator != null)
        {
            transformationAnimator.SetBool(transformationAnimId, true);
        }

        if (graphicsEffect != null)
        {
            if (disableGeAfterPrewarm)
            {
                targetingEffect = graphicsEffect.GetComponent<TargetingSystemEffect>();
                if (targetingEffect != null)
                {
                    // The targeting effect is limited to the lead-in, e.g. 0.5 s.
                    targetingEffect.totalLifeTime = prewarmTime;
                }
            }
            // Switching off and on restarts the effect even when it is still active from an
            // earlier shot.
            graphicsEffect.SetActive(false);
            graphicsEffect.SetActive(true);
        }

        lifetime = 0f;
        if (SettingsManager.enableSounds)
        {
            if (audioEffect != null)
            {
                audioEffect.Play();
            }
        }
        while (lifetime < prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        this.StartFire(true);

        lifetime = 0f;
        // If shootingTime is at most twice prewarmTime, this loop is skipped and the shooters stop
        // on the frame they started.
        while (lifetime < this.shootingTime - 2f * this.prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        this.StartFire(false);

        if (transformationAnimator != null)
        {
            transformationAnimator.SetBool(transformationAnimId, false);
        }

        lifetime = 0f;
        while (lifetime < prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        if (graphicsEffect != null)
        {
            graphicsEffect.SetActive(false);
        }
    }

    private void StartFire(bool fire)
    {
        for (int i = 0; i < shooters.Count; i++)
        {
            if (fire)
            {
                shooters[i].StartFire();
            }
            else
            {
                shooters[i].StopFire();
            }
        }
    }

    /// <summary>
    /// Keeps "armed" set for two prewarm periods, 1 s with the default, then clears it.
    /// </summary>
    private IEnumerator WeaponSystemCheck()
    {
        if (transformationAnimator != null)
        {
            transformationAnimator.SetBool(transformationAnimId, true);
        }

        lifetime = 0f;
        while (lifetime < prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        lifetime = 0f;
        while (lifetime < prewarmTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        if (transformationAnimator != null)
        {
            transformationAnimator.SetBool(transformationAnimId, false);
        }
    }

    /// <summary>
    /// Includes inactive children and keeps only shooters marked as special weapons; the list is
    /// cleared first so a second call does not duplicate entries.
    /// </summary>
    protected override void FindComponents()
    {
        shooters.Clear();
        this.audioEffect = this.GetComponent<AudioSource>();
        foreach (Shooter sh in this.transform.GetComponentsInChildren<Shooter>(true))
        {
            if (!sh.specialWeapon)
                continue;
            shooters.Add(sh);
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
        // Resets ammo to startAmmo; the encoded copy is written later by UpdateButton.
        ammo = startAmmo;
        if (transformationAnimator != null)
        {
            transformationAnimId = Animator.StringToHash("armed");
        }
    }
}
