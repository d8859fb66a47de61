/*
 * Checks how deaths and chat reach the message feed. Feed builds the HUD, a PlayerSpawner with a
 * PhotonView for ChatRPC, kill-row and chat-row prefabs with keys Chat0 to Chat7, and a
 * NetworkMsgVisualizer that is activated only once its fields are set. Neutral, ally and enemy
 * colours are white, green and red, so assertions compare against Color.green and Color.red
 * directly. Rows land in the player or regular panel with the newest at child 0, and the tests
 * expect them gone after about three seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static J13J19Scene;

public class J14_KillFeedAndChatTests
{
    // The message feed of the game scene, with a chat button and window, and the spawner that relays chat RPCs.
    static NetworkMsgVisualizer Feed(PlayerSpawner.GameMode mode)
    {
        PhotonNetwork.playerName = "Me";
        Hud();
        GameObject spawner = Off("PlayerSpawner");
        // The PhotonView lets ChatArrives send ChatRPC through this spawner.
        spawner.AddComponent<PhotonView>();
        spawner.AddComponent<PlayerSpawner>().gameMode = mode;
        spawner.SetActive(true);

        GameObject killRow = Engine.CreatePrefab("KillRow");
        killRow.AddComponent<CanvasGroup>();
        KillMessage kill = killRow.AddComponent<KillMessage>();
        kill.killerText = Ui<Text>("Killer", killRow.transform);
        kill.killedText = Ui<Text>("Killed", killRow.transform);
        GameObject chatRow = Engine.CreatePrefab("ChatRow");
        chatRow.AddComponent<CanvasGroup>();
        ChatMessage chat = chatRow.AddComponent<ChatMessage>();
        chat.senderText = Ui<Text>("Sender", chatRow.transform);
        chat.messageText = Ui<Text>("Message", chatRow.transform);
        chat.messageImage = Ui<Image>("Icon", chatRow.transform);
        // Index i pairs key "Chat" + i with a sprite, so message type 7 shows Chat7 and type 3
        // uses sprite 3.
        chat.messageKeys = new string[8];
        chat.messageSprites = new Sprite[8];
        for (int i = 0; i < 8; i++)
        {
            chat.messageKeys[i] = "Chat" + i;
            chat.messageSprites[i] = new Sprite();
        }
        kill.neutralColor = chat.neutralColor = Color.white;
        kill.allyColor = chat.allyColor = Color.green;
        kill.enemyColor = chat.enemyColor = Color.red;

        GameObject go = Off("NetworkMsgVisualizer");
        NetworkMsgVisualizer feed = go.AddComponent<NetworkMsgVisualizer>();
        feed.chatButton = Ui<Button>("ChatButton", go.transform);
        feed.chatWindowPanel = Ui<UISingleScreenBase>("ChatWindow", go.transform);
        feed.killMessagePanelRegular = Ui<RectTransform>("KillPanel", go.transform);
        feed.killMessagePanelPlayer = Ui<RectTransform>("PlayerKillPanel", go.transform);
        // One kill-row prefab serves all three kill kinds, so KillMessage can be read from either
        // panel.
        feed.killRowPrefabRegular = feed.killRowPrefabMyFrag = feed.killRowPrefabMeFragged = killRow;
        feed.chatMessagePrefab = chatRow;
        go.SetActive(true);
        return feed;
    }

    static void ChatArrives(int senderId, int senderTeamId, int messageType)
    {
        // PhotonTargets.All includes the sending client, so the local feed receives the message
        // too.
        Object.FindObjectOfType<PlayerSpawner>().photonView.RPC("ChatRPC", PhotonTargets.All, senderId, senderTeamId, messageType);
    }

    [Fact]
    public void J14_DeathAndChatReachTheFeed()
    {
        Begin();
        NetworkMsgVisualizer feed = Feed(PlayerSpawner.GameMode.Deathmatch);
        CharacterStats me = Character("Me", 0, true, null, Vector3.zero);
        // Player 1 on the local team, so the victim reads Me in ally green.
        me.GetComponent<NetworkAgent>().SetCharacter(1, PlayerSpawner.TeamId);

        // 500 damage from attacker 7 kills. No player 7 exists, so the killer text is empty and
        // red, in the player panel.
        me.TakeDamage(500f, Vector3.zero, Bullet.BulletType.Ballistic, 7);
        KillMessage kill = feed.killMessagePanelPlayer.GetComponentInChildren<KillMessage>();
        Assert.Equal("", kill.killerText.text);
        Assert.Equal(Color.red, kill.killerText.color);
        Assert.Equal("Me", kill.killedText.text);
        Assert.Equal(Color.green, kill.killedText.color);

        // Sending from the open chat window closes it and adds a row to the regular panel.
        feed.ShowChatPanel(true);
        feed.SendChatMessage(7);
        ChatMessage chat = feed.killMessagePanelRegular.GetComponentInChildren<ChatMessage>();
        Assert.Equal("Me:", chat.senderText.text);
        Assert.Equal(Color.green, chat.senderText.color);
        Assert.Equal("Chat7", chat.messageText.text);
        Assert.False(feed.chatWindowPanel.gameObject.activeSelf);

        // 3.1 seconds later both panels are empty.
        Engine.Run(3.1f);
        Assert.Equal(0, feed.killMessagePanelRegular.childCount + feed.killMessagePanelPlayer.childCount);
        NoErrors();
    }

    [Fact]
    public void J14_KillRowsColourFromTheLocalTeamSide()
    {
        Begin();
        NetworkMsgVisualizer feed = Feed(PlayerSpawner.GameMode.TeamDeathmatch);
        GameObject go = Off("NetworkKillMsgVisualizer");
        NetworkKillMsgVisualizer pooled = go.AddComponent<NetworkKillMsgVisualizer>();
        pooled.killMessagePanelRegular = Ui<RectTransform>("KillPanel", go.transform);
        pooled.killMessagePanelPlayer = Ui<RectTransform>("PlayerKillPanel", go.transform);
        pooled.killRowPrefabRegular = pooled.killRowPrefabMyFrag = pooled.killRowPrefabMeFragged = feed.killRowPrefabRegular;
        go.SetActive(true);
        // The local team is 0, so a killed team of 0 is ours.
        Assert.Equal(0, PlayerSpawner.TeamId);

        // The static feed call and the pooled visualizer must colour rows the same way.
        foreach (bool pooledRows in new[] { false, true })
        {
            System.Func<int, int, int, KillMessage> show = (killerId, killedId, killedTeamId) =>
            {
                if (pooledRows)
                {
                    pooled.ShowKillMessage(killerId, killedId, killedTeamId, KillMessage.KillMessageType.Regular);
                    return pooled.killMessagePanelRegular.GetChild(0).GetComponent<KillMessage>();
                }
                NetworkMsgVisualizer.ShowKillMessage(killerId, killedId, killedTeamId, KillMessage.KillMessageType.Regular);
                return feed.killMessagePanelRegular.GetChild(0).GetComponent<KillMessage>();
            };

            // Killer 9 on victim team 0 gives killer red and victim green. Killer 1 on victim team
            // 1 gives killer green and victim red.
            KillMessage row = show(9, 1, 0);
            Assert.Equal(Color.red, row.killerText.color);
            Assert.Equal(Color.green, row.killedText.color);
            row = show(1, 9, 1);
            Assert.Equal(Color.green, row.killerText.color);
            Assert.Equal(Color.red, row.killedText.color);
            // Killer and victim both 1 give Me as killer and an empty victim name.
            row = show(1, 1, 0);
            Assert.Equal("Me", row.killerText.text);
            Assert.Equal("", row.killedText.text);
        }
    }

    [Fact]
    public void J14_TeamOnlyChatFromTheOtherTeamIsDropped()
    {
        Begin();
        NetworkMsgVisualizer feed = Feed(PlayerSpawner.GameMode.TeamDeathmatch);

        // Type 3 from team 1 is dropped; type 7 from the same team is shown in enemy red.
        ChatArrives(1, 1, 3);
        Assert.Equal(0, feed.killMessagePanelRegular.childCount);
        ChatArrives(1, 1, 7);
        Assert.Equal(Color.red, feed.killMessagePanelRegular.GetChild(0).GetComponent<ChatMessage>().senderText.color);
        // Type 3 from team 0 is kept in ally green and lands at child 0, above the earlier row.
        ChatArrives(1, 0, 3);
        Assert.Equal(Color.green, feed.killMessagePanelRegular.GetChild(0).GetComponent<ChatMessage>().senderText.color);
        Assert.Equal(2, feed.killMessagePanelRegular.childCount);
    }

    [Fact]
    public void J14_ChatPutsIconOnSenderBarAndLocksChatButton()
    {
        Begin();
        // Online makes this client player 1, so Bea with owner 2 is a remote copy.
        Online("0", 10);
        NetworkMsgVisualizer feed = Feed(PlayerSpawner.GameMode.TeamDeathmatch);
        CharacterStats bea = Character("Bea", 2, true, HoverBarPrefab(), Vector3.zero);
        bea.GetComponent<NetworkAgent>().SetCharacter(2, 0);
        Image icon = ((HealthSliderHover)bea.HealthSlider).chatIconImage;

        // Chat from player 2 puts sprite 3 on Bea's bar icon, and the icon clears after 3.1
        // seconds.
        ChatArrives(2, 0, 3);
        Assert.True(icon.enabled);
        Assert.Same(feed.chatMessagePrefab.GetComponent<ChatMessage>().messageSprites[3], icon.sprite);
        Engine.Run(3.1f);
        Assert.False(icon.enabled);

        // Sending locks the chat button for about two seconds: still locked at 1.9, free again by
        // 2.1.
        feed.SendChatMessage(5);
        Assert.False(feed.chatButton.interactable);
        Engine.Run(1.9f);
        Assert.False(feed.chatButton.interactable);
        Engine.Run(0.2f);
        Assert.True(feed.chatButton.interactable);
    }
}
