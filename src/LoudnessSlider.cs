/*
 * Sends the speaker volume to the robot only when the slider is released, not while it is dragged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoudnessSlider : MonoBehaviour, IPointerUpHandler {
	Slider slider;
	
	public void OnPointerUp(PointerEventData eventData) {
		// Maps 0–1 onto 0–100; for example, 0.456 becomes 46.
		int value = Mathf.RoundToInt(slider.normalizedValue * 100);
		RoboInterface.SoundLoudness(true, value);
	}

	void Start() {
		slider = GetComponent<Slider>();
	}
}
