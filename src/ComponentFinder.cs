/*
 * Gives hero abilities lazy access to parts of the hero's hierarchy. Each getter method runs
 * FindComponents on its first call and after that returns cached values. The search fills only the
 * ShooterSpecial list and the HumanoidAnimationControl. The Transform fields and
 * droneFormationHelper are never assigned here, so their getters return whatever is already stored
 * in those public fields.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Auxiliary class. Aims to obtain the link to special components, included in the greater part of hero abilities;
/// Does not include callbacks and performes actions only on demand, only if those components are needed.
/// </summary>
public class ComponentFinder: MonoBehaviour
{
	/// <summary>
	/// Unlike the getter methods, this property never triggers the search.
	/// </summary>
	public Transform LookControlHorizontal {get {return lookControlHorizontal;}}
	/// <summary>
	/// Set once the search finishes and never cleared, so components added to the hierarchy later
	/// are not picked up.
	/// </summary>
	private bool searchCompleted;
	
	public Transform bonusField;
	public Transform healthField;
	public Transform weaponPlatform;
	public Transform battlePlatform;
	public Transform radar;
	public Transform collisionChecker;
	public Transform eyePoint;
	public Transform forceField;
	public Transform cameraPosTwinStick;
	public Transform cameraPosThirdPerson;
	public Transform lookControlHorizontal;
	public DroneFormationHelper droneFormationHelper;
	private Transform myTransform;
	private List<ShooterSpecial> shootersSpecial = new List<ShooterSpecial>();
	
	private HumanoidAnimationControl humanAnimControl;
	
	public Transform ForceField()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return forceField;
	}
	
	public Transform BonusField()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return bonusField;
	}
	
	public Transform HealthField()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return healthField;
	}
	
	public Transform WeaponPlatform()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return weaponPlatform;
	}
	
	public Transform BattlePlatform()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return battlePlatform;
	}
	
	public Transform Radar()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return radar;
	}
	
	public Transform CollisionChecker()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return collisionChecker;
	}
	
	public Transform EyePoint()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return eyePoint;
	}
	
	public DroneFormationHelper DroneFormationHelper()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return droneFormationHelper;
	}
	
	/// <summary>
	/// Returns the cached list itself, not a copy, so every caller shares it with this object.
	/// </summary>
	public List<ShooterSpecial> ShootersSpecial()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return shootersSpecial;
	}
	
	public HumanoidAnimationControl HumanAnimControl()
	{
		if(!searchCompleted)
		{
			FindComponents();
		}
		return humanAnimControl;
	}
	
	private void FindComponents()
	{
		myTransform = transform;
		
		
		// Clearing first keeps the list free of duplicates if the search runs again.
		shootersSpecial.Clear();
		// Passing true also collects ShooterSpecial components on inactive children, and the
		// object itself is searched too.
		foreach(ShooterSpecial shooter in myTransform.GetComponentsInChildren<ShooterSpecial>(true))
		{
			shootersSpecial.Add(shooter);
		}
		
		// Without the includeInactive flag only active objects are searched, so this stays null if
		// the controller sits only on an inactive child.
		humanAnimControl = this.GetComponentInChildren<HumanoidAnimationControl>();
		
		searchCompleted = true;
	}
}
