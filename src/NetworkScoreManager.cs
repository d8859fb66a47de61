/*
 * Drives the in-match score HUD. After a short delay it picks team or individual sliders from the
 * current game mode. It then re-polls every updateWaitTime seconds of real time, reading the
 * shared NetworkScoreCounter list and the director's team totals. VisualizeScores compares each
 * new value with a cached last* copy and touches the UI only when something changed. In the
 * individual mode it also finds the top scorer by kills and reports it to the director.
 * playersCount is static and refreshed on each poll, so other code can read the current count
 * through PlayersCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NetworkScoreManager : MonoBehaviour {

	public Slider redTeamScoreSlider;
	public Slider blueTeamScoreSlider;
	public Slider individualScoreSlider;
	
	public Text redTeamScoreText;
	public Text blueTeamScoreText;
	public Text individualScoreText;

	private Transform redTeamScoreSliderTransform;  
	private Transform blueTeamScoreSliderTransform;

	[SerializeField]
	private int leaderTeamId;
	[SerializeField]
	private int maxScore;
	[SerializeField]
	private int gameMaxScore;

	private bool showTeamScoreSliders;
	private bool showIndividuakScoreSlider;
	
	private float updateEndTime;
 	
	private Director director;
	private NetworkScoreCounter player;
	private int myTeamId;

	private int lastMyTeamId;
	private int lastMaxScore;


	private int totalScoreRed;
	/// <summary>
	/// A starting value of 999 differs from any fresh total below 999, so the first poll draws the
	/// sliders and texts.
	/// </summary>
	private int lastTotalScoreRed = 999; 

	private int totalScoreBlue;
	private int lastTotalScoreBlue = 999; 

	private int myScore;
	private int lastMyScore = 999;

	private int playerScore;
 
	private List<NetworkScoreCounter> networkScoreCounters = new List<NetworkScoreCounter>();

	public float updateWaitTime = 0.15f;
	static private int playersCount = 1;

	

	/// <summary>
	/// The coroutine runs only when not in offline mode. All sliders start hidden here, and the
	/// coroutine shows the right ones once the game mode is known.
	/// </summary>
	void OnEnable() {
		if (!PhotonNetwork.offlineMode) {
			StartCoroutine(UpdateScoresCoroutine());
		}

		redTeamScoreSliderTransform = redTeamScoreSlider.transform;
		blueTeamScoreSliderTransform = blueTeamScoreSlider.transform;

		redTeamScoreSlider.gameObject.SetActive(false);
		blueTeamScoreSlider.gameObject.SetActive(false);
		individualScoreSlider.gameObject.SetActive(false);
	}

	static public int PlayersCount {
		get {
			return playersCount;
		}
	}

	/// <summary>
	/// Waiting uses realtimeSinceStartup, so the delay ignores Time.timeScale. For example, with
	/// 0.15, setup runs on the first frame after 0.15 s of real time.
	/// </summary>
	IEnumerator UpdateScoresCoroutine () {
		updateEndTime = Time.realtimeSinceStartup + updateWaitTime;
		while (Time.realtimeSinceStartup <= updateEndTime){
			yield return null;
		} 

		showTeamScoreSliders = PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.TeamDeathmatch;
		showIndividuakScoreSlider = PlayerSpawner.MyGameMode == PlayerSpawner.GameMode.Deathmatch;



		// The director is fetched lazily; GetMaxScore below needs it to be non-null.
		if (director == null) {
			director = ObjectFinder.GetDirector();
		}

		gameMaxScore = director.GetMaxScore();
		
		
		if (showTeamScoreSliders) {
			redTeamScoreSlider.gameObject.SetActive(true);
			blueTeamScoreSlider.gameObject.SetActive(true);

			redTeamScoreSlider.maxValue = gameMaxScore;
			blueTeamScoreSlider.maxValue = gameMaxScore;
		} else if (showIndividuakScoreSlider) {
			// In the individual mode myTeamId holds the spawner's TeamId, and VisualizeScores
			// compares it with each counter's playerId.
			myTeamId = PlayerSpawner.TeamId;
			individualScoreSlider.gameObject.SetActive(true);
			individualScoreSlider.maxValue = gameMaxScore;
		}
		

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

		if (showTeamScoreSliders) {
			totalScoreRed = director.TeamRedScore;
			totalScoreBlue = director.TeamBlueScore;

			myTeamId = PlayerSpawner.TeamId;

			// Neither team total nor the local team changed since the last poll, so the UI is left
			// untouched.
			if (lastTotalScoreRed == totalScoreRed && lastTotalScoreBlue == totalScoreBlue && myTeamId == lastMyTeamId) {
				return;
			}

			if (lastTotalScoreRed != totalScoreRed) {
				redTeamScoreSlider.value = totalScoreRed;
				redTeamScoreText.text = totalScoreRed + ("/" + gameMaxScore);
			}
			if (lastTotalScoreBlue != totalScoreBlue) {
				blueTeamScoreSlider.value = totalScoreBlue;
				blueTeamScoreText.text = totalScoreBlue + ("/" + gameMaxScore);
			}
			
			// Moving the local team's slider to sibling index 0 places it first under its parent;
			// a TeamId of 0 is treated as red, anything else as blue.
			if (myTeamId != lastMyTeamId) {
				if (PlayerSpawner.TeamId == 0) {
					redTeamScoreSliderTransform.SetSiblingIndex(0);
				} else {
					blueTeamScoreSliderTransform.SetSiblingIndex(0);
				}
			}

			lastTotalScoreRed = totalScoreRed;
			lastTotalScoreBlue = totalScoreBlue;
			lastMyTeamId = myTeamId;

		} else if (showIndividuakScoreSlider) {
			// Both values restart at zero on each poll. The comparison below is strict, so on a
			// tie the earlier counter stays leader, and if no one has more than zero kills,
			// leaderTeamId keeps its previous value.
			maxScore = 0;
			myScore = 0;

			for (int i = 0; i<networkScoreCounters.Count; i++){
				player = networkScoreCounters[i];

				playerScore = player.kills;

				if (player.playerId == myTeamId) {
					myScore = playerScore;
				}
				
				if (playerScore>maxScore) {
					maxScore = playerScore;
					leaderTeamId = player.playerId;
				}

			}

			if (lastMaxScore == maxScore && lastMyScore == myScore) {
				return;
			}

			if (lastMyScore != myScore) {
				individualScoreSlider.value = myScore;
				individualScoreText.text = myScore + ("/" + gameMaxScore);
			}


			// If the director is missing it is fetched now without reporting. The last* values are
			// still updated, so the leader report waits for the next change.
			if (director == null) {
				director = ObjectFinder.GetDirector();
			} else {
				director.UpdateLeaderStats(leaderTeamId, maxScore);	
			}

			lastMaxScore = maxScore;
			lastMyScore = myScore;
		}
	}
  
	void OnDisable(){
		StopAllCoroutines();
	}
}
