using UnityEngine;

/// <summary>
/// Passes on-screen button presses to the local player's weapons and abilities.
/// </summary>
public class ButtonsListener : MonoBehaviour
{
    WeaponManager playerWeaponManager;

    /// <summary>
    /// Starts (true) or stops (false) firing the local player's active weapon; does nothing while
    /// no local player is in the scene.
    /// </summary>
    public void PlayerWeaponFireAuto(bool fire)
    {
        if (PlayerWeaponManager() != null)
        {
            playerWeaponManager.StartFire(fire);
        }
    }

    /// <summary>
    /// A weapon slot button: activates the local player's slot of this WeaponManager.WeaponType,
    /// given as an int since a Unity button passes one; does nothing while no local player is in
    /// the scene.
    /// </summary>
    public void PlayerWeaponChange(int weaponType)
    {
        if (PlayerWeaponManager() != null)
        {
            playerWeaponManager.WeaponChange((WeaponManager.WeaponType)weaponType);
        }
    }

    /// <summary>
    /// The swap button: the local player's WeaponManager.WeaponSwap(); does nothing while no local
    /// player is in the scene.
    /// </summary>
    public void PlayerWeaponSwap()
    {
        if (PlayerWeaponManager() != null)
        {
            playerWeaponManager.WeaponSwap();
        }
    }

    /// <summary>
    /// A special button: uses the local player's ability of that number (1 drone, 2 class, 3 melee);
    /// does nothing while no local player, or no AbilitiesManager on it, is in the scene.
    /// </summary>
    public void PlayerUseAbility(int abilityType)
    {
        AbilitiesManager abilities = PlayerWeaponManager() != null ? playerWeaponManager.GetComponent<AbilitiesManager>() : null;
        if (abilities != null)
        {
            abilities.UseAbility(abilityType);
        }
    }

    /// <summary>
    /// The cached WeaponManager of the local player, looked up again when missing or inactive; null
    /// while no local player is in the scene.
    /// </summary>
    WeaponManager PlayerWeaponManager()
    {
        if (playerWeaponManager == null || !playerWeaponManager.isActiveAndEnabled)
        {
            playerWeaponManager = FindPlayerWeaponManager();
        }
        return playerWeaponManager;
    }

    WeaponManager FindPlayerWeaponManager()
    {
        PlayerController player = PlayerController.FindLocalPlayer();
        return player != null ? player.GetComponent<WeaponManager>() : null;
    }
}
