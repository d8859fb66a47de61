using UnityEngine;

/// <summary>
/// Carries the owner's movement speed to the remote copies, so every copy knows how fast the
/// character moves.
/// </summary>
public class NetworkTransformAgent : MonoBehaviour, IPunObservable
{
    private Vector3 speed;
    private float turnSpeed;

    /// <summary>
    /// The length of the last movement speed, in units per second.
    /// </summary>
    public float LinearMovingSpeed
    {
        get { return speed.magnitude; }
    }

    public void SetSynchronizedValues(Vector3 _speed, float _turnSpeed)
    {
        speed = _speed;
        turnSpeed = _turnSpeed;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(speed);
            stream.SendNext(turnSpeed);
        }
        else
        {
            speed = (Vector3)stream.ReceiveNext();
            turnSpeed = (float)stream.ReceiveNext();
        }
    }
}
