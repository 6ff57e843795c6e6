/*
 * A click-driven switch: each click flips isOn, and onValueChanged fires with the new value only
 * when isOn really changes, whether a click or code set it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class RoboToggle : MonoBehaviour, IPointerClickHandler
{
    public ToggleEvent onValueChanged = new ToggleEvent();

    bool isOn_;
    public bool isOn
    {
        get { return isOn_; }
        set
        {
            if (isOn_ == value)
                return;
            isOn_ = value;
            onValueChanged.Invoke(isOn_);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        isOn = !isOn;
    }

    [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }
}
