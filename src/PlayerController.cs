using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Marks a character as a player and keeps its speed. On the local player it takes the repair and
/// ammo pack that GameManager sells for crystals, and follows the touch controls: the joystick moves
/// it on the ground, the touch pad turns its weapon platform.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public float maxSpeed = 5f;

    /// <summary>
    /// The joystick's axes (JoystickAdvanced) and the touch pad's horizontal axis (MyTouchPad).
    /// </summary>
    public string moveHorizontalAxisName = "h";
    public string moveVerticalAxisName = "v";
    public string aimAxisName = "Horizontal";

    private NetworkAgent networkAgent;
    private CharacterStats characterStats;
    private WeaponManager weaponManager;
    private ComponentFinder componentFinder;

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
        componentFinder = GetComponent<ComponentFinder>();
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

    /// <summary>
    /// Moves along the joystick's axes (magnitude 0 to 1) at PlayerSpeed units per second and sets the
    /// platform's yaw to the touch pad's axis, in degrees; a control the scene doesn't hold changes nothing.
    /// </summary>
    void Update()
    {
        if (networkAgent == null || !networkAgent.LocalControl)
        {
            return;
        }

        if (CrossPlatformInputManager.AxisExists(moveHorizontalAxisName) && CrossPlatformInputManager.AxisExists(moveVerticalAxisName))
        {
            Vector3 direction = new Vector3(CrossPlatformInputManager.GetAxis(moveHorizontalAxisName), 0f, CrossPlatformInputManager.GetAxis(moveVerticalAxisName));
            transform.position += direction * PlayerSpeed * Time.deltaTime;
        }

        Transform weaponPlatform = componentFinder != null ? componentFinder.WeaponPlatform() : null;
        if (weaponPlatform != null && CrossPlatformInputManager.AxisExists(aimAxisName))
        {
            // SpaceshipAnimationControl sets the roll, so only the yaw is replaced.
            Vector3 angles = weaponPlatform.localRotation.eulerAngles;
            weaponPlatform.localRotation = Quaternion.Euler(angles.x, CrossPlatformInputManager.GetAxis(aimAxisName), angles.z);
        }
    }

    /// <summary>
    /// The local player is the PlayerController whose NetworkAgent is under local control; null when
    /// the scene holds none.
    /// </summary>
    public static PlayerController FindLocalPlayer()
    {
        PlayerController[] players = FindObjectsOfType(typeof(PlayerController)) as PlayerController[];
        for (int i = 0; i < players.Length; i++)
        {
            NetworkAgent networkAgent = players[i].GetComponent<NetworkAgent>();
            if (networkAgent != null && networkAgent.LocalControl)
            {
                return players[i];
            }
        }
        return null;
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
