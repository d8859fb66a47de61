/*
 * Collects the settings for a new room (name, password, map, mode and player count) from UI
 * controls. Name, password, map and mode are remembered in PlayerPrefs, and all five are handed to
 * NetworkLauncher.CreateRoom. Start restores saved values into each assigned control, wires change
 * handlers, localises the map labels and sizes the player slider from the mode. A mode change
 * re-caps the slider through SetMaxPlayersCount. Map and mode are sent as their dropdown index in
 * string form.
 */
using UnityEngine;
using Photon;
using UnityEngine.UI;

public class MultiplayerUIServerCreate : MonoBehaviour
{
    public InputField serverNameInputField;
    public InputField serverPasswordInputField;
    public Slider playerCountSlider;
    public Text playerCountText;
    public Dropdown serverMapDropdown;
    public Dropdown serverModeDropdown;
    
    /// <summary>
    /// The serialized values act as defaults until a saved pref or a user edit replaces them.
    /// </summary>
    [SerializeField]
    string serverName;
    [SerializeField]
    string serverPassword;
    [SerializeField]
    int serverMapSelectedId;
    [SerializeField]
    int serverModeSelectedId;
    [SerializeField]
    int playerCount;

    [SerializeField]
    int sceneName;

    int maxPlayerCount;

    NetworkLauncher networkLauncher;

    /// <summary>
    /// These are the PlayerPrefs keys; renaming one makes previously saved values unreachable.
    /// </summary>
    static string serverNamePrefKey = "ServerName";
    static string serverPasswordPrefKey = "ServerPassword";
    static string serverMapPrefKey = "ServerMap";
    static string serverModePrefKey = "ServerMode";

    void Start()
    {
        if(serverNameInputField != null)
        {
            // Without a saved key the field keeps its own text, while serverName keeps its
            // serialized value.
            if (PlayerPrefs.HasKey(serverNamePrefKey))
            {
                serverName = PlayerPrefs.GetString(serverNamePrefKey);
                serverNameInputField.text = serverName;
            }

            // Assigning a new event replaces any end-edit listeners set on the field elsewhere.
            InputField.SubmitEvent onSubmitEvent = new InputField.SubmitEvent();
            onSubmitEvent.AddListener(SetServerName);
            serverNameInputField.onEndEdit = onSubmitEvent;
        }

        if (serverPasswordInputField != null)
        {
            if (PlayerPrefs.HasKey(serverPasswordPrefKey))
            {
                serverPassword = PlayerPrefs.GetString(serverPasswordPrefKey);
                serverPasswordInputField.text = serverPassword;
            }

            InputField.SubmitEvent onSubmitEvent = new InputField.SubmitEvent();
            onSubmitEvent.AddListener(SetServerPassword);
            serverPasswordInputField.onEndEdit = onSubmitEvent;
        }

        if (serverMapDropdown != null)
        {
            // This is registered before the value is assigned below, so if the restored index
            // differs from the dropdown's current one, the setter fires it and the same index is
            // saved again.
            serverMapDropdown.onValueChanged.AddListener(delegate
            {
                ServerMapDropdownValChange();
            });

            LocalisationManager.Initialise(serverMapDropdown.gameObject);

            // Example: a saved index of 12 with nine options falls back to 0.
            serverMapSelectedId = PlayerPrefs.GetInt(serverMapPrefKey, 0);
            if (serverMapSelectedId >= serverMapDropdown.options.Count) serverMapSelectedId = 0;

            // Labels are written by fixed index, so the dropdown needs at least nine options. The
            // caption is set directly below so it shows the translated label.
            serverMapDropdown.options[0].text = LocalisationManager.Translate("IslandText");
            serverMapDropdown.options[1].text = LocalisationManager.Translate("DesertText");
            serverMapDropdown.options[2].text = LocalisationManager.Translate("IcebergText");
            serverMapDropdown.options[3].text = LocalisationManager.Translate("MoonText");
            serverMapDropdown.options[4].text = LocalisationManager.Translate("LavaText");
            serverMapDropdown.options[5].text = LocalisationManager.Translate("BridgeText");
            serverMapDropdown.options[6].text = LocalisationManager.Translate("MarsText");
            serverMapDropdown.options[7].text =  LocalisationManager.Translate("TowerText");
            serverMapDropdown.options[8].text = LocalisationManager.Translate("MountainText");

            serverMapDropdown.value = serverMapSelectedId;
            serverMapDropdown.captionText.text = serverMapDropdown.options[serverMapSelectedId].text;

            // This is added after the value is restored, so only later changes trigger clickPlay.
            serverMapDropdown.onValueChanged.AddListener(delegate
            {
                ObjectFinder.GetMenuManager().clickPlay();
            });
        }

        if (serverModeDropdown != null)
        {
            serverModeDropdown.onValueChanged.AddListener(delegate
            {
                ServerModeDropdownValChange();
            });

            LocalisationManager.Initialise(serverModeDropdown.gameObject);

            serverModeSelectedId = PlayerPrefs.GetInt(serverModePrefKey, 0);
            if (serverModeSelectedId >= serverModeDropdown.options.Count) serverModeSelectedId = 0;

            serverModeDropdown.value = serverModeSelectedId;

            serverModeDropdown.onValueChanged.AddListener(delegate
            {
                ObjectFinder.GetMenuManager().clickPlay();
            });
        }

        // Only the mode restored above sets the cap. Example: mode 2 gives a maximum of 4 and a
        // starting count of 2, while mode 0 gives 8 and 4.
        if (playerCountSlider != null)
        {
            SetMaxPlayersCount();
            playerCountSlider.value = maxPlayerCount / 2;
            // Set directly too, so CreateRoom has a count even if the slider's change handler
            // never runs.
            playerCount = maxPlayerCount / 2;
        }

        // This is found only here, so CreateRoom depends on Start having run first.
        networkLauncher = FindObjectOfType<NetworkLauncher>();
    }

