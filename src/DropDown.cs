/*
 * Collapses and expands a layout element by tweening its preferred height between zero and the
 * height it had at Start, over 0.2 seconds with quadratic easing.
 */
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;

public class DropDown : MonoBehaviour
{
    private float height;
    private LayoutElement layoutElement;
    private bool visible = true;

    private void Start()
    {
        layoutElement = GetComponent<LayoutElement>();
        height = layoutElement.preferredHeight;
    }

    public void Toggle()
    {
        Show(!visible);
    }

    public void Show(bool show)
    {
        visible = show;
        // The tween starts from the current height, so a toggle in the middle of a tween reverses
        // smoothly.
        TweenFactory.Tween(this, layoutElement.preferredHeight, show ? height : 0, .2f, TweenScaleFunctions.QuadraticEaseInOut, t =>
        {
            layoutElement.preferredHeight = t.CurrentValue;
        });
    }
}
