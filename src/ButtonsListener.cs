using UnityEngine;

/// <summary>
/// Passes on-screen button presses to the local player's weapons.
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
        if (playerWeaponManager == null || !playerWeaponManager.isActiveAndEnabled)
        {
            playerWeaponManager = FindPlayerWeaponManager();
        }

        if (playerWeaponManager != null)
        {
            playerWeaponManager.StartFire(fire);
        }
    }

    /// <summary>
    /// The local player is the PlayerController whose NetworkAgent is under local control.
    /// </summary>
    WeaponManager FindPlayerWeaponManager()
    {
        PlayerController[] players = FindObjectsOfType(typeof(PlayerController)) as PlayerController[];
        if (players == null)
            return null;

        for (int i = 0; i < players.Length; i++)
        {
            NetworkAgent networkAgent = players[i].GetComponent<NetworkAgent>();
            if (networkAgent != null && networkAgent.LocalControl)
            {
                return players[i].GetComponent<WeaponManager>();
            }
        }
        return null;
    }
}
