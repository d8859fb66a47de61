/*
 * Holds one weapon type's ammo, heat and reload state for WeaponManager and mirrors them on the
 * matching WeaponButtonHelper. Each shot, a negative ChangeAmmo, adds the highest shoot heat among
 * its shooters. Update cools heat and starts Overheat past 1.1, which blocks CanShoot for
 * overHeatMaxTime seconds. An encrypted copy of the ammo count must match the field at each
 * change, or the slot calls PhotonNetwork.Disconnect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Common;

public class WeaponSlot : MonoBehaviour
{
	public WeaponManager.WeaponType weaponType;

	public float ammo;
	public List<Shooter> shooters;
	public bool reloading;
	public int weaponNum;
	public int weaponPoseId;

	public bool canShoot = true;

	private float coolDownSpeed = 0.31f;
	private float overHeatMaxTime = 2f;

	private WeaponButtonHelper myButton;
	private float heatPercent;
	private float heatPercentSmooth;
	private float shootHeat;
	private float overHeatTime;
	private bool overHeat;
	private float bulletsConsuption;
	private int storedAmmo;
	private string ammoData;
	private bool dataMatching;
	private Shooter shooter;
    
	/// <summary>
	/// slotShooters must not be empty, because shooters[0] is read. The button shows shots left as
	/// ceil(ammo / consumption); 20 ammo at 3 per shot shows 7.
	/// </summary>
	public void InitialiseWeaponSlot(WeaponManager.WeaponType newWeaponType, int newWeaponNum, List<Shooter> slotShooters, int startAmmo)
	{
		weaponType = newWeaponType;
		shooters = slotShooters;
		ammo = startAmmo;
		weaponNum = newWeaponNum;
		overHeat = false;
		heatPercent = 0f;
		heatPercentSmooth = 0f;
		bulletsConsuption = shooters[0].bulletsConsuption;
	
		ammoData = B64X.Encrypt(((int)ammo).ToString(), PlayerSpawner.sessionId);

		for (int i = 0; i < shooters.Count; i++)
		{
			shooter = shooters[i];
			shootHeat = shooter.GetShootHeat() > shootHeat ? shooter.GetShootHeat() : shootHeat;
			weaponPoseId = shooter.GetWeaponPoseId();
		}

		foreach (WeaponButtonHelper helper in ObjectFinder.WeaponButtonHelpers())
		{
			if (helper.weaponType == weaponType)
			{
				myButton = helper;
				myButton.SetText((int)Mathf.Ceil(ammo / bulletsConsuption));
				break;
			}
		}
	}

	void Update()
	{
		// Cooling pauses during overheat, while the displayed value keeps easing toward the real
		// heat.
		if (heatPercent > 0 || heatPercentSmooth > 0)
		{
			if (!overHeat)
			{
				heatPercent -= Time.deltaTime * coolDownSpeed;
			}

			heatPercentSmooth = Mathf.Lerp(heatPercentSmooth, heatPercent, Time.deltaTime * 5f);

			if (myButton != null)
			{
				myButton.SetHeat(heatPercentSmooth);
			}

			if (heatPercent > 1.1f && !overHeat)
			{
				StartCoroutine(Overheat());
			}
		}
	}

	System.Collections.IEnumerator Overheat()
	{
		overHeat = true;
		overHeatTime = 0;

		while (overHeatTime < overHeatMaxTime)
		{
			yield return null;
			overHeatTime += Time.deltaTime;
		}
		
		// Heat restarts at 1.05, just under the 1.1 threshold, so a little more firing overheats
		// again.
		heatPercent = 1.05f;
		overHeat = false;
	}
	
	public void EnableSlot(bool enable)
	{
		foreach (Shooter shooter in shooters)
		{
			shooter.gameObject.SetActive(enable);
		}

		reloading = false;

		if (myButton != null)
		{
			myButton.ActivateButton(enable);
		}
	}

	public void ChangeAmmo(float _changeCount)
	{
		if (_changeCount < 0f)
		{
			heatPercent += shootHeat;
		}

		// At 999 or more the ammo is unlimited and nothing is checked or changed, but shot heat is
		// still added above.
		if (ammo >= 999)
		{
			return;
		}

		// The copy is compared before the change is applied.
		storedAmmo = int.Parse(B64X.Decrypt(ammoData, PlayerSpawner.sessionId));
		dataMatching = storedAmmo == (int)ammo;

		ammo += _changeCount;

		

		if (ammo < 0f)
		{
			ammo = 0f;
		}

		// A gain is capped at 200. For example, 150 plus 30 gives 180, and 190 plus 30 gives 200.
		if (_changeCount > 0 && ammo > 200)
		{
			// Clearing the change has no further effect in this method.
			ammo = 200;
			_changeCount = 0f;
		}

		if (dataMatching)
		{
			ammoData = B64X.Encrypt(((int)ammo).ToString(), PlayerSpawner.sessionId);
		}
		else
		{
			PhotonNetwork.Disconnect();
		}

		if (myButton != null)
		{
			myButton.SetText((int)Mathf.Ceil(ammo / bulletsConsuption));
		}
	}

	public int GetAmmo()
	{
		return (int)ammo;
	}

	public bool CanShoot()
	{
		if (ammo > 0 && !overHeat && !reloading)
		{
			canShoot = true;
		}
		else
		{
			canShoot = false;

			if (myButton != null)
			{
				myButton.VisualiseError();
			}
		}
		return canShoot;
	}

	private void OnEnable()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Heat and the overheat lock reset whenever the slot is disabled, and the button is cleared to
	/// match.
	/// </summary>
	private void OnDisable()
	{
		StopAllCoroutines();
		overHeat = false;
		heatPercent = 0f;
		heatPercentSmooth = 0f;
		if (myButton != null)
		{
			myButton.SetHeat(heatPercentSmooth);
		}
	}
}
