/*
 * Scales and fades a popup in over 0.2 s when it starts, and out again before DestroyThis removes
 * it, unless animate is off. The CanvasGroup is non-interactable while a tween runs and is
 * re-enabled in the completion callback, before any follow-up action runs.
 */
using UnityEngine;
using DigitalRuby.Tween;

public class Popup : MonoBehaviour
{
    CanvasGroup canvasGroup;
    public bool animate = true;

    void Start()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        if (animate)
        {
            Animate(0, 1);
        }
    }

    void OnDestroy()
    {
        // Stops the tween keyed to this popup and leaves its current values as they are.
        TweenFactory.RemoveTweenKey(this, TweenStopBehavior.DoNotModify);
    }

    public void DestroyThis()
    {
        if (animate)
        {
            Animate(1, 0, () => {
                Destroy(gameObject);
            });
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Animate(float start, float end, System.Action action = null)
    {
        canvasGroup.interactable = false;
        TweenFactory.Tween(this, start, end, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, t => {
            transform.localScale = new Vector3(t.CurrentValue, t.CurrentValue, t.CurrentValue);
            canvasGroup.alpha = t.CurrentValue;
        }, t => {
            canvasGroup.interactable = true;
            if (action != null) action();
        });
    }
}
