/*
 * Shows kill-feed and quick-chat rows by creating a prefab for each message and placing it first
 * in a UI panel, and runs the quick-chat button. The static wrappers at the end find the scene
 * instance on first use and cache it, so networking code can call them without holding a
 * reference. Both row types look up player nicknames by ID in PhotonNetwork.playerList, then pass
 * the names and a SenderType colour category to the row's KillMessage or ChatMessage component.
 * Sending a chat message locks the chat button for two seconds through a coroutine, and OnDisable
 * unlocks it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NetworkMsgVisualizer : MonoBehaviour
{
    public UISingleScreenBase chatWindowPanel;
    public Button chatButton;

    [Space(10)] public RectTransform killMessagePanelRegular;
    public RectTransform killMessagePanelPlayer;
    public GameObject killRowPrefabRegular;
    public GameObject killRowPrefabMyFrag;
    public GameObject killRowPrefabMeFragged;
    public GameObject chatMessagePrefab;

    /// <summary>
    /// Scratch fields shared by the Show methods instead of locals; each call overwrites the ones
    /// it uses, so their values between calls mean nothing.
    /// </summary>
    RectTransform messagePanel;
    GameObject killRowPrefab;
    GameObject msgRow;
    Transform msgRowTransform;
    KillMessage killMessage;
    ChatMessage chatMessage;
    PhotonPlayer[] players;
    PhotonPlayer player;

    CharacterStats characterStats;
    HealthSlider healthSlider;

    string killerName;
    string killedName;
    string senderName;

    SenderType killerType;
    SenderType senderType;

    /// <summary>
    /// Colour category handed to the row initializers; Neutral is only chosen for kills outside
    /// team modes.
    /// </summary>
    public enum SenderType
    {
        Neutral,
        Ally,
        Enemy
    }

    List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    SearchableCharacter searchableCharacter;

    Coroutine inactiveChatCor = null;
    float inactiveTime = 0;

    private void Awake()
    {
        // Replaces the empty list from the field initializer with the one held by CharacterStats.
        searchableCharacters = CharacterStats.searhableCharacters;
        chatButton.interactable = true;
    }

    public void ShowMessageTest()
    {
        ShowKillMessageInstance(0, 0, 0, KillMessage.KillMessageType.Regular);
    }

    public void ShowChatPanel(bool show)
    {
        if (chatWindowPanel != null)
        {
            if (show)
                chatWindowPanel.ActivateScreen();
            else
                chatWindowPanel.DeactivateScreen();
        }
    }

    public void SendChatMessage(int messageType)
    {
        ObjectFinder.GetPlayerSpawner().SendChatRPC(messageType, false);
        // The handle is kept so OnDisable can stop this coroutine.
        inactiveChatCor = StartCoroutine(InactiveChatButtonCor());
        ShowChatPanel(false);
    }

    IEnumerator InactiveChatButtonCor()
    {
        inactiveTime = 0;
        chatButton.interactable = false;
        // Adds up scaled frame time, so the lockout is two seconds of game time; while
        // Time.timeScale is zero the button stays disabled.
        while (inactiveTime < 2.0f)
        {
            inactiveTime += Time.deltaTime;
            yield return null;
        }
        chatButton.interactable = true;
    }

    public void ShowKillMessageInstance(int killerId, int killedId, int killedTeamId, KillMessage.KillMessageType killMessageType)
    {
        if (killMessageType == KillMessage.KillMessageType.Regular)
        {
            killRowPrefab = killRowPrefabRegular;
            messagePanel = killMessagePanelRegular;

            // The killer's category comes from the victim's team. For example, with local TeamId 1
            // and killedTeamId 1 a teammate died, so the killer is Enemy; with killedTeamId 2 the
            // killer is Ally.
            if (PlayerSpawner.TeamBasedGameMode)
            {
                if (killedTeamId == PlayerSpawner.TeamId)
                    killerType = SenderType.Enemy;
                else
                    killerType = SenderType.Ally;
            }
            else
            {
                killerType = SenderType.Neutral;
            }
        }
        else if (killMessageType == KillMessage.KillMessageType.MyFrag)
        {
            // Kills involving the local player go to their own panel. A type other than these
            // three leaves the prefab and panel from the previous call in place.
            killRowPrefab = killRowPrefabMyFrag;
            messagePanel = killMessagePanelPlayer;
            killerType = SenderType.Ally;
        }
        else if (killMessageType == KillMessage.KillMessageType.MeFragged)
        {
            killRowPrefab = killRowPrefabMeFragged;
            messagePanel = killMessagePanelPlayer;
            killerType = SenderType.Enemy;
        }

        msgRow = GameObject.Instantiate(killRowPrefab);

        msgRowTransform = msgRow.transform;
        msgRowTransform.SetParent(messagePanel);
        // SetParent keeps the world transform by default, which can change the local scale, so the
        // scale is reset to 1 after parenting.
        msgRowTransform.localScale = new Vector3(1, 1, 1);
        // Index 0 puts the newest row first in the panel's layout order.
        msgRowTransform.SetSiblingIndex(0);

        players = PhotonNetwork.playerList;
        killerName = null;
        killedName = null;

        // A name stays null when its ID is not in the list. Because of the else-if, only
        // killerName is set when killerId equals killedId.
        for (int i = 0; i < players.Length; i++)
        {
            player = players[i];
            if (player.ID == killerId)
                killerName = player.NickName;
            else if (player.ID == killedId)
                killedName = player.NickName;
        }

        killMessage = msgRow.GetComponent<KillMessage>();
        killMessage.Initialize(killerName, killedName, killerType);
    }

    public void ShowChatMessageInstance(int senderId, int senderTeamId, int messageType)
    {
        messagePanel = killMessagePanelRegular;

        // Types 7 and above reach every team. Lower types are dropped unless the sender is on the
        // local team.
        bool messageForAllTeams = messageType < 7 ? false : true;
        if (!messageForAllTeams && PlayerSpawner.TeamId != senderTeamId)
            return;

        // For example, sender team 2 with local team 1 and type 8 is shown as Enemy.
        senderType = senderTeamId == PlayerSpawner.TeamId ? SenderType.Ally : SenderType.Enemy;
        msgRow = GameObject.Instantiate(chatMessagePrefab);

        msgRowTransform = msgRow.transform;
        msgRowTransform.SetParent(messagePanel);
        msgRowTransform.localScale = new Vector3(1, 1, 1);
        msgRowTransform.SetSiblingIndex(0);

        chatMessage = msgRow.GetComponent<ChatMessage>();

        players = PhotonNetwork.playerList;
        senderName = null;
        for (int i = 0; i < players.Length; i++)
        {
            player = players[i];
            if (player.ID == senderId)
            {
                senderName = player.NickName + ":";
                break;
            }
        }

        // An unmatched sender ID falls back to the local player's nickname.
        if (senderName == null)
        {
            senderName = PhotonNetwork.player.NickName + ":";
        }

        chatMessage.Initialize(senderName, messageType, senderType);

        if (searchableCharacters.Count == 0)
            return;

        // Only the first player character with a matching ID is checked. A missing CharacterStats
        // or HealthSlider ends the search with no icon.
        for (int i = 0; i < searchableCharacters.Count; i++)
        {
            searchableCharacter = searchableCharacters[i];
            if (searchableCharacter.scIsPlayer && searchableCharacter.scPlayerId == senderId)
            {
                characterStats = searchableCharacter.csCharacterStats;
                if (characterStats != null)
                {
                    healthSlider = characterStats.HealthSlider;
                    if (healthSlider != null)
                    {
                        healthSlider.ShowChatMessageIcon(chatMessage.MessageSprite);
                    }
                }
                break;
            }
        }
    }

    void OnDisable()
    {
        if (inactiveChatCor != null)
            StopCoroutine(inactiveChatCor);

        // This also stops every other coroutine on this component. The button is re-enabled
        // because a stopped lockout never reaches its last line.
        StopAllCoroutines();
        chatButton.interactable = true;
    }

    /// <summary>
    /// FindObjectOfType returns only active objects, so the static wrappers throw
    /// NullReferenceException when no active instance exists.
    /// </summary>
    static NetworkMsgVisualizer _instance;
    public static NetworkMsgVisualizer instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (NetworkMsgVisualizer)FindObjectOfType(typeof(NetworkMsgVisualizer));
            }
            return _instance;
        }
    }

    public static void ShowKillMessage(int killerId, int killedId, int killedTeamId, KillMessage.KillMessageType killMessageType)
    {
        instance.ShowKillMessageInstance(killerId, killedId, killedTeamId, killMessageType);
    }

    public static void ShowChatMessage(int senderId, int senderTeamId, int messageType)
    {
        instance.ShowChatMessageInstance(senderId, senderTeamId, messageType);
    }

    public static void HideChatMenu()
    {
        instance.ShowChatPanel(false);
    }
}
