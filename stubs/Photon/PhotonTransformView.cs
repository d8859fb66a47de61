// Stand-in for Photon PUN classic 1.x (PhotonTransformView): takes the values it is given; nothing is sent from here.
using UnityEngine;

public class PhotonTransformView : MonoBehaviour
{
    public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
    {
    }
}
