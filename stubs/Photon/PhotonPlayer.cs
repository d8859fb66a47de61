// Stand-in for Photon PUN classic 1.x (PhotonPlayer): this process's own player, the only one there is.
public class PhotonPlayer
{
    /// <summary>The actor number in the room: 1 while in a room (this client is its first and only actor),
    /// -1 outside a room.</summary>
    public int ID { get; internal set; }

    public string NickName { get; set; }

    internal PhotonPlayer(int id, string nickName)
    {
        ID = id;
        NickName = nickName;
    }
}
