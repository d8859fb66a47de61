/*
 * Routes ability requests to the drone, class and melee ShooterSpecial components on the same
 * object, matching each one by the number it reports through GetMyNum. The components are found on
 * the first InitializeLocal or UseAbility call. Only a successful melee use is sent over the
 * network.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilitiesManager : MonoBehaviour
{
    ShooterSpecial abilityDrone;
    ShooterSpecial abilityClass;
    ShooterSpecial abilityMelee;

    int abilityDroneId;
    int abilityClassId;

    NetworkAgent networkAgent;

    List<ShooterSpecial> shootersSpecial;

    public int abilityMeleeId;

    int abilityPlaceholderId;

    bool initialized;

    bool abilityUsed;

    /// <summary>
    /// The stored melee choice is read on every call and defaults to 0, but the component search
    /// runs only once.
    /// </summary>
    public void InitializeLocal()
    {
        abilityMeleeId = PlayerPrefs.GetInt(ArmoryManager.meleeWeaponKey, 0);
        if (!initialized)
        {
            FindComponents();
        }
    }

    /// <summary>
    /// Types 1 and 2 fire with -1 and are not sent over the network. Type 3 uses abilityMeleeId
    /// when no id is passed, e.g. UseAbility(3) with a stored id of 4 shoots melee 4 and sends (3,
    /// 4). Any other type does nothing.
    /// </summary>
    public void UseAbility(int _abilityType, int _abilityId = -1)
    {
        abilityUsed = false;
        if (!initialized)
        {
            FindComponents();
        }
        switch (_abilityType)
        {
            case 1:
            abilityDrone.Shoot(-1);
            break;
            case 2:
            abilityClass.Shoot(-1);
            break;
            case 3: 
            if (_abilityId == -1)
            {
                _abilityId = abilityMeleeId;
            }
            abilityUsed = abilityMelee.Shoot(_abilityId);
            if (abilityUsed && networkAgent != null)
            {
                networkAgent.SendAbilityRPC(_abilityType, _abilityId);
            }
            break;
        }
    }

    /// <summary>
    /// The lookup runs only while networkAgent is null. Every special found is initialized with
    /// this manager, including one that reports a number other than 1, 2 or 3 and so is never
    /// assigned.
    /// </summary>
    void FindComponents()
    {
        if (networkAgent == null)
        {
            networkAgent = GetComponent<NetworkAgent>();
            shootersSpecial = GetComponent<ComponentFinder>().ShootersSpecial();
        }
        foreach (ShooterSpecial ss in shootersSpecial)
        {
            switch (ss.GetMyNum())
            {
                case 1:
                abilityDrone = ss;
                break;
                case 2:
                abilityClass = ss;
                break;
                case 3:
                abilityMelee = ss;
                break;
            }
            ss.Initialize(this);
        }
        initialized = true;
    }
}
