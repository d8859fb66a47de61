using UnityEngine;

/// <summary>
/// Camera component that JoystickAdvanced steers: joystickPosition holds the joystick's direction
/// on the ground plane (x, 0, y), magnitude 0 to 1, and zero while the joystick is released.
/// It keeps the camera at its offset from the local player when first found, moved ahead along
/// joystickPosition by leadDistance.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public Vector3 joystickPosition;

    public float leadDistance = 3f;

    Transform player;
    Vector3 offset;
    bool offsetSet;

    void LateUpdate()
    {
        if (player == null || !player.gameObject.activeInHierarchy)
        {
            PlayerController localPlayer = PlayerController.FindLocalPlayer();
            player = localPlayer != null ? localPlayer.transform : null;
        }

        if (player == null)
        {
            return;
        }

        if (!offsetSet)
        {
            offset = transform.position - player.position;
            offsetSet = true;
        }

        transform.position = player.position + offset + joystickPosition * leadDistance;
    }
}
