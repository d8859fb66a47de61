/*
 * Manages the Shooter components under a character. It collects them at Awake, enables those of
 * one weapon id at a time and forwards fire start and stop to that set. For the locally controlled
 * player it also builds three WeaponSlot components (primary, energy and explosive) that hold
 * ammo, heat and reload state, and WeaponChange(WeaponType) switches between them, falling back to
 * Primary when a slot cannot shoot. When local, the active weapon id is pushed to NetworkAgent,
 * and ShootRPC replays remote shots by WeaponIndex. Ammo and reload calls do nothing unless
 * InitializePlayerWeaponManager marked a local player.
 */
using UnityEngine;
using System.Collections.Generic;



public class WeaponManager : MonoBehaviour {
	/// <summary>
	/// Only Primary, Energy and Explosive get slots. WeaponSwap cycles Primary, Energy, Explosive
	/// and back, and any other active type goes to Primary.
	/// </summary>
	public enum WeaponType
	{
		Primary = 0,
		Energy = 1,
		Explosive = 2,
		Special = 3,
		Drone = 4
	}

	/// <summary>
	/// Weapon ids used by WeaponChange(int) and CreateWeaponSlots; LoadActiveWeaponIds overwrites
	/// the first three from PlayerPrefs.
	/// </summary>
	public int primaryWeaponNum;
	public int explosiveWeaponNum = 20;
	public int energyWeaponNum = 30;
	public int specialWeaponNum = 5;
	public GameObject weaponsPrefab;
	public Transform gunSocket;
	/// <summary>
	/// Chooses whether shellSpeed reports the slowest or the fastest bullet among the active
	/// shooters.
	/// </summary>
	public bool bulletSpeedBySlowest;

	private Transform myTransform;
	private WeaponButtonHelper[] weaponButtonHelpers;
	private WeaponButtonHelper myButton;

	/// <summary>
	/// localControl mirrors NetworkAgent.LocalControl; localControlPlayer is set only for a locally
	/// controlled player and gates all slot, ammo and reload logic.
	/// </summary>
	private bool localControl;
	private bool localControlPlayer;

	private bool shooting;
	private bool shootingTemp;
	/// <summary>
	/// Set by IncreaseAmmoCount; scales ammo gains in UpdateAmmo and slot maxima in
	/// CreateWeaponSlots by 1.2.
	/// </summary>
	private bool ammoBonusTemp;
	[SerializeField]
	private bool canShoot;

	private int activeWeaponAmmo;
	[SerializeField]
	private int activeWeaponNum;
	[SerializeField]
	private int weaponPoseId;
	private WeaponType activeWeaponType = WeaponType.Primary;
	private GameObject weapons;
	/// <summary>
	/// shooters holds the non-special shooters, shootersAll every shooter indexed by WeaponIndex,
	/// shootersLastUsed the ones ShootRPC has already matched, and activeShooters the currently
	/// enabled set.
	/// </summary>
	private List<Shooter> shooters = new List<Shooter>();
	private List<Shooter> shootersAll = new List<Shooter>();
	private List<Shooter> shootersLastUsed = new List<Shooter>();
	private List<Shooter> activeShooters = new List<Shooter>();

	private List<WeaponSlot> weaponSlots = new List<WeaponSlot>();
	private WeaponSlot weaponSlot;
	private WeaponSlot activeWeaponSlot;
	private List<ShooterSpecial> shootersSpecial = new List<ShooterSpecial>();
	private ComponentFinder componentFinder;
	private NetworkAgent networkAgent;
	private CharacterStats characterStats;
	private HumanoidAnimationControl humanAnimationControl;
	private Ai ai;

	/// <summary>
	/// Recomputed by WeaponChange(int) from the shooters it enables.
	/// </summary>
	private float shellSpeed;


	public int ActiveWeaponNum
	{
		get
		{
			return activeWeaponNum;
		}
		set
		{
			activeWeaponNum = value;
		}
	}

	public float ShellSpeed
	{
		get
		{
			return shellSpeed;
		}
	}
	/// <summary>
	/// Returns the value cached by the last CanShoot or ReloadWeapon call without checking again.
	/// </summary>
	public bool CanShootByNetwork
	{
		get
		{
			return canShoot;
		}
	}
	// Use this for initialization
	void Awake () {
		FindComponents();
	}

