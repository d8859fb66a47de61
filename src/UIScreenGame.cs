using UnityEngine;
using UnityEngine.SceneManagement;

public class UIScreenGame : UIScreen {

	public GameObject gameAdditionalUI;

	public Canvas HealthBarsCanvas;

	bool showAdditionalUi;

	/// <summary>
	/// Used to control mission additional UI only in mission (except for lobby!) scenes.
	/// </summary>
	protected override void FindComponents() {
		base.FindComponents();

		// Only the scene named exactly "lobby" hides the additional UI; every other scene shows
		// it.
		if (SceneManager.GetActiveScene().name != "lobby") {
			showAdditionalUi = true;
		} else {
			showAdditionalUi = false;
		}
	}

	protected override void ActionsOnActivation() {

		// Reapplied on every activation, using the value found when components were looked up.
		gameAdditionalUI.SetActive(showAdditionalUi);

		HealthBarsCanvas.enabled = true;
	}

	protected override void ActionsOnDeactivation() {

		HealthBarsCanvas.enabled = false;
	}

	void SetControlType(bool dynamic) { 
	}
}
