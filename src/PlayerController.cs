using UnityEngine;

/// <summary>
/// Marks a character as a player and keeps its speed. On the local player it takes the repair and
/// ammo pack that GameManager sells for crystals.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public float maxSpeed = 5f;

    private NetworkAgent networkAgent;
    private CharacterStats characterStats;
    private WeaponManager weaponManager;

    /// <summary>
    /// The current speed, MaxSpeed at start; a freeze lowers it for a while.
    /// </summary>
    public float PlayerSpeed { get; set; }

    public float MaxSpeed
    {
        get { return maxSpeed; }
    }

    void Awake()
    {
        PlayerSpeed = maxSpeed;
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
        }
    }

    void OnDisable()
    {
        GameManager.OnRepair -= Repair;
        GameManager.OnRecieveBonus -= RecieveAmmoPack;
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
