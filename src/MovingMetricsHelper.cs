/*
 * Measures the locally controlled object's movement each frame and the weapon platform's yaw, then
 * pushes the results to NetworkAgent and to whichever transform-sync components are present. Awake
 * gathers the components and starts a coroutine that, two frames later, fetches NetworkAgent and
 * its LocalControl flag. Until then, and whenever that flag is false, Update does nothing.
 * CheckLocalControl lets other code refresh the flag later.
 */
using UnityEngine;
using System.Collections;

public class MovingMetricsHelper : MonoBehaviour {

	public bool calculateWpRotAngle;
	public bool calculateWpRotSpeed;

	#region internal logic

	bool localControl = false;

	NetworkAgent networkAgent;

	#endregion

	#region internal data

	// movingMetrics
	Vector3 movingVector;
	Vector3 newLookDir;
	Vector3 posOneFrameAgo;
	Transform weaponPlatform;
	float linearMovingSpeed;
	int sign;

	// rotation
	float rotationAngle;
	float rotLocalFrameAgo;
	float rotLocal;
	float rotationSpeed;

	#endregion


	#region game loop

	void Awake() {
		FindElements();
	}

	void Update () {
		if(!localControl) return;

		movingVector = myTransform.position-posOneFrameAgo;

		// Velocity in units per second. For example, 0.1 units moved in a 0.02 s frame gives 5.
		movementVectorCompensation = movingVector / Time.deltaTime;

		posOneFrameAgo = myTransform.position;

		newLookDir = weaponPlatform.forward;

		// linearMovingSpeed
		linearMovingSpeed = movingVector.magnitude/Time.deltaTime;
		if(linearMovingSpeed < 0.2f) linearMovingSpeed = 0;

		// WpRotAngle
		if(calculateWpRotAngle) {
			// Flattened to the horizontal plane so only the platform's yaw matters. movingVector
			// itself is not flattened.
			newLookDir = new Vector3(weaponPlatform.forward.x, 0, weaponPlatform.forward.z);
			// Vector3.Angle is unsigned, so the Y of this cross product picks the side. A negative
			// cross gives a positive angle, and a positive cross gives a negative one.
			cross = Vector3.Cross(movingVector, newLookDir).y;

			// avoid -0 / +0
			if(Mathf.Abs(cross) > 0.01f) {
				// get the angle direction
				sign = (cross < 0) ? 1 : -1;
			}
			else {
				// Near-parallel vectors default to a positive sign so tiny cross values do not
				// flip it.
				sign = 1;
			}

			// calculate the angle between the
			// moving vector and weaponPlatform orientation
			rotationAngleNL = (Vector3.Angle(movingVector, newLookDir))*sign;

			networkAgent.WpRotAngle = rotationAngleNL;
		}

		// WpRotSpeed
		if(calculateWpRotSpeed) {
			rotLocalFrameAgo = rotLocal;
			rotLocal = weaponPlatform.localEulerAngles.y;

			// Yaw change per second from the local Euler Y. For example, 2 degrees in 0.02 s gives
			// 100, which the next line caps to 50.
			rotationSpeed = (Mathf.Abs(rotLocal-rotLocalFrameAgo)/Time.deltaTime);
			rotationSpeed = (rotationSpeed>50)?50:rotationSpeed;

			networkAgent.WpRotSpeed = rotationSpeed;
		}

		// write the values to the synchronization vars
		if(networkTransformAgent != null) {
			networkTransformAgent.SetSynchronizedValues(movementVectorCompensation, 0);
		}
		if(photonTransformView != null) {
			photonTransformView.SetSynchronizedValues(movementVectorCompensation, 0);
		}
	}

	public void CheckLocalControl() {

		if(networkAgent == null) return;
		localControl = networkAgent.LocalControl;
	}

	# endregion


	#region find elements
	void FindElements() {

		StartCoroutine(findNetworkAgent());

		ComponentFinder compFinder = GetComponent<ComponentFinder>();
		weaponPlatform = compFinder.WeaponPlatform();

		myTransform = transform;
		networkTransformAgent = GetComponent<NetworkTransformAgent>();
		photonTransformView = GetComponent<PhotonTransformView>();
	}

	IEnumerator findNetworkAgent() {
		
		// Waits two frames before looking up NetworkAgent.
		yield return null;
		yield return null;

		networkAgent = transform.GetComponent<NetworkAgent>();
		if(networkAgent != null) {
			localControl = networkAgent.LocalControl;
		}
		else {
			localControl = false;
		}
	}
	#endregion


	Transform myTransform;

	NetworkTransformAgent networkTransformAgent;
	PhotonTransformView photonTransformView;

	Vector3 movementVectorCompensation;

	float cross;
	Vector3 lookDirV3;
	float rotationAngleNL;
	
	#region unity

	void OnDisable() {

		// Stops findNetworkAgent if the object is disabled before that coroutine finishes.
		StopAllCoroutines();
	}
	#endregion
}
