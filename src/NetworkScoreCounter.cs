using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The score line of one player in the room. Every active counter is in NetworkScoreCounters, whose
/// count is the number of players.
/// </summary>
public class NetworkScoreCounter : MonoBehaviour
{
    public int playerId;
    public int teamId;
    public string playerName;
    public int score;
    public int kills;
    public int deaths;
    /// <summary>
    /// Zero-based, as the score rows and health bars show it.
    /// </summary>
    public int level;

    public static List<NetworkScoreCounter> NetworkScoreCounters = new List<NetworkScoreCounter>();

    void OnEnable()
    {
        if (!NetworkScoreCounters.Contains(this))
        {
            NetworkScoreCounters.Add(this);
        }
    }

    void OnDisable()
    {
        NetworkScoreCounters.Remove(this);
    }

    /// <summary>
    /// The counter of that player, or null.
    /// </summary>
    public static NetworkScoreCounter GetCounter(int _playerId)
    {
        foreach (NetworkScoreCounter counter in NetworkScoreCounters)
        {
            if (counter.playerId == _playerId)
            {
                return counter;
            }
        }
        return null;
    }

    /// <summary>
    /// The player's level, 0 when the player has no counter.
    /// </summary>
    public static int GetPlayerLevel(int _playerId)
    {
        NetworkScoreCounter counter = GetCounter(_playerId);
        return counter != null ? counter.level : 0;
    }
}
