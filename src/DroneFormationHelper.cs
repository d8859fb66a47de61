/*
 * Hands out formation slots to drones. Child DronePositionHelper components are gathered on
 * enable. getFormationPosition returns the slot a drone already holds, or claims the first free
 * slot of the requested front or rear kind.
 */
using UnityEngine;

public class DroneFormationHelper : MonoBehaviour {

	DronePositionHelper[] dronePositionHelpers;
	DronePositionHelper dronePositionHelper;
	 
	int dronePositionHelpersCount;

	#region init

	void OnEnable() {
		dronePositionHelpers = GetComponentsInChildren<DronePositionHelper>();
		dronePositionHelpersCount = dronePositionHelpers.Length;
	}
	#endregion

	public Transform getFormationPosition(Transform droneTransform, bool rearPosition) {

		// I know... bad code but simple and robust
		for(int i=0;i<dronePositionHelpersCount;i++) {
			dronePositionHelper = dronePositionHelpers[i];

			// transform match
			if(dronePositionHelper.droneTransform == droneTransform) {
				return dronePositionHelper.transform;
			}
			// empty place
			else if(dronePositionHelper.droneTransform == null && dronePositionHelper.rearPosition == rearPosition) {
				dronePositionHelper.droneTransform = droneTransform;
				// Releases any other slot this drone held, so it ends up holding exactly one slot.
				// For example, a drone moving from a front slot to a rear slot gives up the front
				// one.
				for(int j=0;j<dronePositionHelpersCount;j++) {
					if((dronePositionHelpers[j].droneTransform == droneTransform) && (j != i)) {
						dronePositionHelpers[j].droneTransform = null;
					}
				}
				return dronePositionHelper.transform;
			}

		}

		// Reached when no earlier slot belongs to this drone and no free slot of the requested
		// kind exists.
		return null;
	}

}
