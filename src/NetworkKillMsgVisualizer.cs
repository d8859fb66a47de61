/*
 * Shows one kill-feed row per kill event. ShowKillMessage picks a row prefab, target panel and
 * killer type from the message type, spawns a row at the top of that panel, looks up both
 * nicknames in the Photon player list and passes them to the row's KillMessage component. The
 * fields only hold working values for each call.
 */
using UnityEngine;
using UnityEngine.UI;



public class NetworkKillMsgVisualizer : MonoBehaviour
{
    public RectTransform killMessagePanelRegular;
    public RectTransform killMessagePanelPlayer;

    public GameObject killRowPrefabRegular;
    public GameObject killRowPrefabMyFrag;
    public GameObject killRowPrefabMeFragged;
    private RectTransform killMessagePanel;

    private GameObject killRowPrefab;
    private GameObject killRow;
    private Transform killRowTransform;
    private KillMessage killMessage;
    private PhotonPlayer[] players;
    private PhotonPlayer player;
    private int playersCount;
    private string killerName;
    private string killedName;
    NetworkMsgVisualizer.SenderType killerType;

    /// <summary>
    /// Registers a pool for each of the three row prefabs, with 1 as the size argument, before any
    /// row is spawned.
    /// </summary>
    void Awake()
    {
        ObjectPoolExtensions.CreatePool(killRowPrefabRegular, 1);
        ObjectPoolExtensions.CreatePool(killRowPrefabMyFrag, 1);
        ObjectPoolExtensions.CreatePool(killRowPrefabMeFragged, 1);
    }

    public void ShowKillMessage(int killerId, int killedId, int killedTeamId, KillMessage.KillMessageType killMessageType)
    {


        // A message type not listed here keeps the prefab, panel and killer type left over from
        // the previous call.
        switch(killMessageType)
        {
            case KillMessage.KillMessageType.Regular:
                
                killRowPrefab = killRowPrefabRegular;
                killMessagePanel = killMessagePanelRegular;

                // In team mode the killer is labelled relative to the local team: if the victim's
                // team equals PlayerSpawner.TeamId (for example 2 == 2), the killer is Enemy;
                // otherwise the killer is Ally.
                if (PlayerSpawner.TeamBasedGameMode)
                {
                    if (killedTeamId == PlayerSpawner.TeamId)
                    {
                        killerType = NetworkMsgVisualizer.SenderType.Enemy;
                    }
                    else
                    {
                        killerType = NetworkMsgVisualizer.SenderType.Ally;
                    }
                }
                else
                {
                    killerType = NetworkMsgVisualizer.SenderType.Neutral;
                }
               
                break;
            case KillMessage.KillMessageType.MyFrag:
                killRowPrefab = killRowPrefabMyFrag;
                killMessagePanel = killMessagePanelPlayer;
                killerType = NetworkMsgVisualizer.SenderType.Ally;
                break;
            case KillMessage.KillMessageType.MeFragged:
                killRowPrefab = killRowPrefabMeFragged;
                killMessagePanel = killMessagePanelPlayer;
                killerType = NetworkMsgVisualizer.SenderType.Enemy;
                break;
        }

        killRow = killRowPrefab.Spawn(killMessagePanel);
        killRowTransform = killRow.GetComponent<Transform>();
        killRowTransform.localScale = new Vector3(1, 1, 1);
        // Index 0 puts the new row before its siblings, so the newest kill comes first in the
        // panel.
        killRowTransform.SetSiblingIndex(0);
        

        players = PhotonNetwork.playerList;
        playersCount = players.Length;

        // These are reset so that an ID missing from the list gives null rather than a name from
        // an earlier call.
        killerName = null;
        killedName = null;

        for (int i = 0; i < players.Length; i++)
        {
            player = players[i];
           
            // Because of the else-if, a self-kill (killerId equal to killedId) fills only
            // killerName and leaves killedName null.
            if(player.ID == killerId)
            {
                killerName = player.NickName;
            }
            else if(player.ID == killedId)
            {
                killedName = player.NickName;
            }
        }
        

        killMessage = killRow.GetComponent<KillMessage>();
        killMessage.Initialize(killerName, killedName, killerType);

    }
}
