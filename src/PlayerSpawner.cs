using System.Collections.Generic;
using Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game scene's network side: knows the mode and the local player's ids, spawns the local
/// player, switches its team, relays chat messages, keeps one score counter per player in the
/// room, and leaves to the menu when the connection drops.
/// </summary>
public class PlayerSpawner : PunBehaviour
{
    /// <summary>
    /// Numbered as the mode ids of the create-room screen (RoomPropsDecoder.GetModeType).
    /// </summary>
    public enum GameMode
    {
        TeamDeathmatch = 0,
        Deathmatch = 1,
        Defence = 2,
        CoopAssault = 3,
        TeamAssault = 4,
        FreeForAll = 5,
        Single = 6,
        Demo = 7,
        Training = 8,
        Survive = 11
    }

    /// <summary>
    /// The mode of an offline game; online the room's mode property is used.
    /// </summary>
    public GameMode gameMode = GameMode.Training;
    public GameObject playerPrefab;
    /// <summary>
    /// Where the local player appears; without one, the scene's "PlayerSpawnPosPVE", else this
    /// object.
    /// </summary>
    public Transform spawnPoint;

    /// <summary>
    /// The key of the anti-cheat copies of health and ammo; new for every run of the game.
    /// </summary>
    public static readonly string sessionId = System.Guid.NewGuid().ToString("N");

    private static GameMode myGameMode;
    private static int teamId;

    public delegate void PlayerTeamChange(int teamId);
    public static event PlayerTeamChange OnPlayerTeamChange;

    private GameObject localPlayer;
    private bool localGame;

    public static GameMode MyGameMode { get { return myGameMode; } }

    /// <summary>
    /// The local player's team. In Deathmatch and FreeForAll it is the player's own id.
    /// </summary>
    public static int TeamId { get { return teamId; } }

    public static int PlayerId { get { return PhotonNetwork.player.ID; } }

    public static bool TeamBasedGameMode
    {
        get { return myGameMode == GameMode.TeamDeathmatch || myGameMode == GameMode.TeamAssault; }
    }

    public static bool PvpGameMode
    {
        get
        {
            return myGameMode == GameMode.TeamDeathmatch || myGameMode == GameMode.Deathmatch ||
                   myGameMode == GameMode.FreeForAll || myGameMode == GameMode.TeamAssault;
        }
    }

    public bool LocalGame { get { return localGame; } }

    void Awake()
    {
        // A game scene entered without a room is a local game: offline mode gives it its room.
        if (!PhotonNetwork.inRoom)
        {
            PhotonNetwork.offlineMode = true;
        }
        localGame = PhotonNetwork.offlineMode;

        myGameMode = gameMode;
        if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties.ContainsKey(NetworkLauncher.ModeKey))
        {
            myGameMode = RoomPropsDecoder.GetModeType((string)PhotonNetwork.room.CustomProperties[NetworkLauncher.ModeKey]);
        }

