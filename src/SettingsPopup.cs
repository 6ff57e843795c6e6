/*
 * On a tap that is not a drag, creates the settings panel from settingsPrefab under the first
 * Canvas found and centers it. The panel receives the nearest ISettingsData on this object or its
 * parents.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class SettingsPopup : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	public Settings settingsPrefab;
	private Canvas canvas;
	private RectTransform rectTransform;

	void Awake()
	{
		canvas = FindObjectOfType<Canvas>();
		rectTransform = GetComponent<RectTransform>();
	}

	void OnDestroy()
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!enabled)
			return;
		if (eventData.dragging)
			return;
		var settings = Instantiate(settingsPrefab);
		settings.transform.SetParent(canvas.transform, false);
		settings.transform.localPosition = Vector3.zero;
		var parentSettings = GetComponentInParent<ISettingsData>();
		// When no parent provides settings data, the panel keeps whatever data the prefab had.
		if (parentSettings != null)
			settings.data = parentSettings;
	}
}
