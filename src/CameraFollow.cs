using UnityEngine;

/// <summary>
/// Camera component that JoystickAdvanced steers: joystickPosition holds the joystick's direction
/// on the ground plane (x, 0, y), magnitude 0 to 1, and zero while the joystick is released.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public Vector3 joystickPosition;
}
