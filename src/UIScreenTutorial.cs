/*
 * Shows the tutorial through a child TutorialUIManager when activated.
 */
using UnityEngine;

public class UIScreenTutorial : UIScreen {

	TutorialUIManager tutorialUiManager;

	protected override void ActionsOnActivation() {
		tutorialUiManager.ShowTutorial();
	}
	protected override void ActionsOnDeactivation() {

	}
	protected override void FindComponents() {
		base.FindComponents();
		// The manager is looked up in this screen's children, including the screen itself.
		tutorialUiManager = GetComponentInChildren<TutorialUIManager>();
	}
}
