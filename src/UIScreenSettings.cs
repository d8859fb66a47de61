/*
 * Shows or hides Google Play sign-in panels by moving them on or off screen, rather than
 * deactivating them.
 */
using UnityEngine;
using GooglePlayGames;

public class UIScreenSettings : UIScreen {

	public GameObject gpSignInPanel;
	public GameObject gpSignedInPanel;

	protected override void ActionsOnActivation() {
		if (Application.platform == RuntimePlatform.Android) {
			// On Android, the sign-in panel is shown while the player is not authenticated, and
			// the signed-in panel once they are.
			ShowSignInButton(!PlayGamesPlatform.Instance.IsAuthenticated());
		} else {
			HideGPButtons();
		}
	}

	protected override void ActionsOnDeactivation() {
	}

	public void ShowSignInButton(bool show) {
		// Does nothing unless both panels are assigned.
		if (gpSignedInPanel != null && gpSignInPanel != null) {
			Vector2 pos1 = new Vector2(0, 0);
			// y = -1000 is the off-screen position, and y = 0 is the visible one.
			Vector2 pos2 = new Vector2(0, -1000);
			if (show) {
				gpSignInPanel.GetComponent<RectTransform>().anchoredPosition = pos1;
				gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition = pos2;
			} else {
				gpSignInPanel.GetComponent<RectTransform>().anchoredPosition = pos2;
				gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition = pos1;
			}
		}
	}

	public void HideGPButtons() {
		if (gpSignedInPanel != null && gpSignInPanel != null) {
			Vector2 hidePos = new Vector2(0, -1000);
			gpSignInPanel.GetComponent<RectTransform>().anchoredPosition = hidePos;
			gpSignedInPanel.GetComponent<RectTransform>().anchoredPosition = hidePos;
			// Off Android, both panels are moved away and their parent is deactivated.
			gpSignedInPanel.transform.parent.gameObject.SetActive(false);
		}

	}
}
