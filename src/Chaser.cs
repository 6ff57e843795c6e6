/*
 * Moves this rect up to its grandparent and makes it track a target rect's position and size every
 * LateUpdate, either snapping to it or easing toward it. When one target is destroyed, the other
 * chasers ease for one second so they glide to the reflowed layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class Chaser : MonoBehaviour
{
	public RectTransform target;
	Vector3 position;
	bool chase;
	RectTransform rectTransform;
	float chaseTime;
	void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		rectTransform.parent = transform.parent.parent;
	}
	void Refresh()
	{
		// The first refresh starts at the target's position, so there is no glide in from the
		// origin.
		if(!chase)
		{
			position = target.position;
			chase = true;
		}
		if(chaseTime > 0)
		{
			// Covers 10% of the remaining gap each frame while chaseTime lasts.
			position = Vector3.Lerp(position, target.position, 0.1f);
			chaseTime -= Time.deltaTime;
		}
		else
		{
			position = target.position;
		}
		rectTransform.position = position;
		rectTransform.sizeDelta = target.sizeDelta;
	}
	
	void LateUpdate()
	{
		Refresh();
	}
	
	public void DestroyTarget()
	{
		Chaser[] components = FindObjectsOfType<Chaser>();
		foreach(Chaser component in components)
		{
			if(component != this)
				component.chaseTime = 1.0f;
		}
		Destroy(target.gameObject);
		// Disabled so LateUpdate no longer reads the destroyed target.
		enabled = false;
	}
}
