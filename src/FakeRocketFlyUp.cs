/*
 * Flies an object upward with a trail: each enable clears the trail and runs a coroutine that
 * turns it skyward, accelerates it, and calls Recycle once maxLifeTime has passed.
 */
using UnityEngine;
using System.Collections;

public class FakeRocketFlyUp : MonoBehaviour {
	
	public float maxLifeTime;
	private float lifeTime;
	
	public float startSpeed = 10f;
	private float bulletSpeed = 10f;
	
	private Transform myTransform;
	private Quaternion rotation;
	private Vector3 poitToLookAt;
	
	private TrailRenderer trailRenderer;
	
	void Awake() {
		myTransform = transform;
		trailRenderer = GetComponent<TrailRenderer>();
	}
	
	protected void OnEnable () {
		if(trailRenderer != null) {
			trailRenderer.Clear();
		}
		StartCoroutine(FlyUp());
	}
	
	protected IEnumerator FlyUp () {
		bulletSpeed = startSpeed;
		
		// With forward (0,0,1) the aim direction is (0,2,100), so the rocket points nearly
		// straight up and leans slightly forward.
		poitToLookAt = myTransform.position + myTransform.forward * 2 + new Vector3(0, 100, 0);
		rotation = Quaternion.LookRotation(poitToLookAt - myTransform.position);
		
		lifeTime = 0;
		while (lifeTime < maxLifeTime) {
			// Speed grows by (1+deltaTime) per frame, about 2.7x per second at 60 fps.
			bulletSpeed = bulletSpeed * (1+Time.deltaTime);
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rotation, Time.deltaTime * 10);
			myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);
			lifeTime += Time.deltaTime;
			yield return null;
		}
		gameObject.Recycle();
	}
	
	protected void OnDisable() {
		// Stops the coroutine so the next enable starts a fresh flight.
		StopAllCoroutines();
	}
}
