/*
 * Navigation stack of panels that slide horizontally inside this rect, with main as the root. Push
 * slides the new panel in from the right while the previous one moves out left; Pop and PopAll
 * slide back the other way. Each panel needs a CanvasGroup: the outgoing panel stops taking
 * raycasts at once, the incoming one only when the 0.5 s tween completes, and the covered panel is
 * deactivated then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;

public class FlowLayout : MonoBehaviour 
{
	RectTransform rectTransform;
	public RectTransform main;
	Stack<RectTransform> views = new Stack<RectTransform>();
	
    void Start()
    {
		rectTransform = GetComponent<RectTransform>();
		
		Push(main);
    }
	
	public void Push(RectTransform rect)
	{
		// The root appears without animation.
		if(views.Count == 0)
		{
			views.Push(rect);
			rect.gameObject.SetActive(true);
			rect.GetComponent<CanvasGroup>().blocksRaycasts = true;
		}
		else
		{
			RectTransform last = views.Peek();
			views.Push(rect);
			// The new panel starts one container width to the right, off view.
			Vector3 to = new Vector3(rectTransform.rect.width, 0);
			rect.localPosition = to;
			rect.gameObject.SetActive(true);
			last.GetComponent<CanvasGroup>().blocksRaycasts = false;
			TweenFactory.Tween(rectTransform, rect.localPosition, Vector3.zero, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, (t) =>
			{
				rect.localPosition = t.CurrentValue;
				// Both panels move together one width apart, so the old one leaves on the left as
				// the new one enters.
				last.localPosition = t.CurrentValue-to;
			}, (t) =>
			{
				last.gameObject.SetActive(false);
				rect.GetComponent<CanvasGroup>().blocksRaycasts = true;
			});
		}
	}
	public void Pop()
	{
		// The root is never popped.
		if(views.Count <= 1)
			return;
		
		RectTransform last = views.Pop();
		RectTransform next = views.Peek();
		
		Vector3 to = new Vector3(rectTransform.rect.width, 0);
		// The revealed panel starts one width to the left and slides in as the top one leaves to
		// the right.
		next.localPosition = -to;
		next.gameObject.SetActive(true);
		last.GetComponent<CanvasGroup>().blocksRaycasts = false;
		TweenFactory.Tween(rectTransform, next.localPosition, Vector3.zero, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, (t) =>
		{
			next.localPosition = t.CurrentValue;
			last.localPosition = t.CurrentValue+to;
		}, (t) =>
		{
			last.gameObject.SetActive(false);
			next.GetComponent<CanvasGroup>().blocksRaycasts = true;
		});
	}
	public void PopAll()
	{
		if(views.Count <= 1)
			return;
		
		RectTransform last = views.Pop();
		RectTransform next = views.Peek();
		// Intermediate panels are dropped without animation; they were deactivated when covered,
		// so only the top and the root move.
		while(views.Count > 1)
		{
			views.Pop();
			next = views.Peek();
		}
		
		Vector3 to = new Vector3(rectTransform.rect.width, 0);
		next.localPosition = -to;
		next.gameObject.SetActive(true);
		last.GetComponent<CanvasGroup>().blocksRaycasts = false;
		TweenFactory.Tween(rectTransform, next.localPosition, Vector3.zero, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, (t) =>
		{
			next.localPosition = t.CurrentValue;
			last.localPosition = t.CurrentValue+to;
		}, (t) =>
		{
			last.gameObject.SetActive(false);
			next.GetComponent<CanvasGroup>().blocksRaycasts = true;
		});
	}
}
