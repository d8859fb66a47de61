// Stand-in for Photon PUN classic 1.x (Photon.PunBehaviour): a MonoBehaviour whose virtual methods PhotonNetwork calls
// back. Photon.MonoBehaviour is left out on purpose: it would clash with UnityEngine.MonoBehaviour.
namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnReceivedRoomListUpdate() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        /// <summary>codeAndMsg: { (short)error code, (string)message }.</summary>
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        /// <summary>codeAndMsg: { (short)error code, (string)message }.</summary>
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
    }
}
