/*
 * Creates hint pop-ups as children of this object from a prefab.
 */
using UnityEngine;

public class HintController : MonoBehaviour {
	public Hint hintPrefab;
	
	public void AddHint(string text, float width, float height, float x, float y, Vector2 offset, RectTransform target) {
		var hint = Instantiate(hintPrefab, transform);
		hint.SetHint(text, width, height, x, y, offset, target);
	}
}
