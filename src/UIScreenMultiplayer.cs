/*
 * Opens an online connection when shown and disconnects when hidden.
 */
using UnityEngine;

public class UIScreenMultiplayer : UIScreen {

	NetworkLauncher networkLauncher;

	protected override void FindComponents() {
		base.FindComponents();

		// Caches the launcher that ActionsOnActivation later calls Connect on.
		networkLauncher = FindObjectOfType<NetworkLauncher>();
	}

	protected override void ActionsOnActivation() {
		base.ActionsOnActivation();

		// Offline mode is switched off before connecting.
		PhotonNetwork.offlineMode = false;
		networkLauncher.Connect();
	}

	protected override void ActionsOnDeactivation() {
		base.ActionsOnDeactivation();

		PhotonNetwork.Disconnect();
	}
}