	/// <summary>
	/// Must run after Awake, because it reads networkAgent. A local player loads saved ids, builds
	/// slots and picks the Primary slot. A local AI loads ids only on autopilot, and remote copies
	/// switch by id. WeaponChange(int) is a no-op if that id is already active.
	/// </summary>
	public void InitializePlayerWeaponManager(bool isPlayer, bool autoPilot)
	{
		localControl = networkAgent.LocalControl;

		if (localControl)
		{
			if (isPlayer)
			{
				localControlPlayer = true;
				// get last set weapon
				LoadActiveWeaponIds();

				// Needs localControlPlayer, which was just set; otherwise it returns without
				// building slots.
				CreateWeaponSlots();


				WeaponChange(WeaponType.Primary);
			}
			else
			{
				localControlPlayer = false;
				if (autoPilot)
				{
					LoadActiveWeaponIds();
				}

				WeaponChange(primaryWeaponNum);
			}
		}
		else
		{
			WeaponChange(primaryWeaponNum);
		}
	}

	/// <summary>
	/// The flag is kept so each weapon change can apply the same firing state to the newly enabled
	/// shooters.
	/// </summary>
	public void StartFire(bool fire)
	{
		shooting = fire;

		for (int i = 0; i < activeShooters.Count; i++)
		{
			if(fire)
			{
				activeShooters[i].StartFire();
			}
			else
			{
				activeShooters[i].StopFire();
			}
		}
	}

	public void WeaponSwap()
	{
		switch (activeWeaponType)
		{
			case WeaponType.Primary:
				WeaponChange(WeaponType.Energy);
				break;

			case WeaponType.Energy:
				WeaponChange(WeaponType.Explosive);
				break;

			default:
				WeaponChange(WeaponType.Primary);
				break;
		}
	}

	public void ShowWeapons( bool _show )
	{
		weapons.SetActive( _show );
	}

	/// <summary>
	/// Refuses a type whose slot cannot shoot. Otherwise it enables the matching slot and disables
	/// the rest, copying that slot's shooters, id and pose into the active state.
	/// </summary>
	public void WeaponChange(WeaponType weaponType)
	{
		if (!CanShoot(weaponType)){ return; }

		foreach (WeaponSlot slot in weaponSlots)
		{
			if (slot.weaponType == weaponType)
			{
				activeWeaponSlot = slot;
				activeWeaponType = weaponType;
				slot.EnableSlot(true);
				activeShooters = slot.shooters;
				activeWeaponNum = slot.weaponNum;
				weaponPoseId = slot.weaponPoseId;
			}
			else
			{
				slot.EnableSlot(false);
			}
		}

		// A slot that still cannot shoot sends control to Primary. The call for Primary stops at
		// the first check if Primary cannot shoot either, so the recursion ends.
		if (!activeWeaponSlot.CanShoot())
		{
			WeaponChange(WeaponType.Primary);
			return;
		}

		if (humanAnimationControl != null)
		{
			humanAnimationControl.SetWeaponPose(weaponPoseId);
		}
		// Reapplies the current firing state so holding fire continues on the new weapon.
		StartFire(shooting);

		// if local send changes to NetworkAgent
		if (networkAgent != null && localControl)
		{
			networkAgent.ActiveVeaponNum = activeWeaponNum;
		}
	}

	/// <summary>
	/// Call after ownership changes so this manager and every shooter update their local-control
	/// state.
	/// </summary>
	public void CheckLocalControl()
	{
		if(networkAgent == null)
		{
			return;
		}
		localControl = networkAgent.LocalControl;
		foreach (Shooter shooter in shootersAll)
		{
			shooter.CheckLocalControl();
		}
	}

