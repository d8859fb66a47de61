/*
 * Damages, at fixed intervals, every searchable character that is not on myTeamId's team and is
 * closer than shootDistance. The work runs in a coroutine that OnEnable starts and OnDisable
 * stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamagingForceField : Bullet
{
	private float hitDistance;
	private float distance;
	private List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
	private SearchableCharacter sc;
	private Collider otherCol;
	public int myTeamId = 777 ;
	public float maxDamageCooldown = 1f;


	private void OnEnable()
	{
		StartCoroutine(DamageAllInCollider());
        // These ids are overwritten with 777 on every enable.
        TeamId = 777;
        PlayerId = 777;

		hitDistance = shootDistance;
	}

	private IEnumerator DamageAllInCollider()
	{
		float damageCooldown = 0f;
		while (true)
		{
			damageCooldown += Time.deltaTime;
			// The counter restarts at zero instead of keeping the overshoot, so each interval
			// lasts slightly more than maxDamageCooldown.
			if (damageCooldown > maxDamageCooldown)
			{
				DemageAllInCol();
				damageCooldown = 0f;
			}

			yield return null;
		}
	}

	private void DemageAllInCol()
	{
		searchableCharacters = CharacterStats.searhableCharacters;
		

		for (int i = 0; i < searchableCharacters.Count; i++)
		{
			// The filters use myTeamId, not TeamId, and the distance test is strict, so a
			// character exactly at hitDistance is not hit.
			if (searchableCharacters[i].scTransform == myTransform) continue;
			if (searchableCharacters[i].scTeamId == myTeamId) continue;

			distance = Vector3.Distance(searchableCharacters[i].scTransform.position, myTransform.position);

			if (distance < hitDistance)
			{
				otherCol = searchableCharacters[i].GetComponent<Collider>();
				SetDamage(otherCol, myTransform.position, 1f, false, false, false);
			}
		}
	}

	protected override void FindComponents()
	{
		base.FindComponents();

		myTransform = transform;
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}
}
