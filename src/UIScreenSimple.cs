/*
 * Screen that adds nothing to the base UIScreen behaviour.
 */
using UnityEngine;

public class UIScreenSimple : UIScreen {

	/// <summary>
	/// Each override only calls its base method.
	/// </summary>
	protected override void FindComponents() {
		base.FindComponents();
	}

	protected override void ActionsOnActivation() {
		base.ActionsOnActivation();
	}
	protected override void ActionsOnDeactivation() {
		base.ActionsOnDeactivation();
	}

}
