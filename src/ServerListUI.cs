using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The server browser: one row per room of the lobby's list. Picking a row joins its room, after
/// the password screen when the room has a password.
/// </summary>
public class ServerListUI : MonoBehaviour
{
    public GameObject serverListElementPrefab;
    public Transform serverListParent;
    public MultiplayerUIPasswordCheck passwordCheck;

    private List<ServerListElementUI> serverListElements = new List<ServerListElementUI>();
    private ServerListElementUI highlightedElement;
    private NetworkLauncher networkLauncher;

    /// <summary>
    /// Rebuilds the rows from PhotonNetwork.GetRoomList(); the old rows are removed.
    /// </summary>
    public void PopulateServerList()
    {
        FindNetworkLauncher();

        for (int i = 0; i < serverListElements.Count; i++)
        {
            Destroy(serverListElements[i].gameObject);
        }
        serverListElements.Clear();
        highlightedElement = null;

        RoomInfo[] rooms = PhotonNetwork.GetRoomList();
        for (int i = 0; i < rooms.Length; i++)
        {
            RoomInfo room = rooms[i];
            string version = (string)room.CustomProperties[NetworkLauncher.VersionKey];
            // A room without a limit shows its player count alone.
            string players = room.MaxPlayers > 0 ? room.PlayerCount + "/" + room.MaxPlayers : room.PlayerCount.ToString();

            GameObject row = Instantiate(serverListElementPrefab, serverListParent);
            ServerListElementUI element = row.GetComponent<ServerListElementUI>();
            element.ServerListUI = this;
            element.SetServerListElement(version == networkLauncher.gameVersion, room.Name, version,
                (string)room.CustomProperties[NetworkLauncher.PasswordKey],
                (string)room.CustomProperties[NetworkLauncher.RoomNameKey],
                players,
                (string)room.CustomProperties[NetworkLauncher.MapKey],
                (string)room.CustomProperties[NetworkLauncher.ModeKey]);
            serverListElements.Add(element);
        }
    }

    /// <summary>
    /// Called by a row when it is highlighted: the previous row is unhighlighted. A room of another
    /// game version is not joined; a protected one opens the password screen, an open one is
    /// joined at once.
    /// </summary>
    public void SetHighlighedElement(ServerListElementUI element)
    {
        FindNetworkLauncher();

        if (highlightedElement != null && highlightedElement != element)
        {
            highlightedElement.SetHighlighted(false);
        }
        highlightedElement = element;

        if (element.Version != networkLauncher.gameVersion)
        {
            Debug.Log("Room " + element.RoomName + " has game version " + element.Version);
            return;
        }

        networkLauncher.SelectRoom(element.RoomName);

        if (!string.IsNullOrEmpty(element.RoomPassword))
        {
            // Activation clears the stored password, so it is set afterwards.
            passwordCheck.ActivateScreen();
            passwordCheck.SetPassword(element.RoomPassword);
        }
        else
        {
            networkLauncher.JoinRoomWithPassword();
        }
    }

    void FindNetworkLauncher()
    {
        if (networkLauncher == null)
        {
            networkLauncher = FindObjectOfType<NetworkLauncher>();
        }
    }
}
