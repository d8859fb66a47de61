using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// The menu's link to the game server: connects and joins the lobby, creates rooms with the
/// settings of the create screen, and joins the room picked in the server list. Once in a room,
/// the master loads the room's map scene.
/// </summary>
public class NetworkLauncher : Photon.PunBehaviour
{
    /// <summary>
    /// Keys of the room properties, all listed in the lobby. Map and mode are numeric strings that
    /// RoomPropsDecoder reads; the frag limit is an int, under the key FragCountHandler saves it by.
    /// </summary>
    public const string RoomNameKey = "RoomName";
    public const string PasswordKey = "Password";
    public const string MapKey = "Map";
    public const string ModeKey = "Mode";
    public const string VersionKey = "Version";
    public const string FragLimitKey = "FragLimit";

    /// <summary>
    /// Rooms made by another game version are listed greyed out and cannot be joined.
    /// </summary>
    public string gameVersion = "1.0";

    string selectedRoomName;

    public void Connect()
    {
        // Other clients in the room follow the scene the master loads.
        PhotonNetwork.automaticallySyncScene = true;

        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.ConnectUsingSettings(gameVersion);
        }
    }

    /// <summary>
    /// The player count is capped by the mode's limit (DNSChecker). The name and password may be
    /// null when they were never entered; an empty password leaves the room open.
    /// </summary>
    public void CreateRoom(int players, string password, string roomName, string mapId, string modeId)
    {
        Hashtable roomProperties = new Hashtable();
        roomProperties[RoomNameKey] = roomName;
        roomProperties[PasswordKey] = password;
        roomProperties[MapKey] = mapId;
        roomProperties[ModeKey] = modeId;
        roomProperties[VersionKey] = gameVersion;
        roomProperties[FragLimitKey] = PlayerPrefs.GetInt(FragLimitKey);

        RoomOptions roomOptions = new RoomOptions();
        roomOptions.MaxPlayers = (byte)Mathf.Clamp(players, 1, DNSChecker.CheckDNS(int.Parse(modeId)));
        roomOptions.IsVisible = true;
        roomOptions.IsOpen = true;
        roomOptions.CustomRoomProperties = roomProperties;
        roomOptions.CustomRoomPropertiesForLobby = new string[] { RoomNameKey, PasswordKey, MapKey, ModeKey, VersionKey, FragLimitKey };

        // The custom name is only shown; a null room name lets the server make a unique one.
        PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    }

    /// <summary>
    /// Remembers the room that JoinRoomWithPassword joins.
    /// </summary>
    public void SelectRoom(string roomName)
    {
        selectedRoomName = roomName;
    }

    /// <summary>
    /// Joins the room picked in the server list; its password has been checked by then.
    /// </summary>
    public void JoinRoomWithPassword()
    {
        PhotonNetwork.JoinRoom(selectedRoomName);
    }

    public override void OnConnectedToMaster()
    {
        // The room list is only sent inside the lobby.
        PhotonNetwork.JoinLobby();
    }

    public override void OnReceivedRoomListUpdate()
    {
        // Refreshes the list only while the server browser is shown.
        ServerListUI serverListUI = FindObjectOfType<ServerListUI>();
        if (serverListUI != null)
        {
            serverListUI.PopulateServerList();
        }
    }

    public override void OnJoinedRoom()
    {
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.LoadLevel(RoomPropsDecoder.GetSceneName((string)PhotonNetwork.room.CustomProperties[MapKey]));
        }
    }
}
