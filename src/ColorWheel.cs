/*
 * Circular colour picker: the pointer position in the rect sets hue by angle and saturation by
 * distance from the centre, with brightness always 1. A press that lands on the handle starts a
 * drag tied to that pointer id. Every drag step goes through the value setter, which normalises
 * the colour, moves the handle and raises onValueChanged only on a real change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ColorWheel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler
{
	public RectTransform handle;
	
	public ValueChangedEvent onValueChanged;
	public UnityEvent onHandleDown;
	public UnityEvent onHandleUp;

	[SerializeField]
	protected Color value_ = Color.white;
	public virtual Color value
	{
		get
		{
			return value_;
		}
		set
		{
			Set(value);
		}
	}

	private RectTransform rectTransform;
	private bool drag;
	private int pointerId;
	private Vector2 offset;

	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();

		UpdateVisuals();
	}
	
	/// <summary>
	/// Brightness is forced to full, so a dark red (0.5, 0, 0) is stored as (1, 0, 0). An unchanged
	/// result returns early and raises no event.
	/// </summary>
	protected virtual void Set(Color input)
	{
		float hue, saturation, value;
		Color.RGBToHSV(input, out hue, out saturation, out value);

		saturation = Mathf.Clamp01(saturation);
		value = 1;

		var color = Color.HSVToRGB(hue, saturation, value);
			
		if (value_ == color)
			return;

		value_ = color;

		UpdateVisuals();

		onValueChanged.Invoke(value_);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (drag)
			return;

		offset = Vector2.zero;

		if (handle != null)
		{
			// A drag starts only when the press point lands inside the handle's rect.
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(handle, eventData.position, eventData.pressEventCamera, out var localCursor) && handle.rect.Contains(localCursor))
			{
				drag = true;
				pointerId = eventData.pointerId;
				offset = localCursor;

				UpdateDrag(eventData);
				onHandleDown.Invoke();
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

		// The cursor is scaled so the rim reads 1 and x is mirrored, and a quarter turn is taken
		// off. The top of the wheel, at x 0 and y 1, has atan2 of π/2, which gives hue 0. The left
		// edge gives -0.25, which wraps to hue 0.75. Corners can give a distance above 1; Set
		// clamps the resulting saturation.
		var x = -localCursor.x / (rectTransform.rect.width * 0.5f);
		var y = localCursor.y / (rectTransform.rect.height * 0.5f);

		var angle = Mathf.Atan2(y, x);
		var dist = new Vector2(x, y).magnitude;

		angle -= Mathf.PI / 2;
		angle /= Mathf.PI * 2;
		angle = Mathf.Repeat(angle, 1);

		value = Color.HSVToRGB(angle, dist, 1);
	}

	/// <summary>
	/// Inverse of UpdateDrag: the hue gets the quarter turn back, x is mirrored again, and the
	/// radius is scaled by saturation. Awake calls it so the handle matches the serialized colour.
	/// </summary>
	private void UpdateVisuals()
	{
		if (handle != null)
		{
			Color.RGBToHSV(value, out var hue, out var saturation, out var brightness);

			var angle = hue * Mathf.PI * 2;
			angle += Mathf.PI / 2;

			var width = rectTransform.rect.width * 0.5f;
			var height = rectTransform.rect.height * 0.5f;

			handle.localPosition = new Vector2(-width * saturation * Mathf.Cos(angle), height * saturation * Mathf.Sin(angle));
		}
	}

	[System.Serializable] public class ValueChangedEvent : UnityEvent<Color> { }
}