	/// <summary>
	/// Returns at once for the active id. Because FindComponents sets 999 first, the first call
	/// always runs. It disables every non-special shooter and enables only those with weaponId.
	/// </summary>
	public void WeaponChange(int weaponId)
	{
		if (activeWeaponNum == weaponId)
		{
			return;
		}

		activeShooters.Clear();

		// The seed depends on which extreme is wanted. Speeds 40 and 60 give 40 when the slowest
		// is used and 60 otherwise. In slowest mode, the first matching shooter always replaces the
		// seed, so speeds above 100 are kept too.
		if (bulletSpeedBySlowest)
		{
			shellSpeed = 100;
		}
		else
		{
			shellSpeed = 0f;
		}

		foreach (Shooter shooter in shooters)
		{
			if (shooter.gameObject.activeSelf)
			{
				shooter.gameObject.SetActive(false);
			}
			if (shooter.weaponId == weaponId)
			{
				shooter.gameObject.SetActive(true);
				shooter.WeaponManager = this;
				shooter.Ai = ai;
				activeShooters.Add(shooter);

				if (bulletSpeedBySlowest)
				{
					shellSpeed = shooter.GetBulletSpeed() < shellSpeed || activeShooters.Count == 1 ? shooter.GetBulletSpeed() : shellSpeed;
				}
				else
				{
					shellSpeed = shooter.GetBulletSpeed() > shellSpeed ? shooter.GetBulletSpeed() : shellSpeed;
				}
				// With several matching shooters, the pose of the last one enumerated wins.
				weaponPoseId = shooter.GetWeaponPoseId();
			}
		}

		activeWeaponNum = weaponId;

		if (humanAnimationControl != null)
		{
			humanAnimationControl.SetWeaponPose(weaponPoseId);
		}

		// if local send changes to NetworkAgent
		if (networkAgent != null && localControl)
		{
			networkAgent.ActiveVeaponNum = activeWeaponNum;
		}
		StartFire(shooting);
	}
	/// <summary>
	/// Non-players can always shoot. For the player, an empty, overheated or reloading non-Primary
	/// slot switches to Primary, but this call still returns false.
	/// </summary>
	public bool CanShoot()
	{
		if (!localControlPlayer)
		{
			canShoot = true;
			return canShoot;
		}

		if (activeWeaponSlot.CanShoot())
		{
			canShoot = true;
			return canShoot;
		}

		if (activeWeaponSlot.weaponType != WeaponType.Primary)
		{
			WeaponChange(WeaponType.Primary);
		}
		canShoot = false;
		return canShoot;
	}
	/// <summary>
	/// A type with no slot returns true, as does every call for non-players.
	/// </summary>
	public bool CanShoot(WeaponType wt)
	{
		if( !localControlPlayer)
		{
			return true;
		}

		for (int i = 0; i < weaponSlots.Count; i++)
		{
			if (weaponSlots[i].weaponType == wt)
			{
				return weaponSlots[i].CanShoot();
			}
		}

		return true;
	}

	/// <summary>
	/// Only sets the bonus flag, which affects later gains and slots built afterward.
	/// </summary>
	public void IncreaseAmmoCount(float _coeff)
	{
		ammoBonusTemp = true;
	}
	/// <summary>
	/// Only the first special shooter whose number matches is changed.
	/// </summary>
	public void ChangeShooterSpecialCooldown( int _id, float _coeff )
	{
		for(int i = 0; i < shootersSpecial.Count; i++)
		{
			if( shootersSpecial[i].GetMyNum() == _id)
			{
				shootersSpecial[i].ChangeRegenCooldownTime( _coeff );
				break;
			}
		}
	}

