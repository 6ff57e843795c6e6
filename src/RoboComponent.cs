/*
 * A block on the control grid. In edit mode a press lifts it out of its cells and shows the delete
 * area; it follows the pointer while the nearest free cell is highlighted, and a release drops it
 * into that cell, or over the delete area removes it and gives its palette button back. In play
 * mode its controls take the input instead. Only a change of the layout marks the project changed.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.EventSystems;

public class RoboComponent : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public ModuleType type;
    public long requirement;
    public int index;
    public int componentIndex;
    public ComponentCreator creator;

    /// <summary>
    /// Lower-left cell and size, in cells.
    /// </summary>
    public int x;
    public int y;
    public int width = 1;
    public int height = 1;

    public Color color = Color.white;

    bool playing;
    bool enabledSelf_ = true;
    public bool enabledSelf
    {
        get { return enabledSelf_; }
        set
        {
            enabledSelf_ = value;
            SetControls(elementEnabled);
        }
    }
    public bool elementEnabled { get { return playing && enabledSelf_; } }

    Grid grid_;
    Grid grid
    {
        get
        {
            if (grid_ == null) grid_ = FindObjectOfType<Grid>();
            return grid_;
        }
    }

    bool ready;
    bool drag;
    bool placed;
    int startX;
    int startY;
    Vector3 offset;

    void Update()
    {
        // Every Start of a new block has run by now, so its controls can be switched off safely.
        if (ready)
            return;
        ready = true;
        SetControls(elementEnabled);
    }

    void OnDestroy()
    {
        TweenFactory.RemoveTweenKey(this, TweenStopBehavior.DoNotModify);
        TweenFactory.RemoveTweenKey(transform, TweenStopBehavior.DoNotModify);
    }

    public void Set(int x, int y, bool animated)
    {
        this.x = x;
        this.y = y;
        placed = true;
        Vector3 position = grid.GridToComponent(this, x, y);
        if (animated)
            TweenFactory.Tween(transform, transform.localPosition, position, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, t => transform.localPosition = t.CurrentValue);
        else
            transform.localPosition = position;
    }

    public void AnimateDrag(bool drag, bool animated)
    {
        Vector3 scale = drag ? new Vector3(1.1f, 1.1f, 1f) : Vector3.one;
        if (animated)
            TweenFactory.Tween(this, transform.localScale, scale, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, t => transform.localScale = t.CurrentValue);
        else
            transform.localScale = scale;
    }

    public void EnableControls(bool on)
    {
        playing = on;
        SetControls(elementEnabled);
        BroadcastMessage(on ? "PlayMode" : "EditMode", SendMessageOptions.DontRequireReceiver);
    }

    void SetControls(bool on)
    {
        foreach (var behaviour in GetComponentsInChildren<Behaviour>(true))
        {
            if (behaviour != this && (behaviour is IEventSystemHandler || behaviour is TiltController))
                behaviour.enabled = on;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!enabled || !grid.StartDrag())
            return;
        drag = true;
        startX = x;
        startY = y;
        grid.FreeCells(this);
        grid.deleteArea.SetActive(true);
        transform.SetAsLastSibling();
        offset = transform.position - (Vector3)eventData.position;
        AnimateDrag(true, true);
        Highlight();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!drag)
            return;
        transform.position = (Vector3)eventData.position + offset;
        Highlight();
    }

    /// <summary>
    /// FindNearestEmpty stores the free cell in x and y, where the release places the block.
    /// </summary>
    void Highlight()
    {
        int x, y;
        grid.ComponentToGrid(this, out x, out y);
        grid.FindNearestEmpty(x, y, this);
        grid.HightlightComponent(this, this.x, this.y);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!drag)
            return;
        drag = false;
        if (RectTransformUtility.RectangleContainsScreenPoint(grid.deleteArea.GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera))
        {
            if (placed)
                Workspace.projectChanged = true;
            if (creator != null)
                creator.ComponentDestroyed(this, componentIndex);
            Destroy(gameObject);
        }
        else
        {
            if (!placed || x != startX || y != startY)
                Workspace.projectChanged = true;
            Set(x, y, true);
            grid.TakeCells(this);
            AnimateDrag(false, true);
        }
        grid.deleteArea.SetActive(false);
        grid.EndDrag();
    }
}
