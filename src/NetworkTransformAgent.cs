using UnityEngine;

/// <summary>
/// Carries the owner's movement speed to the remote copies, so every copy knows how fast the
/// character moves.
/// </summary>
public class NetworkTransformAgent : MonoBehaviour, IPunObservable
{
    /// <summary>
    /// The length of the last movement speed, in units per second.
    /// </summary>
    public float LinearMovingSpeed { get; private set; }

    /// <summary>
    /// No copy reads the turn speed, so only the speed's length is kept and sent.
    /// </summary>
    public void SetSynchronizedValues(Vector3 speed, float turnSpeed)
    {
        LinearMovingSpeed = speed.magnitude;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(LinearMovingSpeed);
        }
        else
        {
            LinearMovingSpeed = (float)stream.ReceiveNext();
        }
    }
}
