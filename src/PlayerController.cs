using UnityEngine;

/// <summary>
/// Marks a character as a player and keeps its speed. On the local player it takes the repair and
/// ammo pack that GameManager sells for crystals.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public float maxSpeed = 5f;

    private float playerSpeed;
    private bool playerSpeedSet;
    private bool subscribed;
    private NetworkAgent networkAgent;
    private CharacterStats characterStats;
    private WeaponManager weaponManager;

    /// <summary>
    /// The current speed, MaxSpeed until something sets it; a freeze lowers it for a while.
    /// </summary>
    public float PlayerSpeed
    {
        get { return playerSpeedSet ? playerSpeed : maxSpeed; }
        set
        {
            playerSpeed = value;
            playerSpeedSet = true;
        }
    }

    public float MaxSpeed
    {
        get { return maxSpeed; }
    }

    void Awake()
    {
        networkAgent = GetComponent<NetworkAgent>();
        characterStats = GetComponent<CharacterStats>();
        weaponManager = GetComponent<WeaponManager>();
    }

    void OnEnable()
    {
        // Control comes from the PhotonView, which a spawned character has from the start.
        if (networkAgent != null && networkAgent.LocalControl)
        {
            GameManager.OnRepair += Repair;
            GameManager.OnRecieveBonus += RecieveAmmoPack;
            subscribed = true;
        }
    }

    void OnDisable()
    {
        if (subscribed)
        {
            GameManager.OnRepair -= Repair;
            GameManager.OnRecieveBonus -= RecieveAmmoPack;
            subscribed = false;
        }
    }

    void Repair()
    {
        if (characterStats != null)
        {
            characterStats.Repair();
        }
    }

    void RecieveAmmoPack()
    {
        if (weaponManager != null)
        {
            weaponManager.RecieveAmmoPack();
        }
    }
}