	/// <summary>
	/// Gives bonus ammo to the first special shooter with that number and shows the bonus.
	/// withEffect adds a further bonus visual, even when no shooter matched.
	/// </summary>
	public void RecieveSpecialBonusAmmo( int weaponNum, bool withEffect)
	{
		if (!localControlPlayer){ return; }

		for (int i = 0; i < shootersSpecial.Count; i++)
		{
			if (shootersSpecial[i].GetMyNum() == weaponNum)
			{
				shootersSpecial[i].RecieveBonusAmmo();

				if (characterStats != null)
				{
					characterStats.VisualiseBonus();
				}

				break;
			}
		}
		if (characterStats != null && withEffect)
		{
			characterStats.VisualiseBonus();
		}
	}
	/// <summary>
	/// Grants special ammo to shooter 1 and 20 each to explosive and energy slots, or 24 with the
	/// bonus, then shows one bonus visual.
	/// </summary>
	public void RecieveAmmoPack()
	{
		if (!localControlPlayer) { return; }
		
		int energyAmmo = 20;
		int explosiveAmmo = 20;

		RecieveSpecialBonusAmmo(1, false);
		UpdateAmmo(WeaponType.Explosive, explosiveAmmo, false);
		UpdateAmmo(WeaponType.Energy, energyAmmo, false);
		if (characterStats != null)
		{
			characterStats.VisualiseBonus();
		}
	}
	/// <summary>
	/// Applies to the active slot; a negative value also adds heat there.
	/// </summary>
	public void UpdateAmmo(float value)
	{
		if (!localControlPlayer) { return; }

		activeWeaponSlot.ChangeAmmo(value);
	}
	/// <summary>
	/// The bonus applies only with CharacterStats present and a value above 1. With the bonus, 20
	/// becomes 24, while 1 stays 1.
	/// </summary>
	public void UpdateAmmo(WeaponType weaponType, int value, bool withEffact)
	{
		if (!localControlPlayer) { return; }

		if(characterStats != null && value > 1)
		{
			if (ammoBonusTemp)
			{
				value = (int)((float)value * 1.2f);
			}
			if (withEffact)
			{
				characterStats.VisualiseBonus();
			}
		}
		foreach (WeaponSlot slot in weaponSlots)
		{
			if (slot.weaponType == weaponType)
			{
				slot.ChangeAmmo(value);
				break;
			}
		}
	}

	/// <summary>
	/// canShoot follows the reload state at once. The slot is matched by weapon id, and EnableSlot
	/// clears its reloading flag when slots switch.
	/// </summary>
	public void ReloadWeapon(int weaponId, bool reloading)
	{
		if (!localControlPlayer) { return; }

		canShoot = !reloading;

		foreach (WeaponSlot slot in weaponSlots)
		{
			if (slot.weaponNum == weaponId)
			{
				slot.reloading = reloading;
				break;
			}
		}
	}

	/// <summary>
	/// Checks the cache of shooters already seen first, then all shooters, caching the match.
	/// Non-special shooters switch the weapon before firing, while special ones fire without
	/// switching.
	/// </summary>
	public void ShootRPC(int weaponIndex, Quaternion dir, Vector3 pos)
	{
		foreach (Shooter shooter in shootersLastUsed)
		{
			if (shooter.WeaponIndex == weaponIndex)
			{
				if (shooter.weaponId != activeWeaponNum && !shooter.specialWeapon)
				{
					WeaponChange(shooter.weaponId);
				}
				shooter.Shoot(dir, pos);
				return;
			}
		}
		foreach (Shooter shooter in shootersAll)
		{
			if (shooter.WeaponIndex == weaponIndex)
			{
				if (shooter.weaponId != activeWeaponNum && !shooter.specialWeapon)
				{
					WeaponChange(shooter.weaponId);
				}
				shooter.Shoot(dir, pos);
				shootersLastUsed.Add(shooter);
				return;
			}
		}
	}

	/// <summary>
	/// Builds the shooter lists, so it must run before any weapon change. The prefab is
	/// instantiated first so its shooters are collected. WeaponIndex is the position in the child
	/// array including inactive children, so ShootRPC relies on both sides having the same
	/// hierarchy order.
	/// </summary>
	protected void FindComponents()
	{
		myTransform = transform;
		characterStats = GetComponent<CharacterStats>();
		componentFinder = GetComponent<ComponentFinder>();
		networkAgent = GetComponent<NetworkAgent>();
		shootersSpecial = componentFinder.ShootersSpecial();
		humanAnimationControl = componentFinder.HumanAnimControl();
		ai = GetComponent<Ai>();
		// Ensures the WeaponChange(primaryWeaponNum) at the end of this method is not skipped as a
		// repeat.
		activeWeaponNum = 999;

		if (weaponsPrefab != null)
		{
			weapons = Instantiate(weaponsPrefab, gunSocket);
			weapons.transform.position = gunSocket.position;
			weapons.transform.rotation = gunSocket.rotation;

			if (!characterStats.isActiveAndEnabled)
			{
				DisableLaserSights laserSights = weapons.GetComponent<DisableLaserSights>();
				if (laserSights != null) {
					laserSights.DisableLS();
				}
			}
		}

		
		shooters.Clear();
		shootersAll.Clear();
		shootersLastUsed.Clear();
		Shooter[] myShooters = myTransform.GetComponentsInChildren<Shooter>(true);
		Shooter shooter = null;
		int lastShooterType = 0;
		bool haveMultipleShooters = false;
		for (int i = 0; i < myShooters.Length; i++)
		{
			shooter = myShooters[i];

			if (!shooter.specialWeapon)
			{
					shooters.Add(shooter);
					
					shooter.gameObject.SetActive(false);

					// The flag is set once a non-special shooter's id differs from the one
					// before it; the first one has nothing to differ from.
					if (shooters.Count > 1 && shooter.weaponId != lastShooterType)
					{
						haveMultipleShooters = true;
					}
					lastShooterType = shooter.weaponId;
			}
			shootersAll.Add(shooter);
			shooter.WeaponIndex = i;
		}
		if (networkAgent != null)
		{
			networkAgent.HaveMultipleWeapons = haveMultipleShooters;
		}
		WeaponChange(primaryWeaponNum);
	}