        NetworkScoreCounter.NetworkScoreCounters.Clear();
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            AddCounter(player);
        }

        if (myGameMode == GameMode.Deathmatch || myGameMode == GameMode.FreeForAll)
        {
            teamId = PlayerId;
        }
        else if (TeamBasedGameMode)
        {
            // Joins the team with fewer players, red on a tie.
            teamId = CountTeam(1) < CountTeam(0) ? 1 : 0;
        }
        else
        {
            teamId = 0;
        }

        NetworkScoreCounter myCounter = NetworkScoreCounter.GetCounter(PlayerId);
        if (myCounter != null)
        {
            myCounter.teamId = teamId;
        }
    }

    /// <summary>
    /// Network-instantiates the local player at the spawn point and sets it up as the local player.
    /// </summary>
    public void PlayerSpawn()
    {
        Transform point = spawnPoint;
        if (point == null)
        {
            GameObject pveSpawn = GameObject.Find("PlayerSpawnPosPVE");
            point = pveSpawn != null ? pveSpawn.transform : transform;
        }

        localPlayer = PhotonNetwork.Instantiate(playerPrefab.name, point.position, point.rotation, 0);

        NetworkAgent na = localPlayer.GetComponent<NetworkAgent>();
        // The same key MaterialCollectionManager reads for the chosen material set.
        na.MaterialId = PlayerPrefs.GetInt("ActivePlayerMatSet", 0);
        na.SetCharacter(PlayerId, teamId);

        WeaponManager weaponManager = localPlayer.GetComponent<WeaponManager>();
        if (weaponManager != null)
        {
            weaponManager.InitializePlayerWeaponManager(true, false);
        }
        AbilitiesManager abilitiesManager = localPlayer.GetComponent<AbilitiesManager>();
        if (abilitiesManager != null)
        {
            abilitiesManager.InitializeLocal();
        }

        NetworkScoreCounter myCounter = NetworkScoreCounter.GetCounter(PlayerId);
        if (myCounter != null)
        {
            myCounter.level = ExperienceVisualizer.GetLevel(CrystalsManager.GetExperienceCount());
        }
    }

    /// <summary>
    /// Moves the local player to the other team, in team modes only, when its team has at least
    /// threshold more players than the other one.
    /// </summary>
    public void TeamSwitch(int threshold)
    {
        if (!TeamBasedGameMode)
        {
            return;
        }
        int otherTeamId = teamId == 0 ? 1 : 0;
        if (CountTeam(teamId) - CountTeam(otherTeamId) < threshold)
        {
            return;
        }

        teamId = otherTeamId;
        NetworkScoreCounter myCounter = NetworkScoreCounter.GetCounter(PlayerId);
        if (myCounter != null)
        {
            myCounter.teamId = teamId;
        }
        if (localPlayer != null)
        {
            localPlayer.GetComponent<NetworkAgent>().SetCharacter(PlayerId, teamId);
        }
        if (OnPlayerTeamChange != null)
        {
            OnPlayerTeamChange(teamId);
        }
    }

    public void RestartGame()
    {
        if (PhotonNetwork.isMasterClient)
        {
            PhotonNetwork.LoadLevel(SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// Sends a chat message of this type from the local player, to everyone or only to the others.
    /// </summary>
    public void SendChatRPC(int messageType, bool othersOnly)
    {
        if (photonView != null)
        {
            photonView.RPC("ChatRPC", othersOnly ? PhotonTargets.Others : PhotonTargets.All, PlayerId, teamId, messageType);
        }
        else if (!othersOnly)
        {
            ChatRPC(PlayerId, teamId, messageType);
        }
    }

    [PunRPC]
    void ChatRPC(int senderId, int senderTeamId, int messageType)
    {
        NetworkMsgVisualizer.ShowChatMessage(senderId, senderTeamId, messageType);
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        AddCounter(newPlayer);
    }

    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        NetworkScoreCounter counter = NetworkScoreCounter.GetCounter(otherPlayer.ID);
        if (counter != null)
        {
            Destroy(counter.gameObject);
        }
    }

    public override void OnDisconnectedFromPhoton()
    {
        GameManager gameManager = ObjectFinder.GetGameManager();
        if (gameManager != null)
        {
            gameManager.ExitOnDisconnect(LocalGame, false);
        }
    }

    void AddCounter(PhotonPlayer player)
    {
        GameObject go = new GameObject("ScoreCounter" + player.ID);
        go.transform.SetParent(transform);
        NetworkScoreCounter counter = go.AddComponent<NetworkScoreCounter>();
        counter.playerId = player.ID;
        counter.playerName = player.NickName;
        // Deathmatch players are their own team; team players are placed when their character is.
        counter.teamId = myGameMode == GameMode.Deathmatch || myGameMode == GameMode.FreeForAll ? player.ID : -1;
    }

    int CountTeam(int _teamId)
    {
        int count = 0;
        foreach (NetworkScoreCounter counter in NetworkScoreCounter.NetworkScoreCounters)
        {
            if (counter.teamId == _teamId)
            {
                count++;
            }
        }
        return count;
    }
}
