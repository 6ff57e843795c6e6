/*
 * Controls a horizontal scroll view's extras: the scroll bar fades out when asked, and the left
 * and right arrows appear only when there is more content in that direction.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

public class GroupsScroll : MonoBehaviour {
	public Graphic left;
	public Graphic right;
	public Graphic scrollBar;

	ScrollRect scrollRect;

	void Awake() {
		scrollRect = GetComponent<ScrollRect>();
	}

	public void ShowScroll(bool visible) {
		if (visible) {
			// Cancels a running fade keyed on the scroll bar, so the fade can't overwrite the
			// opaque colour.
			TweenFactory.RemoveTweenKey(scrollBar, TweenStopBehavior.DoNotModify);
			scrollBar.color = Color.white;
		} else {
			TweenFactory.Tween(scrollBar, scrollBar.color, new Color(1, 1, 1, 0), 0.2f, TweenScaleFunctions.QuadraticEaseInOut, t => scrollBar.color = t.CurrentValue);
		}
	}

	public void ScrollChanged(Vector2 value) {
		// Arrows are only useful when the content is wider than the viewport. value.x is 0 at the
		// left edge and 1 at the right.
		bool can = scrollRect.viewport.rect.width < scrollRect.content.rect.width;
		left.gameObject.SetActive(can && value.x > 0);
		right.gameObject.SetActive(can && value.x < 1);
	}

}
