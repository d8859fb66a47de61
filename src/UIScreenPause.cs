/// <summary>
/// Pause screen that takes no action of its own when activated.
/// </summary>
public class UIScreenPause : UIScreen {

	protected override void ActionsOnActivation() {
	}

}
