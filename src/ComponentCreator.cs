/*
 * Turns a palette button into a source of RoboComponent blocks: pressing or dragging it copies the
 * prefab into the nearest empty grid cell and then hides the button until that block is removed.
 * Start finds the shared Grid and Controller, labels the button with an icon or a number, and
 * hides it at once if a matching block is already in the scene. PointerDown does the creation and
 * passes the press to the new block. Later drag and release events are forwarded to that block,
 * and the release moves it under the grid. With an axis flag set, a block is only created once the
 * pointer travels CreateDistance along that axis.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ComponentCreator : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler, IBeginDragHandler
{
	public RoboComponent prefab;
	public int componentIndex;

	public bool allowClick;
	public bool horizontalDragEvent;
	public bool verticalDragEvent;

	public Text number;
	public Image icon;
	public Sprite[] icons;

	private Grid grid;
	private Controller controller;
	private Selectable selectable;
	private PassDrag passDrag;
	private CanvasGroup canvasGroup;
	private LayoutElement layoutElement;
	public RoboComponent component;
	private bool created;

	private bool neverCreate;
	private bool menuHidden;

	/// <summary>
	/// Pointer travel in screen pixels that settles an axis gesture: in vertical mode a 25 px move
	/// along y creates a block, but a 20 px move along x first locks creation out for that gesture.
	/// </summary>
	private readonly float CreateDistance = 20f;


	private void Start()
	{
		grid = FindObjectOfType<Grid>();
		controller = FindObjectOfType<Controller>();
		selectable = GetComponentInChildren<Selectable>();
		passDrag = GetComponent<PassDrag>();
		// These components are added fresh here rather than looked up, and HideButton depends on
		// both.
		canvasGroup = gameObject.AddComponent<CanvasGroup>();
		layoutElement = gameObject.AddComponent<LayoutElement>();

		// Indexes beyond the icon list get a one-based number instead, so index 4 shows "5",
		// appended after any existing label text with a space.
		if (componentIndex < icons.Length)
		{
			icon.sprite = icons[componentIndex];
			icon.SetNativeSize();
			icon.gameObject.SetActive(true);
		}
		else
		{
			if (number)
			{
				var number = (componentIndex + 1).ToString();

				if (this.number.text.Length == 0)
				{
					this.number.text = number;
				}
				else
				{
					this.number.text += " " + number;
				}
			}
		}

		var components = FindObjectsOfType<RoboComponent>();

		foreach (var component in components)
		{
			// A block counts as this button's only when type, requirement and index all match; the
			// first match is linked and the button starts hidden.
			if (prefab.type == component.type && prefab.requirement == component.requirement && componentIndex == component.index)
			{
				selectable.interactable = false;
				HideButton(true);

				this.component = component;

				break;
			}
		}
	}

	/// <summary>
	/// The object stays active, so pointer events still arrive; creation is blocked by the
	/// Selectable being non-interactable, while ignoreLayout lets the layout close the gap.
	/// </summary>
	private void HideButton(bool hide)
	{
		canvasGroup.interactable = !hide;
		canvasGroup.alpha = hide ? 0 : 1;

		layoutElement.ignoreLayout = hide;
	}

	/// <summary>
	/// Reacts only when both the block and its index belong to this button.
	/// </summary>
	public void ComponentDestroyed(RoboComponent component, int index)
	{
		if (component == this.component && index == componentIndex)
		{
			selectable.interactable = true;
			// Disabling and re-enabling the Selectable clears its transition state, so the button
			// does not reappear looking pressed.
			selectable.enabled = false;
			selectable.enabled = true;

			this.component = null;

			HideButton(false);
		}
	}


	private void OnEnable()
	{
	}


	private IEnumerator CreateInGrid()
	{
		yield return new WaitForEndOfFrame();

		if (tag == "Ignore")
			yield break;

		if (!selectable.IsInteractable())
			yield break;

		prefab.transform.localPosition = Vector3.zero;

		grid.ComponentToGrid(prefab, out var x, out var y);
		if (!grid.FindNearestEmpty(x, y, prefab))
			yield break;

		prefab.componentIndex = componentIndex;
		prefab.index = componentIndex;
		prefab.creator = this;

		component = Instantiate(prefab);
		component.transform.SetParent(grid.transform, false);
		component.Set(prefab.x, prefab.y, false);
		grid.TakeCells(component);
		controller.playButton.GetComponent<Button>().interactable = true;

		component.AnimateDrag(false, true);
		if (controller.Playing)
		{
			component.EnableControls(true);
			component.enabled = false;
		}

		selectable.interactable = false;
		HideButton(true);
	}


	/// <summary>
	/// Sets the prefab at the pointer to find its cell; the free cell FindNearestEmpty settles on
	/// is read back from prefab.x and prefab.y.
	/// </summary>
	private void PointerDown(PointerEventData eventData)
	{
		if (!selectable.IsInteractable())
			return;

		menuHidden = false;
		prefab.transform.position = eventData.position;

		grid.ComponentToGrid(prefab, out var x, out var y);
		// With no free cell the user gets a message and no block is made.
		if (!grid.FindNearestEmpty(x, y, prefab))
		{
			controller.noEmptySpaceMessage.SetActive(true);
			return;
		}

		prefab.componentIndex = componentIndex;
		prefab.index = componentIndex;
		prefab.creator = this;

		component = Instantiate(prefab);
		// During the drag the block sits under the controller; OnPointerUp moves it to the grid.
		component.transform.SetParent(controller.transform, false);
		component.x = prefab.x;
		component.y = prefab.y;
		component.transform.position = eventData.position;
		// Passing the press on lets the new block start its own drag from this same gesture.
		component.OnPointerDown(eventData);
		controller.hint.SetActive(false);

		controller.playButton.GetComponent<Button>().interactable = true;

		selectable.interactable = false;
		HideButton(true);
		// Marks this gesture as the one that created a block, so OnPointerUp acts only once and
		// only for it.
		created = true;
	}

	/// <summary>
	/// With allowClick, a plain press creates nothing; creation waits for a drag, and in axis modes
	/// it is deferred to OnDrag with PassDrag re-enabled.
	/// </summary>
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (allowClick)
		{
			if (verticalDragEvent)
			{
				neverCreate = false;
				if (passDrag)
					passDrag.enabled = true;
			}
			else if (horizontalDragEvent)
			{
				neverCreate = false;
				if (passDrag)
					passDrag.enabled = true;
			}
			else
			{
				PointerDown(eventData);
			}
		}
	}

	/// <summary>
	/// Without allowClick, the press alone creates the block.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		if (!allowClick)
			PointerDown(eventData);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (component == null || !created)
			return;

		// Keeping world position makes the block drop where it was released.
		component.transform.SetParent(grid.transform, true);
		component.OnPointerUp(eventData);

		created = false;
	}

	/// <summary>
	/// Example in vertical mode: moving 25 px up creates the block and disables PassDrag, while a
	/// sideways move first sets neverCreate so the rest of the gesture only passes through.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
		if (verticalDragEvent)
		{
			if (!neverCreate)
			{
				if (Mathf.Abs(eventData.position.x - eventData.pressPosition.x) >= CreateDistance)
				{
					neverCreate = true;
				}
			}

			if (component == null)
			{
				if (Mathf.Abs(eventData.position.y - eventData.pressPosition.y) >= CreateDistance && !neverCreate)
				{
					PointerDown(eventData);

					if (passDrag)
						passDrag.enabled = false;
				}
			}
		}
		else if (horizontalDragEvent)
		{
			if (!neverCreate)
			{
				if (Mathf.Abs(eventData.position.y - eventData.pressPosition.y) >= CreateDistance)
				{
					neverCreate = true;
				}
			}

			if (component == null)
			{
				if (Mathf.Abs(eventData.position.x - eventData.pressPosition.x) >= CreateDistance && !neverCreate)
				{
					PointerDown(eventData);

					if (passDrag)
						passDrag.enabled = false;
				}
			}
		}

		Drag(eventData);
	}

	private void Drag(PointerEventData eventData)
	{
		if (component == null)
			return;

		// menuHidden turns true once the pointer is over the grid and stays so until the next
		// PointerDown.
		if (!menuHidden)
		{
			if (eventData.pointerCurrentRaycast.gameObject)
			{
				var grid = eventData.pointerCurrentRaycast.gameObject.GetComponent<Grid>();

				if (grid != null)
				{
					menuHidden = true;
				}
			}
		}

		component.OnDrag(eventData);
	}

	public void OnInitializePotentialDrag(PointerEventData eventData)
	{
		// Drag events start at once, so CreateDistance is the only threshold in play.
		eventData.useDragThreshold = false;
	}

	public void VisibilityChanged(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
