/*
 * Scales a LayoutElement's preferred size by the object's local scale every frame, so layout
 * groups make room for scaled elements.
 */
using UnityEngine;
using UnityEngine.UI;

public class LayoutElementScaler : MonoBehaviour {
	LayoutElement element;
	
	float width;
	float height;

	void Start() {
		element = GetComponent<LayoutElement>();
		// Keeps the starting preferred size as the base. With width 100 at scale 0.5, the
		// preferred width becomes 50.
		width = element.preferredWidth;
		height = element.preferredHeight;
		Refresh();
	}

	void Update() {
		Refresh();
	}

	private void Refresh() {
		element.preferredWidth = width * transform.localScale.x;
		element.preferredHeight = height * transform.localScale.y;
	}
}
