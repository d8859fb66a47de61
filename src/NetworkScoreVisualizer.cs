/*
 * Builds the online scoreboard. One frame after enabling, it chooses either the default panel or
 * the red and blue panels from PlayerSpawner.TeamBasedGameMode. It then re-polls every
 * updateWaitTime seconds of real time. Each poll sums score, kills, deaths and levels over
 * NetworkScoreCounter.NetworkScoreCounters and counts players per team, stopping early when all of
 * these match the previous poll. Otherwise it rebuilds a list of ScoreCounterSortable snapshots,
 * sorts it, and hands the same list to each active panel, which does its own team filtering.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NetworkScoreVisualizer : MonoBehaviour {

	public NetworkScoreVisualizerPanel scoreVisualizerPanelDefault;
	public NetworkScoreVisualizerPanel scoreVisualizerPanelRed;
	public NetworkScoreVisualizerPanel scoreVisualizerPanelBlue;
	
	private bool teamBasedMode;

	private float updateEndTime;
 
	private NetworkScoreCounter player;
	private int indexToRemove;
	
	private int playersCount;
	private int lastPlayerCount;
	
	private int playersCountTeamRed;
	private int lastPlayersCountTeamRed;

	private int playersCountTeamBlue;
	private int lastPlayersCountTeamBlue;

	private int totalScore;
	private int lastTotalScore;

	private int totalKills;
	private int lastTotalKills;

	private int totalDeaths;
	private int lastTotalDeaths;

	private int totalLevels;
	private int lastTotalLevels;

	private int playerId;
	private int teamId;
	private int playerScore;
	private int playerKills;
	private int playerDeaths;
	private int playerLevel;

	private List<NetworkScoreCounter> networkScoreCounters = new List<NetworkScoreCounter>();
	private List<ScoreCounterSortable> ScoreCountersSortable = new List<ScoreCounterSortable>();
	
	public float updateWaitTime = 0.15f;
	
	/// <summary>
	/// In offline mode the whole scoreboard object deactivates itself instead of polling.
	/// </summary>
	void OnEnable() {
		if (PhotonNetwork.offlineMode) {
            gameObject.SetActive(false);
        } else {
			StartCoroutine(UpdateScoresCoroutine());
		}
	}

	IEnumerator UpdateScoresCoroutine () {
		yield return null;

		teamBasedMode = PlayerSpawner.TeamBasedGameMode; 
		
		scoreVisualizerPanelDefault.gameObject.SetActive(!teamBasedMode);
		scoreVisualizerPanelRed.gameObject.SetActive(teamBasedMode);
		scoreVisualizerPanelBlue.gameObject.SetActive(teamBasedMode);

		VisualizeScores();

		while (true){
			updateEndTime = Time.realtimeSinceStartup + updateWaitTime;
			while (Time.realtimeSinceStartup <= updateEndTime){
				yield return null;
			}
			VisualizeScores();
		}	
	}

	void VisualizeScores () {
		networkScoreCounters = NetworkScoreCounter.NetworkScoreCounters;

		playersCount = networkScoreCounters.Count;
		totalScore = 0;
		totalKills = 0;
		totalDeaths = 0;
		totalLevels = 0;

		// Team counts are reset only in team mode; outside it they are never incremented, so they
		// stay equal to their last values and do not trigger a redraw.
		if (teamBasedMode) {
			playersCountTeamRed = 0;
			playersCountTeamBlue = 0;
		}

		totalScore = 0;
		for (int i = 0; i<networkScoreCounters.Count; i++){
			player = networkScoreCounters[i];

			playerScore = player.score;

			totalScore += playerScore;
			totalKills += player.kills;
			totalDeaths += player.deaths;
			totalLevels += player.level;
			
			if (teamBasedMode) {
				if (player.teamId == 0) {
					playersCountTeamRed += 1;
				} else if (player.teamId == 1) {
					playersCountTeamBlue += 1;
				}
			}
		}
		
		// A change is judged only from counts and sums, not from per-player values. For example, a
		// player name changing on its own leaves every sum equal and does not redraw.
		if (lastPlayerCount == playersCount && lastTotalScore == totalScore && lastTotalKills == totalKills && lastTotalDeaths == totalDeaths && lastTotalLevels == totalLevels && lastPlayersCountTeamRed == playersCountTeamRed && lastPlayersCountTeamBlue == playersCountTeamBlue) {
			return;
		}

		lastPlayerCount = playersCount;
		lastTotalScore = totalScore;
		lastTotalKills = totalKills;
		lastTotalDeaths = totalDeaths;
		lastTotalLevels = totalLevels;
		lastPlayersCountTeamRed = playersCountTeamRed;
		lastPlayersCountTeamBlue = playersCountTeamBlue;
		

		// The snapshot list is emptied in place rather than replaced. The default panel keeps a
		// reference to this same list, so it sees the refilled contents.
		while  (ScoreCountersSortable.Count>0) {
			indexToRemove = ScoreCountersSortable.Count - 1;
			ScoreCountersSortable[indexToRemove] = null;
			ScoreCountersSortable.Remove(ScoreCountersSortable[indexToRemove]);
		}
		
		for (int i = 0; i<networkScoreCounters.Count; i++){
			player = networkScoreCounters[i];
			
			playerId = player.playerId;
			teamId = player.teamId;
			playerScore = player.score;
			playerKills = player.kills;
			playerDeaths = player.deaths;
			playerLevel = player.level;

			// Each snapshot copies the counter's values, so sorting and display in this poll work
			// on fixed data.
			ScoreCountersSortable.Add(new ScoreCounterSortable (playerId, teamId, player.playerName, playerScore, playerKills, playerDeaths, playerLevel));
		}

		// The order comes from ScoreCounterSortable's own comparison, and the panels number rows
		// by this order.
		ScoreCountersSortable.Sort();

		if (teamBasedMode) {
			scoreVisualizerPanelRed.VisualizeScores(ScoreCountersSortable);
			scoreVisualizerPanelBlue.VisualizeScores(ScoreCountersSortable);
		} else {
			scoreVisualizerPanelDefault.VisualizeScores(ScoreCountersSortable);
		}
	}

	void OnDisable(){
		StopAllCoroutines();
	}
}
