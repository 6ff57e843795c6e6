/*
 * Edits a square LED matrix by touch, size cells a side. Awake builds a grid of pixel images,
 * leaving out cells near each corner. Pointer down picks a brush value opposite to the touched
 * cell, and drag paints that value onto each cell it crosses. Every edit, toggle, reset or
 * rotation rebuilds the matrix, rotated a quarter turn per Rotate call and packed one byte per
 * row, and sends it through RemoteService; while off, it sends eight zero bytes instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LedScreen : UIBehaviour, IPointerDownHandler, IDragHandler, IInitializePotentialDragHandler
{
    public Text index;
    public Sprite spriteOff;
    public Sprite spriteOn;
    public Image ledOnImage;

    public float pixelSize = 36;
    public int size = 8;
    public int corner = 1;

    /// <summary>
    /// Indexed [row, col]. Row 0 is at the bottom, because rows map to increasing local y.
    /// </summary>
    bool[,] value;
    Image[,] images;

    RectTransform rectTransform;
    bool brush;

    RoboComponent component;

    bool on = true;

    int rotation;

    protected override void Awake()
    {
        base.Awake();
        value = new bool[size, size];
        images = new Image[size, size];
        rectTransform = GetComponent<RectTransform>();
        component = GetComponentInParent<RoboComponent>();
        index.text = (component.componentIndex + 1).ToString();

        for (int row = 0; row < size; ++row)
        {
            for (int col = 0; col < size; ++col)
            {
                // This sums the distances to the nearest edge by row and by column. With corner 1,
                // only the four corner cells (sum 0) are skipped, and their images entries stay
                // null.
                if (Mathf.Min(row, size - row - 1) + Mathf.Min(col, size - col - 1) < corner)
                    continue;
                GameObject pixel = new GameObject();
                pixel.name = "Pixel";
                Image image = pixel.AddComponent<Image>();
                image.transform.SetParent(transform, false);
                // Centres the grid on the transform. For example, with size 8 and pixelSize 36,
                // column 0 sits at (0 - 4 + 0.5) * 36 = -126.
                image.rectTransform.localPosition = new Vector2((col - size / 2f + 0.5f) * pixelSize, (row - size / 2f + 0.5f) * pixelSize);
                image.sprite = spriteOn;
                images[row, col] = image;
                RefreshImage(col, row);
            }
        }
    }

    public void PlayMode()
    {
        RefreshServiceMatrix();
    }

    void OnDisable()
    {
        if (component.elementEnabled)
        {
            RemoteService.Instance.SetMatrix(component.index, new byte[8]);
        }
    }

    void RefreshImage(int x, int y)
    {
        if (images[y, x] == null)
            return;
        images[y, x].color = value[y, x] ? Color.white : new Color(1f, 1f, 1f, 0.5f);
        images[y, x].SetNativeSize();
        // Lit pixels are moved last among their siblings, so they draw over unlit ones.
        if (value[y, x])
            images[y, x].transform.SetAsLastSibling();
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        Vector2 localPosition;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPosition))
        {
            // Shifting by half the grid width moves the origin to the lower-left edge. For
            // example, x = -126 maps to (-126 + 144) / 36 = 0.5, which floors to column 0.
            int col = Mathf.FloorToInt((localPosition.x + size * pixelSize / 2f) / pixelSize);
            int row = Mathf.FloorToInt((localPosition.y + size * pixelSize / 2f) / pixelSize);
            if (col < 0 || row < 0 || col >= size || row >= size)
                return;
            // Pressing a lit cell sets the brush to off, and pressing an unlit cell sets it to on,
            // so one drag either erases or paints throughout.
            brush = !value[row, col];
            SetPixel(col, row, brush);
        }
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        Vector2 localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPosition);
        int col = Mathf.FloorToInt((localPosition.x + size * pixelSize / 2f) / pixelSize);
        int row = Mathf.FloorToInt((localPosition.y + size * pixelSize / 2f) / pixelSize);
        if (col < 0 || row < 0 || col >= size || row >= size)
            return;
        SetPixel(col, row, brush);
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        eventData.useDragThreshold = false;
    }

    void SetPixel(int x, int y, bool on)
    {
        value[y, x] = on;
        RefreshImage(x, y);
        RefreshServiceMatrix();
    }

    public void ToggleOn()
    {
        on = !on;
        ledOnImage.color = on ? new Color(1f, 1f, 1f, 0.5f) : new Color(0f, 0f, 0f, 0.5f);
        RefreshServiceMatrix();
    }

    public void Reset()
    {
        for (int row = 0; row < 8; ++row)
        {
            for (int col = 0; col < 8; ++col)
            {
                value[row, col] = false;
                RefreshImage(col, row);
            }
        }
        RefreshServiceMatrix();
    }

    public void Rotate() {
        rotation++;
        rotation %= 4;
        RefreshServiceMatrix();
    }

    void RefreshServiceMatrix()
    {
        if (on)
        {
            bool[,] v = value;
            for (int i = 0; i < rotation; ++i) {
                bool[,] w = new bool[size, size];
                for (int row = 0; row < 8; ++row) {
                    for (int col = 0; col < 8; ++col) {
                        // Each pass copies source cell [size-1-col, row] into [row, col], which is
                        // a quarter turn. The rotation field decides whether 0, 1, 2 or 3 passes
                        // run.
                        w[row, col] = v[size - 1 - col, row];
                    }
                }
                v = w;
            }
            byte[] aValue = new byte[8];
            for (int y = 0; y < 8; ++y)
            {
                for (int x = 0; x < 8; ++x)
                {
                    if (v[y, x])
                        aValue[y] |= (byte)(1 << x);
                }
            }
            RemoteService.Instance.SetMatrix(component.index, aValue);
        }
        else
        {
            RemoteService.Instance.SetMatrix(component.index, new byte[8]);
        }
    }
}
