/*
 * Keeps this object's rotation following the yaw of the first transform named "WeaponPlatform" in
 * its root hierarchy.
 */
using UnityEngine;
 
public class FreezeRotation : MonoBehaviour
{
    Quaternion rotation;
 
    Transform weaponPlatform;
    Transform myTransform;
 
    void OnEnable()
    {
        // Passing true includes inactive children.
        Transform[] transforms = gameObject.transform.root.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in transforms)
        {
            if (t.name == "WeaponPlatform")
            {
                weaponPlatform = t;
                break;
            }
        }
        rotation = weaponPlatform.rotation;
        myTransform = this.transform;
    }
 
    /// <summary>
    /// LateUpdate runs after the platform has moved this frame.
    /// </summary>
    void LateUpdate()
    {
        rotation = weaponPlatform.rotation;
        // Only the y and w quaternion components are copied from the platform.
        rotation.x = 0;
        rotation.z = 0;
        myTransform.rotation = rotation;        
    }
}
