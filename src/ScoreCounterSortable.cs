using System;

/// <summary>
/// A copy of one score counter for the scoreboard; sorting puts the highest score first.
/// </summary>
public class ScoreCounterSortable : IComparable<ScoreCounterSortable>
{
    public int playerId;
    public int teamId;
    public string playerName;
    public int score;
    public int kills;
    public int deaths;
    public int level;

    public ScoreCounterSortable(int playerId, int teamId, string playerName, int score, int kills, int deaths, int level)
    {
        this.playerId = playerId;
        this.teamId = teamId;
        this.playerName = playerName;
        this.score = score;
        this.kills = kills;
        this.deaths = deaths;
        this.level = level;
    }

    public int CompareTo(ScoreCounterSortable other)
    {
        if (other == null)
        {
            return -1;
        }
        return other.score.CompareTo(score);
    }
}
