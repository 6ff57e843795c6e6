/*
 * Shows or hides delete crosses on list entries and removes an entry on request. Each remover
 * scales its cross between zero and one with a 0.2 second tween and disables its ComponentCreator
 * while the cross shows. Entries whose component index is below preinstalledNumber never get a
 * cross.
 */
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;

public class ElementRemover : MonoBehaviour 
{
    public RectTransform element;
    public RectTransform cross;
    public int preinstalledNumber;
    private ComponentCreator creator;

    private ScrollRect scrollRect;

    public bool preinstalled { get { return creator.componentIndex < preinstalledNumber; } }

    private void Start()
    {
        creator = GetComponent<ComponentCreator>();
        scrollRect = GetComponentInParent<ScrollRect>();
    }

    private void OnDestroy()
    {
        // Removes this object's tween key without changing the cross's current scale.
        TweenFactory.RemoveTweenKey(this, TweenStopBehavior.DoNotModify);
    }

    public void ShowCrosses(bool show)
    {
        ElementRemover[] removers = scrollRect.GetComponentsInChildren<ElementRemover>();
        foreach(ElementRemover e in removers)
        {
            if (!e.preinstalled)
                e.ShowCross(show);
        }
    }

    public void ShowCross(bool show)
    {
        creator.enabled = !show;
        TweenFactory.Tween(this, cross.localScale, show ? Vector3.one : Vector3.zero, .2f, TweenScaleFunctions.QuadraticEaseInOut,t =>
        {
            cross.localScale = t.CurrentValue;
        });
    }

    public void RemoveElement()
    {
        // The container is notified before the entry is destroyed, and every cross in the scroll
        // view is hidden.
        GetComponentInParent<ElementContainer>().ElementRemoved(creator);
        ShowCrosses(false);
        Destroy(element.gameObject);
    }
}
