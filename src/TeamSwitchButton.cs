/*
 * Shows and drives a team-switch button in team-based modes. OnEnable caches the Image, subscribes
 * SetColor to team changes and starts a delayed setup that finds the spawner and director. That
 * setup hides the button outside team modes or after game over, then tints it for the current
 * team. TeamSwitch asks the spawner to switch, then blocks further presses for one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamSwitchButton : MonoBehaviour {
	public Color redColor;
	public Color blueColor;

	private Director director;

	[Header("Allow to switch team only if player count difference between teams is more ior equal to")]
	public int switchPlayerCountDifferenceThreshold = 1;
	private PlayerSpawner playerSpawner;

	private Image buttonImage;

	private bool teamSwitchCooldown;

	private void OnEnable() {
		buttonImage = GetComponent<Image>();
		StartCoroutine(initializeCor());
		PlayerSpawner.OnPlayerTeamChange += SetColor;
	}

	/// <summary>
	/// Presses during the cooldown are ignored, so at most one switch request goes out per second.
	/// </summary>
	public void TeamSwitch() {
		if (!teamSwitchCooldown) {
			playerSpawner.TeamSwitch(switchPlayerCountDifferenceThreshold);
			StartCoroutine(TeamSwitchCooldownCor());
		}
	}

	IEnumerator TeamSwitchCooldownCor() {
		teamSwitchCooldown = true;
		float cdTime = 1f;
		// Counts down one second of frame time, so at 60 fps the flag stays set for about 60
		// frames.
		while (cdTime > 0f) {
			cdTime -= Time.deltaTime;
			yield return null;
		}
		teamSwitchCooldown = false;
	}

	IEnumerator initializeCor() {
		// The first frame is skipped before any lookup or check runs.
		yield return null;
		if (!PlayerSpawner.TeamBasedGameMode) {
			gameObject.SetActive(false);
		}
		if (playerSpawner == null) {
			playerSpawner = ObjectFinder.GetPlayerSpawner();
		}
		if (director == null) {
			director = ObjectFinder.GetDirector();
		}
		if (director.GameOver) {
			gameObject.SetActive(false);
		}
		yield return null;
		yield return null;
		// Team 0 gets blueColor and every other id gets redColor. The same rule is used in
		// SetColor.
		buttonImage.color = PlayerSpawner.TeamId == 0 ? blueColor : redColor;
	}

	void SetColor(int _teamId) {
		buttonImage.color = (_teamId == 0) ? blueColor : redColor;
	}

	void OnDisable() {
		// OnEnable subscribes again on every enable, so this removes the handler to avoid
		// duplicates. The flag is reset because stopping the cooldown coroutine would otherwise
		// leave it set.
		PlayerSpawner.OnPlayerTeamChange -= SetColor;
		StopAllCoroutines();
		teamSwitchCooldown = false;
	}
}
