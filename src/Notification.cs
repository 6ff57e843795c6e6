/*
 * Slides a notification banner: Show moves the body to y = -50 to show it or to its own height to
 * hide it over 0.5 s, and can destroy the object when hidden. Its audio turns on after 0.2 s.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DigitalRuby.Tween;

public class Notification : MonoBehaviour {

	public Text text;

	public RectTransform body;
	public RectTransform layout;

	bool visible;

	AudioSource audio;

	// Use this for initialization
	void Start () {
		audio = GetComponent<AudioSource>();
		StartCoroutine(StartAudio());
	}

	IEnumerator StartAudio()
	{
		yield return new WaitForSeconds(0.2f);
		audio.enabled = true;
	}

	public void Show(bool visible, bool killAfter = false)
	{
		// Asking for the current state does nothing, so killAfter only applies when the state
		// actually changes.
		if (this.visible == visible) return;

		this.visible = visible;

		body.Tween(
			body.anchoredPosition.y,
			visible ? -50f : body.rect.height,
			0.5f,
			TweenScaleFunctions.QuadraticEaseInOut,
			t =>
			{
				var pos = body.anchoredPosition;
				pos.y = t.CurrentValue;
				body.anchoredPosition = pos;
			},
			e => {
				if (killAfter)
				{
					Destroy(gameObject);
				}
			}
		);
	}

	void OnDestroy()
	{
		// Removes any running tween keyed to body so its callbacks do not touch a destroyed
		// object.
		TweenFactory.RemoveTweenKey(body, TweenStopBehavior.DoNotModify);
	}
}
