using UnityEngine;

/// <summary>
/// Runs a match: keeps the lives, the team scores and the score limit, and ends the match through
/// GameManager.GameOver when a team or the deathmatch leader reaches the limit, or when a base is
/// destroyed. Subclasses add their own spawning in DirectorStart.
/// </summary>
public class Director : MonoBehaviour
{
    /// <summary>
    /// Lives left in the modes that count respawns; GameManager lowers it on each death.
    /// </summary>
    public int RespawnCount = 3;
    /// <summary>
    /// Seconds before the restart button unlocks after the match ends.
    /// </summary>
    public float restartCooldown = 5f;

    /// <summary>
    /// Raised per wave with (wave number, last counted wave or 0 for endless, boss wave). No director
    /// here runs waves, so nothing raises it.
    /// </summary>
    public delegate void DisplayNewWawe(int waveNum, int maxWaveNum, bool bossWave);
    public static event DisplayNewWawe OnDisplayNewWawe;

    private int teamRedScore;
    private int teamBlueScore;

    /// <summary>
    /// True once this director has ended the match.
    /// </summary>
    public bool GameOver { get; private set; }

    /// <summary>
    /// Team 0. Reaching the score limit in a team mode wins the match for the team.
    /// </summary>
    public int TeamRedScore
    {
        get { return teamRedScore; }
        set
        {
            teamRedScore = value;
            CheckTeamScore(teamRedScore, 0);
        }
    }

    /// <summary>
    /// Team 1.
    /// </summary>
    public int TeamBlueScore
    {
        get { return teamBlueScore; }
        set
        {
            teamBlueScore = value;
            CheckTeamScore(teamBlueScore, 1);
        }
    }

    /// <summary>
    /// Start runs after every Awake, so GameManager has found its timer before DirectorStart.
    /// </summary>
    private void Start()
    {
        FindElements();
        DirectorStart();
    }

    private void OnDestroy()
    {
        CharacterStats.OnBaseDestroyed -= BaseDestroyedHandler;
    }

    public virtual void DirectorStart()
    {
        CharacterStats.OnBaseDestroyed += BaseDestroyedHandler;
    }

    public virtual void SetLevelRating()
    {
    }

    protected virtual void FindElements()
    {
    }

    /// <summary>
    /// The frag limit: the room's "FragLimit" property online, else the one saved in PlayerPrefs by
    /// the menu. Both are kept in 1..50 as FragCountHandler keeps them; an unset limit reads as 1.
    /// </summary>
    public int GetMaxScore()
    {
        int fragLimit;
        if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties.ContainsKey(NetworkLauncher.FragLimitKey))
        {
            fragLimit = System.Convert.ToInt32(PhotonNetwork.room.CustomProperties[NetworkLauncher.FragLimitKey]);
        }
        else
        {
            fragLimit = PlayerPrefs.GetInt(NetworkLauncher.FragLimitKey);
        }

        return Mathf.Clamp(fragLimit, 1, 50);
    }

    /// <summary>
    /// Deathmatch: the leader's player id (its team id in this mode) and its kills. Reaching the
    /// limit wins the match for the leader.
    /// </summary>
    public void UpdateLeaderStats(int leaderId, int score)
    {
        if (score >= GetMaxScore())
        {
            EndMatch(true, leaderId);
        }
    }

    private void CheckTeamScore(int score, int teamId)
    {
        if (PlayerSpawner.TeamBasedGameMode && score >= GetMaxScore())
        {
            EndMatch(true, teamId);
        }
    }

    /// <summary>
    /// A destroyed base loses the match for its team.
    /// </summary>
    private void BaseDestroyedHandler(int baseTeamId)
    {
        EndMatch(false, baseTeamId);
    }

    private void EndMatch(bool isWinner, int teamId)
    {
        if (GameOver)
            return;

        GameOver = true;

        GameManager gameManager = ObjectFinder.GetGameManager();
        if (gameManager != null)
        {
            gameManager.GameOver(isWinner, teamId);
        }
    }
}