	/// <summary>
	/// Builds a fresh list for a slot and enables each matching shooter. Unlike WeaponChange(int),
	/// it does not assign Ai.
	/// </summary>
	private List<Shooter> GetActiveShooters(int weaponId)
	{
		List<Shooter> activeShooters = new List<Shooter>();

		foreach (Shooter shooter in shooters)
		{
			if (shooter.weaponId == weaponId)
			{
					shooter.gameObject.SetActive(true);
					shooter.WeaponManager = this;
					activeShooters.Add(shooter);
			}
		}

		return activeShooters;
	}

	/// <summary>
	/// Defaults when nothing is saved: 0 for primary, 20 for explosive and 30 for energy.
	/// </summary>
	private void LoadActiveWeaponIds()
	{
		{
			primaryWeaponNum = PlayerPrefs.GetInt("ActivePrimaryWeaponId", 0);
			explosiveWeaponNum = PlayerPrefs.GetInt("ActiveExplosiveWeaponId", 20);
			energyWeaponNum = PlayerPrefs.GetInt("ActiveEnergyWeaponId", 30);
		}
	}
	/// <summary>
	/// Switches to the primary id first, then removes existing slots; Destroy takes effect at the
	/// end of the frame. Primary starts at 999, which WeaponSlot.ChangeAmmo treats as unlimited.
	/// Energy and explosive start at 20, or 24 with the bonus.
	/// </summary>
	public void CreateWeaponSlots()
	{
		if (!localControlPlayer) { return; }

		WeaponChange(primaryWeaponNum);
		weaponSlots.Clear();

		foreach (WeaponSlot slot in GetComponentsInChildren<WeaponSlot>())
		{
			Destroy(slot);
		}

		int primaryMaxAmmo = 999;
		int energyMaxAmmo = 20;
		int explosiveMaxAmmo = 20;
		if (ammoBonusTemp)
		{
			energyMaxAmmo = (int)((float)energyMaxAmmo * 1.2f);
			explosiveMaxAmmo = (int)((float)explosiveMaxAmmo * 1.2f);
		}
		weaponSlot = gameObject.AddComponent<WeaponSlot>();
		weaponSlot.InitialiseWeaponSlot(WeaponType.Primary, primaryWeaponNum, GetActiveShooters(primaryWeaponNum), primaryMaxAmmo);
		weaponSlots.Add(weaponSlot);

		weaponSlot = gameObject.AddComponent<WeaponSlot>();
		weaponSlot.InitialiseWeaponSlot(WeaponType.Energy, energyWeaponNum, GetActiveShooters(energyWeaponNum), energyMaxAmmo);
		weaponSlots.Add(weaponSlot);

		weaponSlot = gameObject.AddComponent<WeaponSlot>();
		weaponSlot.InitialiseWeaponSlot(WeaponType.Explosive, explosiveWeaponNum, GetActiveShooters(explosiveWeaponNum), explosiveMaxAmmo);
		weaponSlots.Add(weaponSlot);

		ClearShooters();
	}

	private void ClearShooters()
	{
	}
	/// <summary>
	/// Slots are destroyed on disable, so CreateWeaponSlots must run again after re-enabling.
	/// </summary>
	private void OnDisable()
	{
		for (int i = 0; i < weaponSlots.Count; i++)
		{
			Destroy(weaponSlots[i]);
		}

		weaponSlots.Clear();
	}
}
