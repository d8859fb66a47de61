/*
 * Represents one row in the room list. SetServerListElement stores the room's name, version and
 * password and picks the base or inactive background depending on whether the versions match. It
 * also fills the text fields, decoding map and mode ids through RoomPropsDecoder. SetHighlighted
 * switches the background and, when highlighting, tells the owning list which row is selected, so
 * ServerListUI must be assigned before it is called.
 */
using UnityEngine.UI;
using UnityEngine;
 
public class ServerListElementUI : MonoBehaviour {
	
	private Color defaultColor;
	
	private ServerListUI serverListUI;

	[SerializeField] private string roomName;
	[SerializeField] private string version;
	[SerializeField] private bool versionIsOk;

	private string password;
	private bool isProtected;

	public CanvasGroup locakedCg;

	public Text customRoomNameText;
	public Text playersText;
	public Text mapText;
	public Text modeText;

	public Color baseColor;
	public Color inactiveColor;
	public Color highlightedColor;
	
	public Image backgroundImage;

	public string RoomName {
		get {
			return roomName;
		}
		set {
			roomName = value;
		}
	}

	public string Version {
		get {
			return version;
		}
		set {
			version = value;
		}
	}

	public string RoomPassword {
		get {
			return password;
		}
		set {
			password = value;
		}
	}

	public ServerListUI ServerListUI {
		set {
			serverListUI = value;
		}
	}

	public void SetServerListElement (bool gameVersionCoincides, string newRoomName, string newVersion, string newPassword, string newCustomRoomName, string newPlayers, string newMap, string newMode) {
		password = newPassword;
        // A null or empty password means the room is open; otherwise the lock canvas group is
        // shown through its alpha.
        isProtected = !string.IsNullOrEmpty(password);

		RoomName = newRoomName;
		Version = newVersion;
		
		// The chosen color is stored so that removing the highlight restores it.
		defaultColor = gameVersionCoincides ? baseColor : inactiveColor;
		backgroundImage.color = defaultColor;

		locakedCg.alpha = isProtected ? 1 : 0;

		customRoomNameText.text = newCustomRoomName;
		playersText.text = newPlayers;
		// newMap and newMode must be numeric strings, because the decoder parses them.
		mapText.text = RoomPropsDecoder.GetMapName(newMap);
		modeText.text = RoomPropsDecoder.GetModeName(newMode);
	}

	public void SetHighlighted (bool highlighted) {
		if (highlighted) {
			backgroundImage.color = highlightedColor;
			serverListUI.SetHighlighedElement(this);
		} else {
			backgroundImage.color = defaultColor;
		}
	}
}
