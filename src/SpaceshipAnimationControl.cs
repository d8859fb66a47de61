/*
 * Rolls the ship's weapon platform each frame toward a bank angle taken from the networked aim
 * angle while the ship moves, and back to level when it does not.
 */
using UnityEngine;


public class SpaceshipAnimationControl : MonoBehaviour {

    NetworkAgent networkAgent;
    NetworkTransformAgent networkTransformAgent;
    PlayerController pc;

    Transform weaponPlatform;
    Vector3 wpLocalRot;

    float cross;
    float lookAngleHorizontal;
    float krengenAngleTemp;
    public float krengenAngleTempLerp;

    bool moving;

    float krengenSpeed = 10f;

    void OnEnable() {
        pc = GetComponent<PlayerController>();
        networkAgent = GetComponent<NetworkAgent>();
        networkTransformAgent = GetComponent<NetworkTransformAgent>();

        if (pc != null) {
            krengenSpeed = pc.PlayerSpeed;
        }

        // Searches everything under the root, inactive objects included; if several are named
        // WeaponPlatform, the last one found is used.
        foreach (Transform t in transform.root.GetComponentsInChildren<Transform>(true)) {
            switch (t.name) {
                case "WeaponPlatform": {
                    weaponPlatform = t;
                    break;
                    }
            }
        }


    }

    public void SetKrengen() {
        if (networkAgent == null) {
            return;
        }

        moving = networkTransformAgent.LinearMovingSpeed < 0.5 ? false : true;

        lookAngleHorizontal = networkAgent.WpRotAngle;
        // Target roll is -30 times the sine of the aim angle when speed is at least 0.5 (90
        // degrees gives -30, 30 gives -15), else 0; the lerp eases toward it at krengenSpeed,
        // which is PlayerSpeed if a PlayerController exists, otherwise 10.
        krengenAngleTemp = (moving == true) ? -30f * Mathf.Sin(Mathf.Deg2Rad * lookAngleHorizontal) : 0f;
        krengenAngleTempLerp = Mathf.Lerp(krengenAngleTempLerp, krengenAngleTemp, Time.deltaTime * krengenSpeed);

        wpLocalRot = weaponPlatform.localRotation.eulerAngles;
        weaponPlatform.localRotation = Quaternion.Euler(wpLocalRot.x, wpLocalRot.y, krengenAngleTempLerp);
    }


    void Update() {

        SetKrengen();
    }


}
