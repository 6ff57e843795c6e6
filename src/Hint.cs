/*
 * Floating hint pop-ups that follow a target RectTransform every frame. They disappear when the
 * target is clicked or destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Hint : MonoBehaviour {
	public Text label;
	public RectTransform window;

	Vector2 offset;
	RectTransform target;

	public void SetHint(string text, float width, float height, float x, float y, Vector2 offset, RectTransform target) {
		label.text = text;
		window.sizeDelta = new Vector2(width, height);
		// The pivot chooses which point of the window sits on the hint's origin. For example, (0,
		// 1) hangs the window down and to the right.
		window.pivot = new Vector2(x, y);
		window.anchoredPosition = Vector2.zero;
		this.offset = offset;
		this.target = target;
		// Clicking the target then dismisses this hint through HintKiller.
		target.gameObject.AddComponent<HintKiller>().hint = this;
	}

	void Update() {
		if (target) {
			transform.position = target.position;
			// The offset is added in local space, after the hint is moved to the target's world
			// position.
			transform.localPosition += new Vector3(offset.x, offset.y, 0);
		} else {
			Destroy(gameObject);
		}
	}

	public void Kill() {
		Destroy(gameObject);
	}
}

public class HintKiller : MonoBehaviour, IPointerClickHandler {
	public Hint hint;

	public void OnPointerClick(PointerEventData eventData) {
		hint.Kill();
		// Removes itself, so later clicks on the target do nothing.
		Destroy(this);
	}
}
