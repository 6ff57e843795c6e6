/*
 * In Awake, applies per-object overrides chosen by DeviceScaler.SmallScreen: it destroys or hides
 * the object, and on small screens otherwise replaces its RectTransform anchors, position, size
 * and scale with the stored values.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallScreenLayout : MonoBehaviour
{	
	public bool hideOnSmall;
	public bool hideOnLarge;
	
	public bool destroyOnSmall;
	public bool destroyOnLarge;

	public Vector2 position;
	public Vector2 sizeDelta;
	public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
	public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
	public Vector3 scale = Vector3.one;
	
    void Awake()
    {
		if(DeviceScaler.SmallScreen)
		{
			if(destroyOnSmall)
				Destroy(gameObject);
			else
			{
				RectTransform transform = null;
				try
				{
					transform = GetComponent<RectTransform>();
				}
				catch{}
				// A hidden object still gets the small-screen rect values, ready for when it is
				// shown.
				if(hideOnSmall)
					gameObject.SetActive(false);

				if(transform)
				{
					transform.anchorMin = anchorMin;
					transform.anchorMax = anchorMax;
					transform.anchoredPosition = position;
					transform.sizeDelta = sizeDelta;
				}
				// The scale is set even when there is no RectTransform.
				this.transform.localScale = scale;
			}
		}
		else
		{
			// On large screens, destroying takes priority over hiding.
			if(destroyOnLarge)
				Destroy(gameObject);
			else if(hideOnLarge)
				gameObject.SetActive(false);
		}
    }
}
