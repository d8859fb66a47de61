using UnityEngine;

/// <summary>
/// The armory of the menu, where the player picks items; the picks are saved in PlayerPrefs.
/// </summary>
public class ArmoryManager : MonoBehaviour
{
    public enum ItemType
    {
        Weapon,
        PlayerModel,
        SuppotDrone,
        Material,
        Perk,
        Melee
    }

    /// <summary>
    /// The PlayerPrefs key of the chosen melee ability id.
    /// </summary>
    public static readonly string meleeWeaponKey = "ActiveMeleeWeaponId";
}
