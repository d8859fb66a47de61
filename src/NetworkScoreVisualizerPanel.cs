/*
 * Renders one scoreboard panel from a sorted snapshot list. A panelTeamId of 999 shows every
 * entry; any other value keeps only entries with that teamId, in the incoming order. The pool of
 * row objects is grown or shrunk to match the entry count. Each row is then filled with its
 * 1-based rank and stats, and the local player's row is flagged. When a team score text is set,
 * panels 0 and 1 also show the director's red or blue total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; 

public class NetworkScoreVisualizerPanel : MonoBehaviour {
	
	
	private ScoreCounterSortable scoreCounterSortable;
	
	private GameObject scoreRow;
	private Transform scoreRowTransform;

	private List<GameObject> scoreRowsGo = new List<GameObject>();
	private List<ScoreRow> scoreRowsScripts = new List<ScoreRow>();

	private int playersCount;
	private int indexToRemove;

	private List<ScoreCounterSortable> scoreCountersSortable = new List<ScoreCounterSortable>();

	private Director director;

	private bool myRow;

	/// <summary>
	/// 999 means no team filter.
	/// </summary>
	public int panelTeamId = 999;
	
	public RectTransform scorePanel;
	public GameObject scoreRowPrefab;
	public Text teamScoreText;


	public void VisualizeScores (List<ScoreCounterSortable> newScoreCountersSortable) {
		playersCount = 0;

		if (panelTeamId == 999) {
			// The caller's list is used directly, not copied into the panel's own list.
			scoreCountersSortable = newScoreCountersSortable;
			
			playersCount = scoreCountersSortable.Count;
		} else {
            scoreCountersSortable.Clear();
            for (int i = 0; i < newScoreCountersSortable.Count; i++)
            {
                scoreCounterSortable = newScoreCountersSortable[i];

                if (scoreCounterSortable.teamId == panelTeamId)
                {
                    playersCount++;
                    scoreCountersSortable.Add(scoreCounterSortable);
                }
            }
		}

		// Rows are pooled: new ones are instantiated under scorePanel, and surplus ones are
		// destroyed from the end. This keeps scoreRowsGo and scoreRowsScripts index-aligned with
		// the entries.
		if (scoreRowsGo.Count<playersCount){
			while (scoreRowsGo.Count<playersCount) {
				scoreRow = Instantiate (scoreRowPrefab);
				scoreRowTransform = scoreRow.GetComponent<Transform>();
				scoreRowTransform.SetParent(scorePanel, false);
				scoreRowsGo.Add (scoreRow);
				scoreRowsScripts.Add(scoreRow.GetComponent<ScoreRow>());
			}
		} else if (scoreRowsGo.Count>playersCount) {
			while (scoreRowsGo.Count>playersCount) {
				indexToRemove = scoreRowsGo.Count - 1;
				Destroy(scoreRowsGo[indexToRemove]);
				scoreRowsGo.Remove(scoreRowsGo[indexToRemove]);	
				scoreRowsScripts.Remove(scoreRowsScripts[indexToRemove]);	
			}
		}


		for (int i = 0; i<scoreCountersSortable.Count; i++){
			scoreCounterSortable = scoreCountersSortable[i];
			myRow = scoreCounterSortable.playerId == PlayerSpawner.PlayerId ? true : false;
			// The rank is the position plus one; for example, the third entry shows 3.
			scoreRowsScripts[i].UpdateScoreRow(myRow, (i+1).ToString(), scoreCounterSortable.level, scoreCounterSortable.playerName, scoreCounterSortable.score.ToString(), scoreCounterSortable.kills.ToString(), scoreCounterSortable.deaths.ToString());

		}
		
		if (teamScoreText != null) {
			if (director == null) {
				director = ObjectFinder.GetDirector();
			}

			if (panelTeamId == 0 && director != null) {
				teamScoreText.text = director.TeamRedScore.ToString();
			} else if (panelTeamId == 1 && director != null) {
				teamScoreText.text = director.TeamBlueScore.ToString();
			}
		}
	}
}
