/*
 * Formation slot data: a rear flag and the occupying drone, null when free.
 */
using UnityEngine;

public class DronePositionHelper : MonoBehaviour {
	public bool rearPosition;
	public Transform droneTransform;
}
