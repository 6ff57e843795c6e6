/*
 * One selectable robot model in the workshop. A click asks RobotWorkshop to select it by its
 * position in the builds array. While interactable (selected), Update turns touch input into
 * gestures: a one-finger drag rotates the model, and two fingers pan, pinch-zoom and twist it
 * around their midpoint. Position, scale and rotation setters tween over 1.2 seconds or apply
 * instantly. SetAssembly forwards the slider factor to every child RobotPart.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using DigitalRuby.Tween;

public class WorkshopBuild : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IInitializePotentialDragHandler
{
	public static readonly Quaternion NativeRotation = Quaternion.Euler(-30.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, -60.0f, 0.0f);
	public Transform model;
	public RectTransform shadow;
	public Text title;
	public GameObject checkmarks;
	/// <summary>
	/// Requirement bitmask of modules, assigned by RobotWorkshop.Start. The integer fields below
	/// are part counts shown in the blocks list, and 0 hides that entry.
	/// </summary>
	public long requirement;
	public int connectorBlock;
	public int connectorFlat;
	public int connectorLego;
	public int wheelLarge;
	public int wheelSmall;
	public float nativeScale = 1f;
	public Quaternion explodedRotation = NativeRotation;
	
	private RectTransform rectTransform;
	private Vector2 defaultSizeDelta;
	private RobotWorkshop workshop;
	private RobotPart[] parts;
	/// <summary>
	/// Touches from the previous frame; gestures are measured as the change from these to the
	/// current touches.
	/// </summary>
	private Touch[] prev;
	private const float RotationSensitivity = 0.2f;
	private Vector3 pivot;
	private bool drag;

	void Start()
	{
		SetScale(nativeScale, false);
		SetRotation(NativeRotation, false);
		workshop = GetComponentInParent<RobotWorkshop>();
		parts = GetComponentsInChildren<RobotPart>();
		rectTransform = GetComponent<RectTransform>();
		defaultSizeDelta = rectTransform.sizeDelta;
	}

	void Update()
	{
		if (!interactable)
			return;
		// The first interactive frame only stores a snapshot, so there is no stale delta.
		if (prev == null)
		{
			prev = (Touch[]) Input.touches.Clone();
			return;
		}
		var touches = Input.touches;
		// One-finger rotation needs a drag in progress and exactly one touch in both frames.
		// Vertical movement turns the model about the x axis and horizontal movement about the y
		// axis, 0.2 degrees per pixel.
		if (drag && touches.Length == 1 && prev.Length == 1)
		{
			var diff = touches[0].position - prev[0].position;
			var zero = Vector3.zero;
			model.RotateAround(zero, Vector3.right, diff.y * RotationSensitivity);
			model.RotateAround(zero, Vector3.up, -diff.x * RotationSensitivity);
		}
		if (touches.Length == 2 && prev.Length == 2)
		{
			// Panning moves by the change in the finger midpoint, scaled so that one screen height
			// equals 2 units.
			Vector3 screenPos = ((touches[0].position + touches[1].position)/2 - (prev[0].position + prev[1].position)/2);
			model.position += screenPos/Screen.height*2;
			// Zoom factor is the ratio of finger distances. For example, fingers going from 100 to
			// 150 pixels apart scale the model by 1.5.
			var scale = Vector2.Distance(touches[0].position, touches[1].position)/Vector2.Distance(prev[0].position, prev[1].position);
			// Midpoint mapped to the same units, relative to screen center. For example, on a 2000
			// by 1000 screen, a midpoint of (1500, 500) becomes (1, 0).
			pivot = new Vector3(((touches[0].position.x + touches[1].position.x)/2 - Screen.width/2)/Screen.height*2, ((touches[0].position.y + touches[1].position.y)/2 - Screen.height/2)/Screen.height*2);
			// Scaling the model's offset from the pivot keeps the pivot point fixed under the
			// fingers while zooming.
			var prevOffset = model.position - pivot;
			var nextOffset = pivot + prevOffset*scale;
			model.localScale *= scale;
			model.position = nextOffset;
			var prevAngle = Mathf.Atan2(touches[0].position.y - touches[1].position.y, touches[0].position.x - touches[1].position.x)*Mathf.Rad2Deg;
			var nextAngle = Mathf.Atan2(prev[0].position.y - prev[1].position.y, prev[0].position.x - prev[1].position.x)*Mathf.Rad2Deg;
			// Twists about the pivot by the signed shortest change in the angle of the line
			// between the two fingers, from last frame to this one.
			model.RotateAround(pivot, Vector3.forward, Mathf.DeltaAngle(nextAngle, prevAngle));
		}
		if (touches.Length == 0)
		{
			// Once all fingers lift, any depth drift is cleared by putting z back to 0.
			model.position = new Vector3(model.position.x, model.position.y, 0f);
		}
		prev = (Touch[]) Input.touches.Clone();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		workshop.SelectBuild(Array.IndexOf(workshop.builds, this));
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		drag = true;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		drag = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
	}

	/// <summary>
	/// Turning off the drag threshold makes OnBeginDrag fire on the first movement, so rotation
	/// starts without a dead zone.
	/// </summary>
	public void OnInitializePotentialDrag(PointerEventData eventData)
	{
		eventData.useDragThreshold = false;
	}

	private bool interactable_;
	public bool interactable
	{
		get { return interactable_; }
		set
		{
			interactable_ = value;
			title.gameObject.SetActive(!value);
			// While selected, the rect grows to 5000 by 5000 so it catches gestures across the
			// whole screen; otherwise it goes back to its size recorded in Start.
			rectTransform.sizeDelta = value ? new Vector2(5000, 5000) : defaultSizeDelta;
			checkmarks.SetActive(value);
			// Deselecting tweens the model back to the local origin, undoing any panning. The
			// shadow shrinks to nothing while selected.
			if (!value)
				TweenFactory.Tween(null, model.localPosition, Vector3.zero, 1.2f, TweenScaleFunctions.QuarticEaseOut, t => { model.localPosition = t.CurrentValue; });
			TweenFactory.Tween(null, shadow.localScale, value ? Vector3.zero : new Vector3(0.8f, 0.8f, 1), 1.2f, TweenScaleFunctions.QuarticEaseOut, t => { shadow.localScale = t.CurrentValue; });
		}
	}

	public void SetPosition(Vector3 position, bool animated = true)
	{
		if (animated)
			TweenFactory.Tween(null, transform.localPosition, position, 1.2f, TweenScaleFunctions.QuarticEaseOut, t => { transform.localPosition = t.CurrentValue; });
		else
			transform.localPosition = position;
	}

	public void SetScale(float scale, bool animated = true)
	{
		var s = new Vector3(scale, scale, scale);
		if (animated)
			TweenFactory.Tween(null, model.localScale, s, 1.2f, TweenScaleFunctions.QuarticEaseOut, t => { model.localScale = t.CurrentValue; });
		else
			model.localScale = s;
	}

	public void SetRotation(Quaternion rotation, bool animated = true)
	{
		if (animated)
			TweenFactory.Tween(null, model.localRotation, rotation, 1.2f, TweenScaleFunctions.QuarticEaseOut, t => { model.localRotation = t.CurrentValue; });
		else
			model.localRotation = rotation;
	}

	/// <summary>
	/// Every RobotPart found under this build in Start gets the same factor.
	/// </summary>
	public void SetAssembly(float factor)
	{
		foreach (var p in parts)
		{
			p.Apply(factor);
		}
	}
}