    public void CreateRoom()
    {        
        // Map and mode go out as index strings; for example, map 3 becomes "3".
        networkLauncher.CreateRoom(playerCount, serverPassword, serverName, serverMapSelectedId.ToString(), serverModeSelectedId.ToString());
    }

    public void SetServerName(string value)
    {
        serverName = value;
        // There is no Save here; the write persists on a later PlayerPrefs.Save, such as the one
        // in either dropdown handler, or on a normal application quit.
        PlayerPrefs.SetString(serverNamePrefKey, serverName);
        Debug.Log("Set server name: " + value);
    }

    public void SetServerPassword(string value)
    {
        serverPassword = value;
        PlayerPrefs.SetString(serverPasswordPrefKey, serverPassword);
        Debug.Log("Set server password");
    }
    
    public void ServerMapDropdownValChange()
    {
        serverMapSelectedId = serverMapDropdown.value;
        PlayerPrefs.SetInt(serverMapPrefKey, serverMapSelectedId);
        PlayerPrefs.Save();
    }

    public void ServerModeDropdownValChange()
    {
        serverModeSelectedId = serverModeDropdown.value;
        // The cap is recomputed before saving, so switching to a smaller mode clamps the slider.
        // For example, going from mode 0 to mode 2 with 7 selected drops the slider to 4.
        SetMaxPlayersCount();
        PlayerPrefs.SetInt(serverModePrefKey, serverModeSelectedId);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// playerCount follows the slider only through this method. The text shows the raw float, and
    /// the cast truncates, so 5.7 becomes 5.
    /// </summary>
    public void ServerPlayerCountChange()
    {
        playerCountText.text = playerCountSlider.value.ToString();
        playerCount = (int)playerCountSlider.value;
    }

    void SetMaxPlayersCount()
    {
        // Modes 2 and 3 cap at 4, and modes 0, 1 and 4 cap at 8. Any other index keeps the
        // previous cap, which is 0 before any listed mode was handled.
        switch(serverModeSelectedId)
        {
            case 0:
                maxPlayerCount = 8;
                break;
            case 1:
                maxPlayerCount = 8;
                break;
            case 2:
                maxPlayerCount = 4;
                break;
            case 3:
                maxPlayerCount = 4;
                break;
            case 4:
                maxPlayerCount = 8;
                break;
            default:
                break;
        }

        playerCountSlider.maxValue = maxPlayerCount;

        if (playerCountSlider.value > maxPlayerCount)
        {
            playerCountSlider.value = maxPlayerCount;
        }
    }
}
