/*
 * Linear slider that places its handle by pinning both anchors to the normalized value along one
 * axis. Every write goes through Set, which clamps, snaps to integerStep and raises onValueChanged
 * with the slider itself. Dragging maps the pointer's spot in the handle's parent to a normalized
 * value. Release and disable snap back to defaultValue when resetToDefault is on. With
 * animateValue, Update eases the drawn position toward the real one.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoboSlider : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler
{
	public enum Axis
	{
		Horizontal,
		Vertical
	}

	public RectTransform handle;
	public Graphic highlighted;

	/// <summary>
	/// The handle's parent is the drag space, and its size along the axis is the full value range.
	/// </summary>
	private RectTransform container;
	
	public float minValue = -1;
	public float maxValue = +1;
	public float defaultValue = 0;
	public bool resetToDefault = true;
	public bool integerValue;
	public int integerStep = 1;
	public bool animateValue;

	[SerializeField]
	protected float _value;
	public virtual float value
	{
		get
		{
			return _value;
		}
		set
		{
			Set(value);
		}
	}
	/// <summary>
	/// An empty range reads as 0. The setter works the other way: with range -1..1, 0.75 becomes
	/// 0.5.
	/// </summary>
	public float normalizedValue
	{
		get
		{
			if (Mathf.Approximately(minValue, maxValue))
				return 0;

			return Mathf.InverseLerp(minValue, maxValue, value);
		}
		set
		{
			this.value = Mathf.Lerp(minValue, maxValue, value);
		}
	}
	private float visualValue;

	public Axis axis = Axis.Horizontal;

	public ValueChangedEvent onValueChanged;
	public UnityEvent onHandleDown;
	public UnityEvent onHandleUp;

	private bool drag;
	private int pointerId;
	private Vector2 offset;


	protected override void Awake()
	{
		base.Awake();

		if (highlighted != null)
			highlighted.CrossFadeAlpha(0, 0, false);

		container = handle.parent.GetComponent<RectTransform>();

		// Writing the field directly skips Set, so the default is neither clamped nor reported.
		_value = defaultValue;
		visualValue = normalizedValue;
	}

	private void Update()
	{
		// Closes a share of the gap each frame of deltaTime times 10, about a sixth at 60 fps.
		visualValue = Mathf.Lerp(visualValue, normalizedValue, Time.deltaTime * 10);

		UpdateVisuals();
	}


	private void OnDisable()
	{
		if (resetToDefault)
			value = defaultValue;
	}

	protected virtual void Set(float input, bool force = false)
	{
		var newValue = Mathf.Clamp(input, minValue, maxValue);

		// Snapping comes after clamping: with a step of 5, 7.2 gives Round(1.44) times 5, which is
		// 5.
		if (integerValue)
			newValue = Mathf.Round(newValue / integerStep) * integerStep;

		// ForceSet passes force so listeners hear an unchanged value again.
		if (_value == newValue && !force)
			return;

		_value = newValue;

		UpdateVisuals();

		onValueChanged.Invoke(this);
	}

	public void ForceSet(float value)
	{
		Set(value, true);
	}
	
	public void OnPointerDown(PointerEventData eventData)
	{
		if (drag)
			return;

		offset = Vector2.zero;

		// Only a press on the handle itself starts a drag; tapping elsewhere on the track does
		// nothing.
		if (handle != null && RectTransformUtility.RectangleContainsScreenPoint(handle, eventData.position, eventData.enterEventCamera))
		{
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(handle, eventData.position, eventData.pressEventCamera, out var localCursor))
			{
				drag = true;
				pointerId = eventData.pointerId;
				// The grab point inside the handle is subtracted later, so the value follows the
				// pointer without the handle jumping to it.
				offset = localCursor;

				if (highlighted != null)
					highlighted.CrossFadeAlpha(1, 0, false);
			
				onHandleDown.Invoke();
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!drag || eventData.pointerId != pointerId)
			return;

		drag = false;

		if (highlighted != null)
			highlighted.CrossFadeAlpha(0, .1f, false);

		if (resetToDefault)
			value = defaultValue;

		onHandleUp.Invoke();
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!drag || eventData.pointerId != pointerId)
			return;

		UpdateDrag(eventData);
	}

	public void OnInitializePotentialDrag(PointerEventData eventData)
	{
		eventData.useDragThreshold = false;
	}

	private void UpdateDrag(PointerEventData eventData)
	{
		if (container != null)
		{
			// The axis enum doubles as the vector index, 0 for x and 1 for y; a zero size is
			// skipped to avoid dividing by it.
			if (container.rect.size[(int)axis] > 0)
			{
				Vector2 localCursor;
				if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position, eventData.pressEventCamera, out localCursor))
					return;

				// Moves the cursor from pivot-relative to edge-relative. With a width of 200 and a
				// zero offset, the right edge reads 200/200, which is 1.
				localCursor -= container.rect.position;

				normalizedValue = Mathf.Clamp01((localCursor - offset)[(int)axis] / container.rect.size[(int)axis]);
				// The eased value is snapped to the real one so the handle tracks the finger
				// without lag.
				visualValue = normalizedValue;

				UpdateVisuals();
			}
		}
	}

	private void UpdateVisuals()
	{
		if (handle != null)
		{
			var anchorMin = Vector2.zero;
			var anchorMax = Vector2.one;

			// Equal min and max anchors on the axis pin the handle, while the other axis stretches
			// from 0 to 1.
			anchorMax[(int)axis] = anchorMin[(int)axis] = animateValue ? visualValue : normalizedValue;

			handle.anchorMin = anchorMin;
			handle.anchorMax = anchorMax;
		}
	}
	
	[System.Serializable] public class ValueChangedEvent : UnityEvent<RoboSlider> { }
}
