/*
 * Tests for the multiplayer menu, run against an in-process Photon server. Lobby clears rooms left
 * on the server, builds the menu's managers, row prefab and screens by hand, and then connects the
 * launcher. OtherClientOpens places rooms on the server as another client would. Each test calls
 * Begin first, opens a screen and checks the rows, the joins, the loaded scene or the stored
 * preferences. The decoder and name tests at the end need no server.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static J13J19Scene;

public class J16_LobbyTests
{
    /// <summary>
    /// Rows are given these two colours so the tests can tell a dimmed row by its background colour
    /// alone; the yellow highlight differs from both.
    /// </summary>
    static readonly Color Base = Color.white, Inactive = Color.black;

    // The menu's multiplayer screens, connected to the lobby of the in-process server.
    static MultiplayerUIManager Lobby()
    {
        // Rooms that earlier tests left on the server.
        PhotonNetwork.ConnectUsingSettings("1.0");
        PhotonNetwork.JoinLobby();
        // The lobby session is disconnected once the listed rooms have been visited, so the
        // launcher's Connect at the end of this helper starts its own connection.
        foreach (RoomInfo room in PhotonNetwork.GetRoomList())
        {
            PhotonNetwork.JoinRoom(room.Name);
            PhotonNetwork.LeaveRoom();
        }
        PhotonNetwork.Disconnect();

        new GameObject("ObjectFinder").AddComponent<ObjectFinder>();
        new GameObject("MenuManager").AddComponent<MenuManager>();
        // The launcher is kept so that Connect is called only after every screen is wired.
        NetworkLauncher launcher = new GameObject("NetworkLauncher").AddComponent<NetworkLauncher>();

        // ServerListUI creates rows from this prefab, and each row field points at a named child
        // of the prefab.
        GameObject rowPrefab = Engine.CreatePrefab("ServerRow");
        ServerListElementUI row = rowPrefab.AddComponent<ServerListElementUI>();
        row.locakedCg = Ui<CanvasGroup>("Lock", rowPrefab.transform);
        row.customRoomNameText = Ui<Text>("Name", rowPrefab.transform);
        row.playersText = Ui<Text>("Players", rowPrefab.transform);
        row.mapText = Ui<Text>("Map", rowPrefab.transform);
        row.modeText = Ui<Text>("Mode", rowPrefab.transform);
        row.backgroundImage = Ui<Image>("Background", rowPrefab.transform);
        row.baseColor = Base;
        row.inactiveColor = Inactive;
        row.highlightedColor = Color.yellow;

        // The root is switched on only after every reference below is assigned, so the screens
        // start with their fields already set.
        GameObject ui = Off("MultiplayerUI");
        MultiplayerUIManager manager = ui.AddComponent<MultiplayerUIManager>();
        manager.multiplayerUiPanelMain = Ui<RectTransform>("Main", ui.transform).gameObject;
        ServerListUI list = Ui<ServerListUI>("ServerBrowser", ui.transform);
        list.serverListElementPrefab = rowPrefab;
        list.serverListParent = Ui<RectTransform>("Rows", list.transform);
        // The password check hangs off the UI root rather than the list. Its field gets a blue
        // Image so the wrong-password test can see the flash and the return to blue. It starts
        // hidden, and the password test expects it shown once a locked row is picked.
        list.passwordCheck = Ui<MultiplayerUIPasswordCheck>("PasswordCheck", ui.transform);
        list.passwordCheck.passwordInputField = Ui<InputField>("PasswordField", list.passwordCheck.transform);
        list.passwordCheck.passwordInputField.gameObject.AddComponent<Image>().color = Color.blue;
        list.passwordCheck.gameObject.SetActive(false);
        manager.serverListUi = list;
        manager.multiplayerUiPanelServerBrowser = list.gameObject;

        MultiplayerUIServerCreate create = Ui<MultiplayerUIServerCreate>("ServerCreate", ui.transform);
        create.serverNameInputField = Ui<InputField>("ServerName", create.transform);
        create.serverPasswordInputField = Ui<InputField>("ServerPassword", create.transform);
        create.playerCountSlider = Ui<Slider>("PlayerCount", create.transform);
        create.playerCountText = Ui<Text>("PlayerCountText", create.transform);
        // There are nine map and five mode placeholder options. Index 3 must exist for the saved
        // map and index 2 for the saved mode in the create test.
        create.serverMapDropdown = Choices("Map", create.transform, 9);
        create.serverModeDropdown = Choices("Mode", create.transform, 5);
        manager.multiplayerUiPanelServerCreate = create.gameObject;
        ui.SetActive(true);

        // Connecting last means the lobby's room list reaches a fully built menu.
        launcher.Connect();
        return manager;
    }

    /// <summary>
    /// Builds a dropdown with a caption and options "Option0" up to count minus one. Any caption
    /// such as "MOON" must therefore be written by the screen, not taken from an option.
    /// </summary>
    static Dropdown Choices(string name, Transform parent, int count)
    {
        Dropdown dropdown = Ui<Dropdown>(name, parent);
        dropdown.captionText = Ui<Text>("Label", dropdown.transform);
        for (int i = 0; i < count; i++)
        {
            dropdown.options.Add(new Dropdown.OptionData("Option" + i));
        }
        return dropdown;
    }

    // A room that another client of this game version (or another) made on the server: map 3, team deathmatch.
    static void OtherClientOpens(string roomId, string name, string password, string version)
    {
        RoomOptions options = new RoomOptions();
        // With no one joined, this limit shows as "0/8" on the row.
        options.MaxPlayers = 8;
        options.CustomRoomProperties = new Hashtable
        {
            { NetworkLauncher.RoomNameKey, name }, { NetworkLauncher.PasswordKey, password },
            { NetworkLauncher.MapKey, "3" }, { NetworkLauncher.ModeKey, "0" }, { NetworkLauncher.VersionKey, version }
        };
        // Only properties named here travel with the room into the lobby list, so the rows can
        // read the name, password, map, mode and version.
        options.CustomRoomPropertiesForLobby = new[] { NetworkLauncher.RoomNameKey, NetworkLauncher.PasswordKey, NetworkLauncher.MapKey, NetworkLauncher.ModeKey, NetworkLauncher.VersionKey };
        PhotonNetwork.AddServerRoom(roomId, options);
    }

    static ServerListElementUI[] Rows(MultiplayerUIManager lobby)
    {
        // GetComponentsInChildren returns only active rows, in hierarchy order, so the room opened
        // last is expected as the last row.
        return lobby.serverListUi.serverListParent.GetComponentsInChildren<ServerListElementUI>();
    }

    /// <summary>
    /// One open room of the same version shows one row. Map "3" is shown as "MOON" and mode "0" as
    /// "TEAM DEATHMATCH". Highlighting the row joins room-a and loads game_level3.
    /// </summary>
    [Fact]
    public void J16_PlayerPicksAnOpenRoomFromTheListAndPlaysItsMap()
    {
        Begin();
        MultiplayerUIManager lobby = Lobby();
        OtherClientOpens("room-a", "Alpha", "", "1.0");
        lobby.ActivateServerBrowserScreen();

        ServerListElementUI row = Assert.Single(Rows(lobby));
        Assert.Equal("Alpha", row.customRoomNameText.text);
        Assert.Equal("0/8", row.playersText.text);
        Assert.Equal("MOON", row.mapText.text);
        Assert.Equal("TEAM DEATHMATCH", row.modeText.text);

        row.SetHighlighted(true);
        Assert.Equal("room-a", PhotonNetwork.room.Name);
        Assert.Equal("game_level3", SceneManager.GetActiveScene().name);
        NoErrors();
    }

    /// <summary>
    /// Gamma opens only after the browser screen is showing, so one frame must be enough for the
    /// list to add it. The version "0.9" row is dimmed to Inactive. Only "secret" raises the lock;
    /// Gamma's null password counts as none. Highlighting the dimmed row joins nothing.
    /// </summary>
    [Fact]
    public void J16_ServerListShowsEachRoomDimsOtherVersionsAndLocksProtectedOnes()
    {
        Begin();
        MultiplayerUIManager lobby = Lobby();
        OtherClientOpens("room-a", "Alpha", "", "1.0");
        OtherClientOpens("room-b", "Beta", "secret", "1.0");
        lobby.ActivateServerBrowserScreen();
        OtherClientOpens("room-c", "Gamma", null, "0.9");
        Engine.Frame();

        ServerListElementUI[] rows = Rows(lobby);
        Assert.Equal(3, rows.Length);
        Assert.Equal("Gamma", rows[2].customRoomNameText.text);
        Assert.Equal(Base, rows[0].backgroundImage.color);
        Assert.Equal(Base, rows[1].backgroundImage.color);
        Assert.Equal(Inactive, rows[2].backgroundImage.color);
        Assert.Equal(0f, rows[0].locakedCg.alpha);
        Assert.Equal(1f, rows[1].locakedCg.alpha);
        Assert.Equal(0f, rows[2].locakedCg.alpha);

        rows[2].SetHighlighted(true);
        Assert.False(PhotonNetwork.inRoom);
    }

    [Fact]
    public void J16_WrongPasswordFlashesAndTheRightOneJoins()
    {
        Begin();
        MultiplayerUIManager lobby = Lobby();
        OtherClientOpens("room-b", "Beta", "secret", "1.0");
        lobby.ActivateServerBrowserScreen();
        Rows(lobby)[0].SetHighlighted(true);
        MultiplayerUIPasswordCheck check = lobby.serverListUi.passwordCheck;
        Image field = check.passwordInputField.GetComponent<Image>();
        Assert.True(check.gameObject.activeSelf);

        // onEndEdit passes the typed text as if the player had finished editing. The wrong guess
        // leaves the client outside the room and turns the field red.
        check.passwordInputField.onEndEdit.Invoke("guess");
        check.CheckPassword();
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(field.color.r > 0.9f && field.color.g < 0.1f);
        // After 0.6 s the flash has ended and the field is back to its own blue.
        Engine.Run(0.6f);
        Assert.Equal(Color.blue, field.color);

        check.passwordInputField.onEndEdit.Invoke("secret");
        check.CheckPassword();
        Assert.Equal("room-b", PhotonNetwork.room.Name);
    }

    /// <summary>
    /// The preferences are stored before the menu exists, so the create screen reads them when it
    /// is activated a frame later. The created room carries the map and mode as strings "3" and
    /// "2", but the frag limit as the integer 7.
    /// </summary>
    [Fact]
    public void J16_ServerCreateRestoresSavedSettingsAndCreatesTheRoomWithThem()
    {
        Begin();
        PlayerPrefs.SetString("ServerName", "Den");
        PlayerPrefs.SetString("ServerPassword", "pw");
        PlayerPrefs.SetInt("ServerMap", 3);
        PlayerPrefs.SetInt("ServerMode", 2);
        PlayerPrefs.SetInt("FragLimit", 7);
        MultiplayerUIManager lobby = Lobby();
        lobby.ActivateServerCreateScreen();
        Engine.Frame();
        MultiplayerUIServerCreate create = lobby.multiplayerUiPanelServerCreate.GetComponent<MultiplayerUIServerCreate>();
        Assert.Equal("Den", create.serverNameInputField.text);
        Assert.Equal("pw", create.serverPasswordInputField.text);
        Assert.Equal("MOON", create.serverMapDropdown.captionText.text);
        Assert.Equal(2, create.serverModeDropdown.value);

        create.CreateRoom();
        Hashtable properties = PhotonNetwork.room.CustomProperties;
        Assert.Equal("Den", properties[NetworkLauncher.RoomNameKey]);
        Assert.Equal("pw", properties[NetworkLauncher.PasswordKey]);
        Assert.Equal("3", properties[NetworkLauncher.MapKey]);
        Assert.Equal("2", properties[NetworkLauncher.ModeKey]);
        Assert.Equal(7, properties[NetworkLauncher.FragLimitKey]);
        Assert.Equal(2, PhotonNetwork.room.MaxPlayers);
        Assert.Equal("game_level3", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// A stored 80 is cut to 50 when the field is enabled, and written back to both PlayerPrefs and
    /// the field text. Each typed value then goes through SetFragsCount: "0" gives 1, "70" gives
    /// 50, "abc" and "" give 1, and "12" stays 12.
    /// </summary>
    [Fact]
    public void J16_FragLimitIsKeptBetween1And50AndNonNumbersGive1()
    {
        Begin();
        PlayerPrefs.SetInt("FragLimit", 80);
        GameObject go = Off("FragLimitField");
        InputField field = go.AddComponent<InputField>();
        FragCountHandler frags = go.AddComponent<FragCountHandler>();
        frags.fragCountText = Ui<Text>("Text", go.transform);
        go.SetActive(true);
        Assert.Equal("50", field.text);
        Assert.Equal(50, PlayerPrefs.GetInt("FragLimit"));

        string[] typed = { "0", "70", "abc", "", "12" };
        int[] kept = { 1, 50, 1, 1, 12 };
        for (int i = 0; i < typed.Length; i++)
        {
            frags.fragCountText.text = typed[i];
            frags.SetFragsCount();
            Assert.Equal(kept[i], PlayerPrefs.GetInt("FragLimit"));
            Assert.Equal(kept[i].ToString(), field.text);
        }
    }

    /// <summary>
    /// Mode codes are strings and are not contiguous: "11" gives SURVIVE, while "7" and "42" fall
    /// back to DEATHMATCH. Maps "0" and "8" are the two ends of the nine dropdown options.
    /// </summary>
    [Fact]
    public void J16_RoomPropertiesDecodeToModeAndMapNames()
    {
        Begin();
        string[] modes = { "0", "1", "2", "3", "4", "11", "7", "42" };
        string[] names = { "TEAM DEATHMATCH", "DEATHMATCH", "DEFENCE", "ASSAULT", "ASSAULT PVP", "SURVIVE", "DEATHMATCH", "DEATHMATCH" };
        for (int i = 0; i < modes.Length; i++)
        {
            Assert.Equal(names[i], RoomPropsDecoder.GetModeName(modes[i]));
        }
        Assert.Equal(PlayerSpawner.GameMode.CoopAssault, RoomPropsDecoder.GetModeType("3"));
        Assert.Equal("ISLAND", RoomPropsDecoder.GetMapName("0"));
        Assert.Equal("MOUNTAIN", RoomPropsDecoder.GetMapName("8"));
    }

    /// <summary>
    /// With no name given, one frame after the handler appears the network name is "Player". An
    /// empty name falls back to it again.
    /// </summary>
    [Fact]
    public void J16_EmptyPlayerNamePlaysAsPlayer()
    {
        Begin();
        PlayerNameHandler names = Ui<InputField>("PlayerName").gameObject.AddComponent<PlayerNameHandler>();
        Engine.Frame();
        Assert.Equal("Player", PhotonNetwork.playerName);

        names.SetPlayerName("Ann");
        Assert.Equal("Ann", PhotonNetwork.playerName);
        names.SetPlayerName("");
        Assert.Equal("Player", PhotonNetwork.playerName);
    }
}
