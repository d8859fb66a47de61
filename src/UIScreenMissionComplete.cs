/*
 * On activation, writes the game manager's unlock bonus into the text field.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIScreenMissionComplete : UIScreen {

	GameManager gameManager;
	public Text unlockBonusText;

	protected override void ActionsOnActivation() {
		// The manager is looked up again on each activation.
		gameManager = ObjectFinder.GetGameManager();
		unlockBonusText.text = gameManager.UnlockBonus.ToString();
	}
	protected override void ActionsOnDeactivation() {
	}

}
