// Stand-in for Photon PUN classic 1.x (PhotonTransformView): keeps the values it is given; nothing is sent from here.
using UnityEngine;

public class PhotonTransformView : MonoBehaviour
{
    Vector3 synchronizedSpeed;
    float synchronizedTurnSpeed;

    public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
    {
        synchronizedSpeed = speed;
        synchronizedTurnSpeed = turnSpeed;
    }
}
