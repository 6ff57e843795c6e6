/*
 * Dial with one or more handles, each holding an angle in degrees from startAngle, clamped to
 * minValue..maxValue and stored in values at the handle's index. A press picks the first active
 * handle under the pointer, and dragging turns only that handle. Each change raises onValueChanged
 * with the value and its index. Handles sit on the ellipse inscribed in the rect.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class RoundSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler
{
	public RectTransform[] handles;

	public float startAngle = 90f;
	public float minValue = -90;
	public float maxValue = +90;
	public bool integerValue;
	public int integerStep = 1;

	[SerializeField]
	protected float[] values;
	public virtual float value
	{
		get
		{
			return values[0];
		}
		set
		{
			Set(value, 0, false);
		}
	}

	public ValueChangedEvent onValueChanged;
	public UnityEvent onHandleDown;
	public UnityEvent onHandleUp;

	private RectTransform rectTransform;
	private bool drag;
	private int dragIndex;
	private int pointerId;
	private Vector2 offset;


	private void Awake()
	{
		// Sizes values to match handles and replaces any serialized values, so every handle starts
		// at 0.
		values = new float[handles.Length];

		rectTransform = GetComponent<RectTransform>();

		UpdateVisuals();
	}
	
	/// <summary>
	/// index must be within handles; the rules match RoboSlider.Set, but per handle.
	/// </summary>
	public virtual void Set(float input, int index, bool force = false)
	{
		var newValue = Mathf.Clamp(input, minValue, maxValue);

		if (integerValue)
			newValue = Mathf.Round(newValue / integerStep) * integerStep;

		if (values[index] == newValue && !force)
			return;

		values[index] = newValue;

		UpdateVisuals();

		onValueChanged.Invoke(values[index], index);
	}

	public virtual float Get(int index)
	{
		return values[index];
	}
	
	public void OnPointerDown(PointerEventData eventData)
	{
		if (drag)
			return;

		offset = Vector2.zero;

		// Where handles overlap, the lowest index wins.
		for (var i = 0; i < handles.Length; i++)
		{ 
			if (handles[i] != null && handles[i].gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(handles[i], eventData.position, eventData.enterEventCamera))
			{
				if (RectTransformUtility.ScreenPointToLocalPointInRectangle(handles[i], eventData.position, eventData.pressEventCamera, out var localCursor))
				{
					drag = true;
					dragIndex = i;
					pointerId = eventData.pointerId;
					offset = localCursor;

					onHandleDown.Invoke();

					break;
				}
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!drag || eventData.pointerId != pointerId)
			return;

		drag = false;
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
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out var localCursor))
			return;

		var originalValue = values[dragIndex];
		// Shifts the pointer angle by startAngle. With the default 90, straight up reads 0 and
		// straight right reads -90. DeltaAngle returns the shortest signed turn in -180..180, so
		// crossing behind the dial adds 20 rather than 340.
		var newValue = Mathf.Atan2(localCursor.y, localCursor.x) * Mathf.Rad2Deg - startAngle;
		var delta = Mathf.DeltaAngle(originalValue, newValue);

		Set(values[dragIndex] + delta, dragIndex);
	}

	private void UpdateVisuals()
	{
		for (var i = 0; i < handles.Length; i++)
		{
			// Value 0 with startAngle 90 puts the handle at the top centre of the rect, and radii
			// are half the width and height.
			var radians = (values[i] + startAngle) * Mathf.Deg2Rad;

			handles[i].localPosition = new Vector2(rectTransform.rect.width * 0.5f * Mathf.Cos(radians), rectTransform.rect.height * 0.5f * Mathf.Sin(radians));
		}
	}
	
	[System.Serializable] public class ValueChangedEvent : UnityEvent<float, int> { }
}
