/*
 * Reports whether any trigger collider touched this object recently: FixedUpdate clears the flag
 * each physics step and OnTriggerStay sets it again while contact lasts.
 */
using UnityEngine;

public class CollisionChecker : MonoBehaviour {


	#region runtime data

	[SerializeField] // Serialize for debugging
		bool isInContact = false;

	#endregion


	#region game loop

	void Awake() { }

	#endregion


	#region public logic

	public bool IsInContact {

		get {

			return isInContact;
		}

		set {

			isInContact = value;
		}
	}

	#endregion


	#region unity

	void FixedUpdate () {

		isInContact = false;
	}

	void OnTriggerStay(Collider other) {
		
		if (other != null) {

			isInContact = true;
		}
	}

	#endregion
}
