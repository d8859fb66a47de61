/*
 * Shows a full-screen tint on the attached Image that fades from a chosen color to clear over two
 * seconds. A new flash while one is running only swaps the color and restarts the timer, so a
 * single coroutine serves overlapping requests.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFlash : MonoBehaviour {
	private Image flashImage;
	
	private Color flashColor;
	private Color flashColorDamage = new Color(1, 0, 0, 0.2f);
	private Color flashColorBonus = new Color (0, 1, 0, 0.2f);
	private Color flashColorBonusLight = new Color (0, 1, 0, 0.1f);
	
	private bool visCorRunning;
	private Coroutine flashCor;
	
	private float flasShowTime; 
	private float flasMaxShowTime = 2f;
	private int damageInt;

	private void Awake() {
		flashImage = GetComponent<Image>();
	}

	/// <summary>
	/// Types 1, 2 and 3 select the damage red, the bonus green and the fainter green. Any other
	/// value reuses whatever color was set last.
	/// </summary>
	public void VisualiseFlash (int flashType) {
		if (flashType == 1) {
			flashColor = flashColorDamage;
		} else if (flashType == 2) {
			flashColor = flashColorBonus;
		} else if (flashType == 3) {
			flashColor = flashColorBonusLight;
		}

		
		if (visCorRunning) {
			flasShowTime = 0;
		} else {
			flashCor = StartCoroutine(FlashVisCor());
		}

	}
	
	protected IEnumerator FlashVisCor () {
		visCorRunning = true;

		flashImage.enabled = true;
 
		flasShowTime = 0;
		while (flasShowTime<flasMaxShowTime) {
			// The tint fades linearly; for example, at 1 s of 2 s the color is halfway to clear.
			flashImage.color = Color.Lerp(flashColor, Color.clear, flasShowTime/flasMaxShowTime);
			flasShowTime+=Time.deltaTime;
			yield return null;
		}

		flashImage.enabled = false;
        visCorRunning = false;
	}

	/// <summary>
	/// Resetting the image and the running flag makes the next flash after re-enabling start a
	/// fresh coroutine.
	/// </summary>
	void OnDisable() {
		if (flashCor != null) {
			StopCoroutine(flashCor);
		}
		StopAllCoroutines();
		
		flashImage.color = Color.clear;
		
		flashImage.enabled = false;
		visCorRunning = false;
	}
}
