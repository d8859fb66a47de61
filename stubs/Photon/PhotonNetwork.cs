// Stand-in for Photon PUN classic 1.x (PhotonNetwork) and the game server it talks to: the server is a list of rooms
// kept in this process, this process is its only client, and every answer arrives at once as a callback.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    // Photon's error codes, passed to the failure callbacks as { (short)code, message }.
    const short GameIdAlreadyExists = 32766;
    const short GameFull = 32765;
    const short GameClosed = 32764;
    const short GameDoesNotExist = 32758;

    // The rooms of the in-process server (the offline room is not one of them).
    static readonly List<Room> serverRooms = new List<Room>();
    static bool offline;
    static bool connectedOnline;
    static int lastViewId;

    public static bool automaticallySyncScene { get; set; }

    /// <summary>This client's player; its ID is 1 in a room and -1 outside one.</summary>
    public static PhotonPlayer player { get; } = new PhotonPlayer(-1, "");

    public static Room room { get; private set; }
    public static bool insideLobby { get; private set; }

    public static bool inRoom
    {
        get { return room != null; }
    }

    public static bool connected
    {
        get { return offline || connectedOnline; }
    }

    /// <summary>This process is the only client, so it is the master of any room it is in, and always offline.</summary>
    public static bool isMasterClient
    {
        get { return offline || inRoom; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return inRoom ? room.players.ToArray() : new PhotonPlayer[0]; }
    }

    public static string playerName
    {
        get { return player.NickName; }
        set { player.NickName = value; }
    }

    public static double time
    {
        get { return Time.time; }
    }

    /// <summary>
    /// Setting true leaves any connection and puts this client in the one local offline room, as its only player and
    /// master (player ID 1). Setting false leaves it and ends in the disconnected state. No callback is sent.
    /// </summary>
    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
            {
                return;
            }
            LeaveCurrentRoom();
            insideLobby = false;
            connectedOnline = false;
            offline = value;
            if (offline)
            {
                EnterRoom(new Room("offline room", new RoomOptions()));
            }
        }
    }

    /// <summary>The server runs in this process.</summary>
    public static int GetPing()
    {
        return 0;
    }

    /// <summary>Connects to the in-process server (ending offline mode first): OnConnectedToMaster.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (offline)
        {
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
            offlineMode = false;
        }
        if (connectedOnline)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while disconnected.");
            return false;
        }
        connectedOnline = true;
        Send(pb => pb.OnConnectedToMaster());
        return true;
    }

    /// <summary>On the server and outside a room: OnJoinedLobby, then OnReceivedRoomListUpdate.</summary>
    public static bool JoinLobby()
    {
        if (!connectedOnline || inRoom)
        {
            Debug.LogError("JoinLobby() failed. Client is not connected to the master server.");
            return false;
        }
        insideLobby = true;
        Send(pb => pb.OnJoinedLobby());
        Send(pb => pb.OnReceivedRoomListUpdate());
        return true;
    }

    /// <summary>The visible rooms of the server, as the lobby lists them; empty outside the lobby.</summary>
    public static RoomInfo[] GetRoomList()
    {
        List<RoomInfo> list = new List<RoomInfo>();
        if (insideLobby)
        {
            foreach (Room serverRoom in serverRooms)
            {
                if (serverRoom.IsVisible)
                {
                    list.Add(serverRoom.ListedInfo());
                }
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Adds the room to the server and joins it as master: OnCreatedRoom, then OnJoinedRoom. A name already in use
    /// gives OnPhotonCreateRoomFailed. Offline, it makes the offline room with that name.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (roomOptions == null)
        {
            roomOptions = new RoomOptions();
        }
        if (inRoom || !connected)
        {
            Debug.LogError("CreateRoom() failed. Client must be connected and not in a room.");
            return false;
        }
        if (offline)
        {
            EnterRoom(new Room(roomName ?? "offline room", roomOptions));
        }
        else
        {
            if (roomName == null)
            {
                roomName = System.Guid.NewGuid().ToString();
            }
            if (FindServerRoom(roomName) != null)
            {
                object[] codeAndMsg = { GameIdAlreadyExists, "A game with the specified id already exist." };
                Send(pb => pb.OnPhotonCreateRoomFailed(codeAndMsg));
                return true;
            }
            Room newRoom = new Room(roomName, roomOptions);
            serverRooms.Add(newRoom);
            EnterRoom(newRoom);
        }
        Send(pb => pb.OnCreatedRoom());
        Send(pb => pb.OnJoinedRoom());
        return true;
    }

    /// <summary>
    /// Joins the server's room of that name: OnJoinedRoom; unknown, closed or full: OnPhotonJoinRoomFailed.
    /// Offline, it makes the offline room with that name.
    /// </summary>
    public static bool JoinRoom(string roomName)
    {
        if (inRoom || !connected)
        {
            Debug.LogError("JoinRoom() failed. Client must be connected and not in a room.");
            return false;
        }
        if (offline)
        {
            EnterRoom(new Room(roomName, new RoomOptions()));
        }
        else
        {
            Room serverRoom = FindServerRoom(roomName);
            object[] codeAndMsg = null;
            if (serverRoom == null)
            {
                codeAndMsg = new object[] { GameDoesNotExist, "Game does not exist" };
            }
            else if (!serverRoom.IsOpen)
            {
                codeAndMsg = new object[] { GameClosed, "Game closed" };
            }
            else if (serverRoom.MaxPlayers > 0 && serverRoom.PlayerCount >= serverRoom.MaxPlayers)
            {
                codeAndMsg = new object[] { GameFull, "Game full" };
            }
            if (codeAndMsg != null)
            {
                Send(pb => pb.OnPhotonJoinRoomFailed(codeAndMsg));
                return true;
            }
            EnterRoom(serverRoom);
        }
        Send(pb => pb.OnJoinedRoom());
        return true;
    }

    /// <summary>Leaves the room (the server drops it once empty): OnLeftRoom.</summary>
    public static bool LeaveRoom()
    {
        if (!inRoom)
        {
            Debug.LogWarning("LeaveRoom() called while not in a room.");
            return false;
        }
        LeaveCurrentRoom();
        Send(pb => pb.OnLeftRoom());
        return true;
    }

    /// <summary>Leaves any room and the server, ends offline mode: OnDisconnectedFromPhoton. Nothing when not connected.</summary>
    public static void Disconnect()
    {
        if (!connected)
        {
            return;
        }
        LeaveCurrentRoom();
        insideLobby = false;
        connectedOnline = false;
        offline = false;
        Send(pb => pb.OnDisconnectedFromPhoton());
    }

    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    /// <summary>In a room: a clone of the prefab registered under that name, with a PhotonView owned by this player.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (!inRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }
        return InstantiateWithView(prefabName, position, rotation, player.ID);
    }

    /// <summary>Master client only (else null): a clone of the registered prefab with a PhotonView of the room, which the
    /// master controls.</summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient.");
            return null;
        }
        return InstantiateWithView(prefabName, position, rotation, 0);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo != null)
        {
            Object.Destroy(targetGo);
        }
    }

    /// <summary>
    /// For the host and tests only: puts on the server a room that another client made and opened for players. That
    /// client is not simulated, so the room lists no players and this client becomes its master when it joins. Like
    /// any room, it is dropped once this client has left it empty.
    /// </summary>
    public static void AddServerRoom(string roomName, RoomOptions roomOptions)
    {
        serverRooms.Add(new Room(roomName, roomOptions ?? new RoomOptions()));
        if (insideLobby)
        {
            Send(pb => pb.OnReceivedRoomListUpdate());
        }
    }

    static Room FindServerRoom(string roomName)
    {
        return serverRooms.Find(r => r.Name == roomName);
    }

    static void EnterRoom(Room newRoom)
    {
        insideLobby = false;
        room = newRoom;
        player.ID = 1;
        newRoom.AddPlayer(player);
    }

    static void LeaveCurrentRoom()
    {
        if (room == null)
        {
            return;
        }
        room.RemovePlayer(player);
        if (room.PlayerCount == 0)
        {
            serverRooms.Remove(room);
        }
        room = null;
        player.ID = -1;
    }

    static GameObject InstantiateWithView(string prefabName, Vector3 position, Quaternion rotation, int ownerId)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". No prefab is registered under that name.");
            return null;
        }
        PhotonView view = prefab.GetComponent<PhotonView>();
        if (view == null)
        {
            view = prefab.AddComponent<PhotonView>();
        }
        // The clone copies the prefab's view id and owner, so they are already set when its Awake runs; the prefab then
        // gets its own values back.
        int prefabViewId = view.viewID;
        int prefabOwnerId = view.ownerId;
        view.viewID = ++lastViewId;
        view.ownerId = ownerId;
        GameObject clone = Object.Instantiate(prefab, position, rotation);
        view.viewID = prefabViewId;
        view.ownerId = prefabOwnerId;
        return clone;
    }

    // Delivers a callback to every active PunBehaviour in the scene, skipping any that an earlier one destroyed.
    static void Send(System.Action<Photon.PunBehaviour> callback)
    {
        foreach (Object o in Object.FindObjectsOfType(typeof(Photon.PunBehaviour)))
        {
            Photon.PunBehaviour behaviour = (Photon.PunBehaviour)o;
            if (behaviour != null)
            {
                callback(behaviour);
            }
        }
    }
}
