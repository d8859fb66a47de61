using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class PlayerNameHandler : MonoBehaviour
{
    private static string playerNamePrefKey = "PlayerName";

    void Start()
    {
        string defaultName = string.Empty;

        InputField _inputField = GetComponent<InputField>(); //<< PlayerName InputField

        if (_inputField != null)
        {
            // Only a saved key fills the field; otherwise it stays as set in the scene.
            if (PlayerPrefs.HasKey(playerNamePrefKey)) //Test if user saved a name
            {
                defaultName = PlayerPrefs.GetString(playerNamePrefKey); // Load saved user name
                _inputField.text = defaultName;
            }
        }

        // A saved empty name also ends up as "Player" on the network.
        if (defaultName == string.Empty) // No saved name, assigning default name
        {
            defaultName = "Player";
        }

        PhotonNetwork.playerName = defaultName; 
    }

    public void SetPlayerName(string value)
    {
        // Empty input maps to "Player" on the network, yet the empty string is still saved below,
        // so the field loads blank next time.
        if (value == string.Empty) // Name in InputField wasn't written, assigning default name
        {
            PhotonNetwork.playerName = "Player";
        }
        else
        {
            PhotonNetwork.playerName = value; // Cause name isn't empty in InputField we write it to PhotonNetwork.playerName 
        }

        Debug.Log("save text " + value);

        // Not flushed with PlayerPrefs.Save here, so it is written to disk only on a later save or
        // normal quit.
        PlayerPrefs.SetString(playerNamePrefKey, value);
    }
}
