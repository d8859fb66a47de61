// Stand-in for Photon PUN classic 1.x (RoomOptions, RoomInfo, Room, TypedLobby): rooms of the in-process server.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomOptions
{
    /// <summary>0 means no limit.</summary>
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
    public Hashtable CustomRoomProperties;
    /// <summary>The keys of CustomRoomProperties that the lobby's room list shows.</summary>
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

/// <summary>A room as the lobby's room list shows it: a copy made when the list was read.</summary>
public class RoomInfo
{
    public string Name { get; internal set; }
    public int PlayerCount { get; internal set; }
    /// <summary>0 means no limit.</summary>
    public byte MaxPlayers { get; internal set; }
    public bool IsOpen { get; internal set; }
    public bool IsVisible { get; internal set; }
    /// <summary>In the lobby's list: only the keys named in CustomRoomPropertiesForLobby.</summary>
    public Hashtable CustomProperties { get; internal set; }
}

/// <summary>The room this client is in: the server's own record, with all its properties.</summary>
public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    readonly string[] propertiesListedInLobby;

    internal Room(string roomName, RoomOptions options)
    {
        Name = roomName;
        MaxPlayers = options.MaxPlayers;
        IsOpen = options.IsOpen;
        IsVisible = options.IsVisible;
        CustomProperties = new Hashtable();
        if (options.CustomRoomProperties != null)
        {
            foreach (KeyValuePair<object, object> pair in options.CustomRoomProperties)
            {
                if (pair.Value != null)
                {
                    CustomProperties[pair.Key] = pair.Value;
                }
            }
        }
        propertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
    }

    internal void AddPlayer(PhotonPlayer player)
    {
        players.Add(player);
        PlayerCount = players.Count;
    }

    internal void RemovePlayer(PhotonPlayer player)
    {
        players.Remove(player);
        PlayerCount = players.Count;
    }

    /// <summary>The entry of the lobby's room list for this room.</summary>
    internal RoomInfo ListedInfo()
    {
        RoomInfo info = new RoomInfo();
        info.Name = Name;
        info.PlayerCount = PlayerCount;
        info.MaxPlayers = MaxPlayers;
        info.IsOpen = IsOpen;
        info.IsVisible = IsVisible;
        info.CustomProperties = new Hashtable();
        foreach (string key in propertiesListedInLobby)
        {
            if (CustomProperties.ContainsKey(key))
            {
                info.CustomProperties[key] = CustomProperties[key];
            }
        }
        return info;
    }
}
