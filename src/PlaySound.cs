/*
 * Turns a pointer press on this element into a sound or IR command through RoboInterface, using
 * the index of the sibling RoboComponent. Awake labels the button with an icon when icons has one
 * for that index, and with a 1-based number otherwise. Press and release switch the tint on
 * target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlaySound : UIBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Graphic target;
    public Color normal, pressed;
    public Text number;
    public Image icon;
    public bool ir;
    public Sprite[] icons;
    RoboComponent component;
    
    protected override void Awake()
    {
        base.Awake();
        component = GetComponent<RoboComponent>();
        if (component.componentIndex < icons.Length)
        {
            icon.sprite = icons[component.componentIndex];
            icon.gameObject.SetActive(true);
        }
        else
        {
            number.text = (component.componentIndex + 1).ToString();
        }
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        target.color = pressed;
        if (ir)
        {
            // Commands are 1-based to match the number label, so index 0 sends 1.
            RoboInterface.PlayIr((byte)(component.componentIndex + 1));
        }
        else
        {
            RoboInterface.PlaySound((byte)(component.componentIndex + 1));
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        target.color = normal;
    }
}
