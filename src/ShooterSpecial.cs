/*
 * Drives a special weapon's ammo, cooldown and UI button; subclasses override Shoot and
 * FindComponents and start FindNetworkAgent themselves. FindNetworkAgent waits two frames, decides
 * whether this copy is locally controlled and, only if so, pairs the weapon with the button whose
 * number matches the one parsed from the object's name. Ammo lives in the ammo field and in a
 * B64X-encoded string keyed by the session id: UpdateButton rewrites the encoded copy, while
 * WaitForCooldown, RecieveBonusAmmo and subclasses read ammo back from it. WaitForCooldown holds
 * the cooldown flag for the regen time when ammo is zero and the regular time otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class ShooterSpecial : MonoBehaviour
{
    public int startAmmo;
    public float regularCooldownTime;
    public float regenCooldownTime;
    public GameObject graphicsEffect;
    public bool disableGeAfterPrewarm;

    protected AudioSource audioEffect;
    protected bool localControl;
    protected bool isPlayer;
    protected bool cooldown;
    protected float cooldownTime;
    protected float cooldownTimePassed;
    protected int weaponSpecialNum;
    [SerializeField] protected int ammo;
    /// <summary>
    /// Scratch value holding the last decoded ammo count before it is copied into ammo.
    /// </summary>
    protected int ammoDecr;
    protected string ammoText;
    protected NetworkAgent networkAgent;
    protected PlayerController playerController;
    protected GameManager ownerGameManager;
    protected WeaponSpecialButtonHelper myButton;
    /// <summary>
    /// Written only by UpdateButton and only while startAmmo is below 999, so every decode is
    /// guarded by that same check.
    /// </summary>
    protected string ammoData;
    /// <summary>
    /// The running WaitForCooldown, so a bonus can end it without stopping the other coroutines.
    /// </summary>
    protected Coroutine cooldownCoroutine;

    /// <summary>
    /// The base version does nothing and accepts; overrides return false when they refuse to fire.
    /// </summary>
    public virtual bool Shoot(int _weaponId = -1)
    {
        return true;
    }

    public virtual void Initialize(AbilitiesManager _abilitiesManager)
    {
        
    }

    /// <summary>
    /// With no NetworkAgent found, the weapon counts as locally controlled; only local copies look
    /// for a button.
    /// </summary>
    protected IEnumerator FindNetworkAgent()
    {
        yield return null;
        yield return null;
        if (playerController != null)
        {
            networkAgent = playerController.transform.GetComponent<NetworkAgent>();
        }
        if (networkAgent != null)
        {
            localControl = networkAgent.LocalControl;
        }
        else
        {
            localControl = true;
        }
        if (localControl)
            FindButton();
    }

    /// <summary>
    /// Parsed lazily from the first run of digits in the name: "Special2" gives 2. A name without
    /// digits, or with the number 0, is parsed again on every call and yields 0.
    /// </summary>
    public int GetMyNum()
    {
        if (this.weaponSpecialNum == 0)
        {
            Match m = Regex.Match(gameObject.transform.name, @"(\d+)");
            if (m.Success) 
            {
                this.weaponSpecialNum = int.Parse(m.Groups[1].Value);
            }
        }
        return weaponSpecialNum;
    }

    /// <summary>
    /// Without a game manager no button is searched and no UpdateButton runs.
    /// </summary>
    protected void FindButton()
    {
        if (ownerGameManager == null)
        {
            return;
        }
        foreach (WeaponSpecialButtonHelper button in ObjectFinder.WeaponSpecialButtonHelpers())
        {
            // Later matches overwrite earlier ones, so if two buttons share a number the last one
            // found wins.
            if (button.GetMyNum() == GetMyNum())
            {
                myButton = button;
            }
        }

        UpdateButton();
        if (myButton != null)
        {
            myButton.ResetCooldown();
        }
    }

    /// <summary>
    /// Scales both times by the same factor, and repeated calls compound: a coefficient of -0.2
    /// turns 10 s into 8 s, then 6.4 s.
    /// </summary>
    public void ChangeRegenCooldownTime(float _coeff)
    {
        regenCooldownTime = regenCooldownTime * (1f + _coeff);
        regularCooldownTime = regularCooldownTime * (1f + _coeff);
    }

    /// <summary>
    /// A startAmmo of 999 skips both the encoding and the button text.
    /// </summary>
    protected void UpdateButton()
    {
        if (startAmmo == 999)
        {
            return;
        }
        if (startAmmo < 999)
        {
            ammoData = Assets.Scripts.Common.B64X.Encrypt("" + ammo, PlayerSpawner.sessionId);
        }
        // Button text changes only for a player's local copy with a game manager and a button.
        if (isPlayer && networkAgent.LocalControl && ownerGameManager != null && myButton != null)
        {
            myButton.SetText(GetButtonText());
        }
    }

    /// <summary>
    /// The wait time is picked once at the start, so later changes to the cooldown times apply from
    /// the next cooldown.
    /// </summary>
    protected IEnumerator WaitForCooldown()
    {
        cooldown = true;
        if (ammo == 0)
        {
            cooldownTime = regenCooldownTime;
        }
        else
        {
            cooldownTime = regularCooldownTime;
        }
        if (myButton != null)
        {
            myButton.VisualiseCooldown(cooldownTime);
        }
        cooldownTimePassed = 0;
        // Counts frame time, so the wait ends on the first frame where the sum reaches
        // cooldownTime; Shoot is refused until then.
        while (cooldownTimePassed < cooldownTime)
        {
            cooldownTimePassed += Time.deltaTime;
            yield return null;
        }

        if (startAmmo < 999 && localControl)
        {
            // Reloads ammo from the encoded copy, so a direct change to the ammo field is
            // overwritten here. Remote copies keep no copy and keep their ammo.
            ammoDecr = int.Parse(Assets.Scripts.Common.B64X.Decrypt(ammoData, PlayerSpawner.sessionId));
            ammo = ammoDecr;
        }

        // After a cooldown at least one shot is available: with ammo 0 the regen wait ran and ammo
        // becomes 1.
        if (ammo == 0)
            ammo = 1;
        UpdateButton();
        cooldown = false;
    }

    /// <summary>
    /// Adds one to the decoded ammo, so 2 becomes 3.
    /// </summary>
    public void RecieveBonusAmmo()
    {
        if (startAmmo < 999)
        {
            ammoDecr = int.Parse(Assets.Scripts.Common.B64X.Decrypt(ammoData, PlayerSpawner.sessionId));
            ammo = ammoDecr;
        }
        ammo = ammo + 1;
        UpdateButton();
        // A bonus cancels a running cooldown; a firing or spawning coroutine goes on.
        if (cooldown)
        {
            // Stops only the tracked cooldown; cooldownCoroutine is assigned wherever
            // WaitForCooldown is started.
            StopCoroutine(cooldownCoroutine);
            if (myButton != null)
            {
                myButton.ResetCooldown();
            }
            cooldown = false;
        }
    }

    /// <summary>
    /// 0 shows "-", 999 shows "∞", any other count its digits, e.g. 3 shows "3".
    /// </summary>
    protected string GetButtonText()
    {
        switch (ammo)
        {
            case 0:
                ammoText = "-"; break;
            case 999:
                ammoText = "∞";  break;
            default:
                ammoText = "" + ammo; break;
        }
        return ammoText;

    }

    protected virtual void FindComponents()
    {
        
    }

    /// <summary>
    /// Overrides must call base so an interrupted cooldown restarts.
    /// </summary>
    protected virtual void OnEnable()
    {
        // A cooldown cut short by OnDisable runs again, so the weapon does not stay locked.
        if (cooldown)
        {
            cooldownCoroutine = StartCoroutine(WaitForCooldown());
        }
    }

    /// <summary>
    /// Stops every coroutine, including a running cooldown, leaving cooldown true for OnEnable to
    /// resume from zero.
    /// </summary>
    private void OnDisable()
    {
        StopAllCoroutines(); 
    }
}
