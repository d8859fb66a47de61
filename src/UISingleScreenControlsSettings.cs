using UnityEngine;
using UnityEngine.UI;

public class UISingleScreenControlsSettings : UISingleScreenBase {

	/// <summary>
	/// Broadcasting event to load settings, because slider values only make sense if they're loaded and set,
	/// but controls ui element are loaded OnEnable, and non-static event is called before controls ui element is being enabled.
	/// </summary>
	public override void ActivateScreen() {
		base.ActivateScreen();
		// Raised after base activation so slider settings are applied once the controls are
		// enabled.
		EventsAgregator.ControlElementsSettingsScreenActivated();
	}
}
