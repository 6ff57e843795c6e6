/*
 * Fits a grid of square cells into the parent's rect and tracks which cells are taken by
 * RoboComponent widgets. When the parent is resized, the grid's size is trimmed down to a whole
 * number of cells, the occupancy map is rebuilt and every RoboComponent in the scene is placed
 * again. Dragging code uses the conversions between grid cells and local positions, the highlight
 * and the nearest-free-cell search. It calls StartDrag and EndDrag around a drag, and FreeCells
 * and TakeCells around each move.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Grid : UIBehaviour {
	public float cellSize = 196;
	public float highlightSize = 208;

	public RectTransform highlight;
	public GameObject deleteArea;
	public GameObject playButton;
	
	/// <summary>
	/// Grid width in cells. It is only set by RefreshGridSize.
	/// </summary>
	int width_;
	public int width { get { return width_; } }

	int height_;
	public int height { get { return height_; } }

	/// <summary>
	/// Occupancy map, indexed as [row y, column x], with true meaning taken.
	/// </summary>
	bool[,] cells;
	
	RectTransform rectTransform;
	/// <summary>
	/// Size delta as set in the editor. Each resize adds its trim to this value, so trims never
	/// pile up.
	/// </summary>
	Vector2 originalSizeDelta;

	protected override void Awake() {
		base.Awake();
		rectTransform = GetComponent<RectTransform>();
		originalSizeDelta = rectTransform.sizeDelta;
		if (RefreshGridSize()) {
			PlaceComponents();
		}
	}

	protected override void OnRectTransformDimensionsChange() {
		base.OnRectTransformDimensionsChange();
		// This callback can fire before Awake has cached the RectTransform.
		if (rectTransform == null) {
			return;
		}
		if (RefreshGridSize()) {
			PlaceComponents();
		}
	}

	/// <summary>
	/// Counts how many whole cells fit and shrinks the rect to match. With cellSize 196, a usable
	/// width of 1000 gives w = 5 and nw = 980, so the rect loses 20 units. It returns false for a
	/// grid of zero cells or an unchanged cell count. Otherwise a new, empty cells array replaces
	/// the old one, so every component must be placed again.
	/// </summary>
	private bool RefreshGridSize() {
		float parentWidth = transform.parent.GetComponent<RectTransform>().rect.width + originalSizeDelta.x;
		float parentHeight = transform.parent.GetComponent<RectTransform>().rect.height + originalSizeDelta.y;
		int w = Mathf.FloorToInt(parentWidth / cellSize);
		int h = Mathf.FloorToInt(parentHeight / cellSize);
		float nw = w * cellSize;
		float nh = h * cellSize;
		if (w <= 0 || h <= 0) {
			return false;
		}
		rectTransform.sizeDelta = originalSizeDelta + new Vector2(nw - parentWidth, nh - parentHeight);
		if (w == width_ && h == height_) {
			return false;
		}
		width_ = w;
		height_ = h;
		cells = new bool[height_, width_];
		return true;
	}

	private void PlaceComponents() {
		// Places every RoboComponent in the scene, in the order the engine returns them. If two
		// overlap, the one found later is moved.
		var components = FindObjectsOfType<RoboComponent>();
		foreach (var component in components) {
			PlaceComponent(component, false);
		}
	}

	/// <summary>
	/// Keeps the component's current cell if it is free. Otherwise it scans rows from y = 0, and
	/// left to right within a row, for the first cell where it fits. It returns false, leaving the
	/// component unplaced, when no cell fits.
	/// </summary>
	public bool PlaceComponent(RoboComponent component, bool animated) {
		if (IsEmptyForComponent(component.x, component.y, component)) {
			component.Set(component.x, component.y, false);
			if (animated) {
				component.AnimateDrag(false, true);
			}
			TakeCells(component);
			return true;
		}
		// The loop bounds stop where the footprint would run past the right or top edge.
		for (int y = 0; y < height_ - (component.height - 1); y++) {
			for (int x = 0; x < width_ - (component.width - 1); x++) {
				if (IsEmptyForComponent(x, y, component)) {
					component.Set(x, y, false);
					if (animated) {
						component.AnimateDrag(false, true);
					}
					TakeCells(component);
					return true;
				}
			}
		}
		return false;
	}

	public void TakeCells(RoboComponent component) {
		SetCells(component.x, component.y, component.width, component.height, true);
	}

	public void FreeCells(RoboComponent component) {
		SetCells(component.x, component.y, component.width, component.height, false);
	}

	/// <summary>
	/// Writes are clipped to the grid, so a footprint that runs past an edge marks only the cells
	/// inside it.
	/// </summary>
	private void SetCells(int x, int y, int width, int height, bool value) {
		for (int i = y; i < y + height && i < height_; i++) {
			for (int j = x; j < x + width && j < width_; j++) {
				cells[i, j] = value;
			}
		}
	}

	/// <summary>
	/// Any part of the footprint outside the grid counts as not empty.
	/// </summary>
	public bool IsEmptyForComponent(int x, int y, RoboComponent component) {
		if (x < 0 || y < 0 || x + component.width > width_ || y + component.height > height_) {
			return false;
		}
		for (int yy = y; yy < y + component.height; yy++) {
			for (int xx = x; xx < x + component.width; xx++) {
				if (cells[yy, xx]) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Searches in rings of growing distance i around (x, y), up to width_ - 1. j walks out from the
	/// middle of each side, 0, 1, -1, 2, -2 … i, and k turns the step through four directions. For
	/// i = 1 the offsets tried are (1,0), (0,1), (-1,0), (0,-1), then (1,1), (-1,1), (-1,-1), (1,-1).
	/// On success it only stores x and y on the component; it does not take the cells.
	/// </summary>
	public bool FindNearestEmpty(int x, int y, RoboComponent component) {
		int[,] leftDown = new int[,] { {  1,  0 }, {  0, -1 }, { -1,  0 }, { 0, 1 } };
		int[,] rightUp =  new int[,] { {  0,  1 }, {  1,  0 }, {  0, -1 }, { -1, 0 } };
		for (int i = 0; i < width_; i++) {
			for (int n = 0; n < Mathf.Max(1, 2 * i); n++) {
				int j = n % 2 == 1 ? (n + 1) / 2 : -n / 2;
				for (int k = 0; k < 4; k++) {
					int dx = leftDown[k, 0] * i + leftDown[k, 1] * j;
					int dy = rightUp[k, 0] * i + rightUp[k, 1] * j;
					if (IsEmptyForComponent(x + dx, y + dy, component)) {
						component.x = x + dx;
						component.y = y + dy;
						return true;
					}
				}
			}
		}
		return false;
	}

	public void ComponentToGrid(RoboComponent component, out int x, out int y) {
		var rt = component.GetComponent<RectTransform>();
		var p = transform.InverseTransformPoint(rt.position);
		// Turns the component's centre into the index of its lower-left cell, rounding to the
		// nearest cell. It is clamped so the whole footprint stays on the grid.
		x = Mathf.RoundToInt((p.x - rectTransform.rect.xMin - rt.rect.width / 2) / cellSize);
		y = Mathf.RoundToInt((p.y - rectTransform.rect.yMin - rt.rect.height / 2) / cellSize);
		x = Mathf.Clamp(x, 0, width_ - component.width);
		y = Mathf.Clamp(y, 0, height_ - component.height);
	}

	public Vector2 GridToComponent(RoboComponent component, int x, int y) {
		var rt = component.GetComponent<RectTransform>();
		Vector2 p;
		// The inverse of ComponentToGrid: it gives the centre of the footprint. For x = 2 and a
		// widget 392 wide, this is xMin + 392 + 196.
		p.x = rectTransform.rect.xMin + x * cellSize + rt.rect.width / 2;
		p.y = rectTransform.rect.yMin + y * cellSize + rt.rect.height / 2;
		return p;
	}

	bool drag;
	/// <summary>
	/// Only one drag can run at a time; a second StartDrag returns false until EndDrag is called.
	/// </summary>
	public bool StartDrag() {
		if (drag) {
			return false;
		}
		drag = true;
		highlight.gameObject.SetActive(true);
		playButton.SetActive(false);
		return true;
	}

	public void EndDrag() {
		if (!drag) {
			return;
		}
		drag = false;
		highlight.gameObject.SetActive(false);
		playButton.SetActive(true);
	}

	public void HightlightComponent(RoboComponent component, int x, int y) {
		var color = component.color;
		color.a = 0.5f;
		highlight.GetComponent<Image>().color = color;
		// The highlight is highlightSize - cellSize (12 by default) larger than the footprint. A
		// 2×1 component gets 404×208.
		highlight.sizeDelta = new Vector2(highlightSize - cellSize + component.width * cellSize, highlightSize - cellSize + component.height * cellSize);
		highlight.localPosition = GridToComponent(component, x, y);
	}
}
