/*
 * Snaps a ScrollRect's content so that one child sits at the content origin, on the enabled axes.
 * Snap positions are the negated child positions, refreshed whenever the layout system calls the
 * ILayoutGroup methods. Each frame the nearest active child becomes the target unless SetTarget
 * forced one. Once a drag is over and the content is slower than stopSpeed, it eases toward that
 * target. onIndexChanged fires when the nearest child changes, and onDragEnded passes the target
 * when a drag ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class ScrollSnap : UIBehaviour, IBeginDragHandler, IEndDragHandler, ILayoutGroup
{
	public bool snapHorizontal = true;
	public bool snapVertical = false;
	public float smooth = 10.0f;
	public float stopSpeed = 100.0f;

	[SerializeField]
	private int target;
	public IndexChangedEvent onIndexChanged;
	public IndexChangedEvent onDragEnded;

	ScrollRect scrollRect;
	LayoutGroup layoutGroup;
	
	Vector3[] snapPositions;
	/// <summary>
	/// Set by SetTarget to keep the chosen index until the next drag begins.
	/// </summary>
	bool force;
	
	bool dragging;
	
	protected override void Awake()
	{
		base.Awake();
		scrollRect = GetComponent<ScrollRect>();
		layoutGroup = scrollRect.content.GetComponent<LayoutGroup>();
		
		// Sized once, one slot per child present at Awake.
		snapPositions = new Vector3[scrollRect.content.childCount];
		
		RefreshPositions();
	}

	void Update()
	{
		if(!force)
		{
			RefreshTarget();
		}

		if(!dragging)
		{
			// Inertia runs until speed drops below stopSpeed; then velocity is cleared so it does
			// not fight the easing.
			if (scrollRect.velocity.magnitude < stopSpeed)
			{
				scrollRect.velocity = Vector2.zero;
				Vector3 to = GetTargetPosition(target);
				// Unscaled time keeps snapping even when Time.timeScale is 0; with smooth 10 at 60
				// fps, each frame covers about a sixth of the gap.
				scrollRect.content.localPosition = Vector3.Lerp(scrollRect.content.localPosition, to, Time.unscaledDeltaTime * smooth);
				// Within 2 units the content jumps to the exact spot, ending the ever-shrinking
				// approach.
				if (Vector3.Distance(scrollRect.content.localPosition, to) < 2f)
					scrollRect.content.localPosition = to;
			}
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		dragging = false;
	}
	
	public void OnBeginDrag (PointerEventData eventData)
	{
		dragging = true;
		force = false;
	}
	public void OnEndDrag (PointerEventData eventData)
	{
		dragging = false;
		onDragEnded.Invoke(target);
	}

	public void SetLayoutHorizontal()
	{
		if (layoutGroup == null)
			return;
			
		layoutGroup.SetLayoutHorizontal();
		// The layout system can call this before Awake has created the array.
		if (snapPositions != null)
			RefreshPositions();
	}
	public void SetLayoutVertical()
	{
		if (layoutGroup == null)
			return;
			
		layoutGroup.SetLayoutVertical();
		if (snapPositions != null)
			RefreshPositions();
	}

	public void SetTarget(int index)
	{
		target = index;
		force = true;
		
		// Before Awake only the index is stored.
		if(scrollRect)
		{
			var to = GetTargetPosition(target);
			scrollRect.content.localPosition = to;
		}
	}

	void RefreshPositions()
	{
		// Shifts the content by as much as the target's snap point moved, so a relayout keeps the
		// target where it was in view.
		Vector3 oldPosition = GetTargetPosition(target);
		
		for (int i = 0; i < snapPositions.Length; i++)
		{
			// Negated, because moving the content to this position brings the child to the origin.
			snapPositions[i] = -scrollRect.content.GetChild(i).localPosition;
		}
		
		Vector3 newPosition = GetTargetPosition(target);
		Vector3 delta = newPosition - oldPosition;
		scrollRect.content.localPosition += delta;
	}
	void RefreshTarget()
	{
		Vector3 current = scrollRect.content.localPosition;
		float last = float.PositiveInfinity;
		int old = target;
		
		for (int i = 0; i < snapPositions.Length; i++)
		{
			// Inactive children are never chosen.
			if(!scrollRect.content.GetChild(i).gameObject.activeSelf)
				continue;
			
			float distance = Vector3.Distance(current, snapPositions[i]);
			if(last > distance)
			{
				last = distance;
				target = i;
			}
		}
		
		if(old != target)
		{
			onIndexChanged.Invoke(target);
		}
	}
	Vector3 GetTargetPosition(int index)
	{		
		Vector3 pos = snapPositions[index];
		Vector3 cur = scrollRect.content.localPosition;
		// Axes without snapping keep their current coordinate, so snapping never moves the content
		// along them.
		if (!snapHorizontal)
			pos.x = cur.x;
		if (!snapVertical)
			pos.y = cur.y;
		return pos;
	}
	
	[System.Serializable]
	public class IndexChangedEvent : UnityEvent<int> 
	{
	}
}
