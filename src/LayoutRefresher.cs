/*
 * Every frame it forces the canvases to update and toggles the layout group off and on, so the
 * group lays out its children again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LayoutRefresher : MonoBehaviour {
	LayoutGroup layout;

	void Start() {
		layout = GetComponent<LayoutGroup>();
	}

	void LateUpdate() {
		Canvas.ForceUpdateCanvases();
		layout.enabled = false;
		layout.enabled = true;
	}
}
