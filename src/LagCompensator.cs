/*
 * Smooths a networked object's motion with Photon. The owner predicts a position ahead of its
 * transform from velocity, time since the last send and ping, then sends that position with its
 * rotation and velocity. Remote copies receive these values and push the position further by
 * velocity times the gap between packets. Each frame, remote copies ease toward the received
 * values.
 */
using Photon;
using UnityEngine;
public class LagCompensator : Photon.PunBehaviour, IPunObservable
{
    public float velocityPredictionValue;
    public float movementSmoothCoeff = 5f;
    public float rotationSmoothCoeff = 5f;
    private UnityEngine.Transform myTransform;
    private float currentDistance;
    private UnityEngine.Quaternion realRotation = UnityEngine.Quaternion.identity;
    private UnityEngine.Vector3 prevPosition;
    private UnityEngine.Vector3 realPosition;
    private PhotonView myPhotonView;
    public UnityEngine.Vector3 myVelocity;
    private double m_LastSerializeTime;
    private float timePassed;
    private float serverPing;
    private float syncTime;
    private float syncDelay;
    private float lastSynchronizationTime;
    private void Awake()
    {
        myTransform = GetComponent<UnityEngine.Transform>();
        myPhotonView = GetComponent<PhotonView>();
    }
    private void Update()
    {
        if (!myPhotonView.isMine)
        {
            // The Lerp factor is coefficient times frame time: at 5 and 0.02 s the object closes
            // 10% of the gap each frame, and a product above 1 is clamped, so it snaps.
            myTransform.position = UnityEngine.Vector3.Lerp(myTransform.position, realPosition, movementSmoothCoeff * UnityEngine.Time.deltaTime);
            myTransform.rotation = UnityEngine.Quaternion.Lerp(myTransform.rotation, realRotation, rotationSmoothCoeff * UnityEngine.Time.deltaTime);
        }
        else
        {
            // Before the first send there is no last send to measure from.
            timePassed = m_LastSerializeTime > 0 ? (float)(PhotonNetwork.time - m_LastSerializeTime) : 0f;
            // GetPing gives milliseconds, so it is converted to seconds before being added to
            // timePassed.
            serverPing = PhotonNetwork.GetPing() / 1000.0f;
            timePassed += serverPing;
            // Example: velocity (2,0,0), 0.05 s since the last send and 0.1 s ping give 0.15 s,
            // times 4 puts realPosition 1.2 units ahead.
            realPosition = myTransform.position + myVelocity * timePassed * 4;
        }
    }
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // This is set on both send and receive; on the owner it marks the send that Update
        // measures from.
        m_LastSerializeTime = PhotonNetwork.time;
        // Values are read back in the order written (position, rotation, velocity), so both
        // branches must change together.
        if (stream.isWriting)
        {
            //We own this player: send the others our data
            stream.SendNext(realPosition);
            stream.SendNext(myTransform.rotation);
            stream.SendNext(myVelocity);
        }
        else
        {
            //Network player, receive data
            realPosition = (UnityEngine.Vector3)stream.ReceiveNext();
            realRotation = (UnityEngine.Quaternion)stream.ReceiveNext();
            myVelocity = (UnityEngine.Vector3)stream.ReceiveNext();
            syncTime = 0f;
            // The first packet has no earlier one, so it gets no gap.
            syncDelay = lastSynchronizationTime > 0f ? (UnityEngine.Time.time - lastSynchronizationTime) : 0f;
            lastSynchronizationTime = UnityEngine.Time.time;
            // Example: prediction value 1, speed 3 and a 0.2 s gap move the target 0.6 units along
            // the velocity.
            realPosition += myVelocity * velocityPredictionValue * syncDelay;
        }
    }
}
