/*
 * Implements a horizontally swipeable pager with a dot indicator. A single float, offset, is the
 * whole scroll state. Dragging changes it directly, while a release or SelectPage tweens it to a
 * multiple of the panel width. PlaceElements turns it into page positions and the stretching
 * indicator. Tweens are keyed on the indicator, so a new drag can cancel a running one, and
 * onPageChanged reports the page index chosen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using DigitalRuby.Tween;

public class Pages : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    [System.Serializable]
    public class PageChangedEvent : UnityEvent<int> { }
    public PageChangedEvent onPageChanged;

    public RectTransform[] pages;
    public Sprite dot;
    public RectTransform indicatorContainer;

    RectTransform[] dots;
    RectTransform indicator;
    /// <summary>
    /// This is page index × panel width when the pager rests on a page. It is not clamped during a
    /// drag; PlaceElements clamps its own view of it instead.
    /// </summary>
    float offset;

    RectTransform rectTransform_;
    RectTransform rectTransform
    {
        get
        {
            if (rectTransform_ == null) rectTransform_ = GetComponent<RectTransform>();
            return rectTransform_;
        }
    }
    Camera camera;

    Vector2 old;

    const float SwipeThreshold = 500;
    float dragTime;

    void Start()
    {
        camera = GetComponentInParent<Canvas>().worldCamera;
        dots = new RectTransform[pages.Length];
        for (int i = 0; i < pages.Length; i++)
        {
            dots[i] = CreateDot(i);
        }
        indicator = CreateDot(0);
        indicator.GetComponent<Image>().color = Color.white;
        indicatorContainer.SetAsLastSibling();
        PlaceElements();
    }

    RectTransform CreateDot(int index)
    {
        GameObject dot = new GameObject("Dot");
        dot.transform.SetParent(indicatorContainer, false);
        Image image = dot.AddComponent<Image>();
        image.sprite = this.dot;
        image.color = new Color(1, 1, 1, 0.5f);
        image.type = Image.Type.Sliced;
        RectTransform rt = dot.GetComponent<RectTransform>();
        rt.anchorMax = rt.anchorMin = new Vector2(0.5f, 0);
        rt.sizeDelta = new Vector2(this.dot.rect.width, this.dot.rect.height);
        // Dots are centred and spaced two dot widths apart. With 3 pages and a 10-unit sprite, x
        // is -20, 0 and 20.
        rt.localPosition = new Vector3((index - (pages.Length - 1) / 2f) * this.dot.rect.width * 2, 0);
        return rt;
    }

    void OnDestroy()
    {

    }

    public void SelectPage(int index, bool animated = false)
    {
        if (animated)
        {
            TweenFactory.Tween(indicator, offset, index * rectTransform.rect.width, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, t => {
                offset = t.CurrentValue;
                PlaceElements();
            });
        }
        else
        {
            offset = index * rectTransform.rect.width;
            PlaceElements();
        }
        if (onPageChanged != null)
        {
            onPageChanged.Invoke(index);
        }
    }

    void PlaceElements()
    {
        if (dots == null) return;

        float width = rectTransform.rect.width;
        float height = rectTransform.rect.height;
        // virtualPage is the fractional page index, clamped to the first and last page so that
        // overscrolling does not move the pages past either end.
        float virtualPage = offset / width;
        if (virtualPage < 0) virtualPage = 0;
        if (virtualPage > pages.Length - 1) virtualPage = pages.Length - 1;

        for (int i = 0; i < pages.Length; i++)
        {
            pages[i].localPosition = new Vector2(width * (i - virtualPage), 0);
        }

        int left = Mathf.Clamp(Mathf.FloorToInt(virtualPage), 0, dots.Length - 1);
        int right = Mathf.Clamp(Mathf.CeilToInt(virtualPage), 0, dots.Length - 1);

        float x0 = dots[left].localPosition.x;
        float x1 = dots[right].localPosition.x;
        float t = Mathf.Repeat(virtualPage, 1);
        // The indicator spans from x0 to x1. During the first half of a transition its right edge
        // advances, and during the second half its left edge catches up. With dots at 0 and 20 and
        // virtualPage 1.25, t = 0.25 gives x0 = 0 and x1 = 10, so the indicator is 10 plus one dot
        // wide and centred at 5.
        if (t < 0.5f) x1 = Mathf.Lerp(x0, x1, t * 2);
        else x0 = Mathf.Lerp(x0, x1, (t - 0.5f) * 2);
        indicator.sizeDelta = new Vector2((x1 - x0) + dots[0].rect.width, dots[0].rect.height);
        indicator.localPosition = new Vector2((x0 + x1) / 2, 0);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, camera, out old);
        // Stops any running page tween without resetting offset, so the drag continues from
        // wherever the animation was.
        TweenFactory.RemoveTweenKey(indicator, TweenStopBehavior.DoNotModify);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float width = rectTransform.rect.width;
        // This picks the nearest page: a width of 100 and an offset of 130 give a target of 100.
        float target = Mathf.Round(offset / width) * width;

        Vector2 now;
        float velocity = 0;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, camera, out now);
        Vector2 before;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position - eventData.delta, camera, out before);
        // Velocity is the last pointer movement divided by the time elapsed since the most recent
        // OnDrag call.
        velocity = (now - before).x / (Time.time - dragTime);

        // A fast swipe only moves one page past the rounded target when offset already lies on
        // that side of it. With an offset of 130 and a target of 100, a velocity below -500 gives
        // 200. With an offset of 70 and a target of 100, a velocity above 500 gives 0.
        if (velocity < -SwipeThreshold && target - offset < 0) target += width;
        if (velocity > SwipeThreshold && target - offset > 0) target -= width;

        target = Mathf.Max(target, 0);
        target = Mathf.Min(target, (pages.Length - 1) * width);

        TweenFactory.Tween(indicator, offset, target, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, t => {
            offset = t.CurrentValue;
            PlaceElements();
        });

        if (onPageChanged != null)
        {
            // Listeners receive the destination index as soon as the release is handled, before
            // the tween finishes.
            onPageChanged.Invoke(Mathf.RoundToInt(target / width));
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 temp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, camera, out temp);
        // Moving the finger right lowers offset, which slides the pages right toward earlier
        // pages.
        offset -= temp.x - old.x;
        old = temp;
        PlaceElements();
        dragTime = Time.time;
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        eventData.useDragThreshold = false;
    }
}
