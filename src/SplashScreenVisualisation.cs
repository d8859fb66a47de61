/*
 * Keeps a splash screen fully visible, then fades its CanvasGroup out, then deactivates the
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SplashScreenVisualisation : MonoBehaviour {
	
	public float totalLifeTime = 0.5f;
	public float fadeTime = 0.2f;
	
	private float lifetime;

	private CanvasGroup canvasGroup;
	private GameObject splashGameobject;

	private void Start() {
		canvasGroup = GetComponent<CanvasGroup>();
		splashGameobject = gameObject;

		StartCoroutine(SplashCoroutine());
	}

	IEnumerator SplashCoroutine() {
		lifetime = 0;
		// The screen holds for totalLifeTime minus fadeTime; with the defaults that is 0.3 s fully
		// visible followed by a 0.2 s fade.
		while (lifetime<totalLifeTime - fadeTime) {
			lifetime+=Time.deltaTime;
			yield return null;
		}

		lifetime = 0;
		while (lifetime<fadeTime) {
			// Alpha falls linearly from 1 toward 0; for example, halfway through the fade it is
			// 0.5.
			canvasGroup.alpha = 1 - (lifetime / fadeTime); 
			lifetime+=Time.deltaTime;
			yield return null;
		}

		splashGameobject.SetActive(false);
	}

	void OnDisable() {
		StopAllCoroutines();
	}
}
