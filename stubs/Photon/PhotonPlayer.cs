// Stand-in for Photon PUN classic 1.x (PhotonPlayer): this process's own player, the only one there is.
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    /// <summary>The actor number in the room: 1 while in a room (this client is its first and only actor),
    /// -1 outside a room.</summary>
    public int ID { get; internal set; }

    public string NickName { get; set; }

    public Hashtable CustomProperties { get; private set; }

    public bool IsMasterClient
    {
        get { return this == PhotonNetwork.player && PhotonNetwork.isMasterClient; }
    }

    internal PhotonPlayer(int id, string nickName)
    {
        ID = id;
        NickName = nickName;
        CustomProperties = new Hashtable();
    }

    /// <summary>Merges the given properties into CustomProperties; a null value removes its key.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Room.Merge(CustomProperties, propertiesToSet);
    }
}
