/*
 * Controls one LED. The slider value is used as an HSV hue at full saturation and value, and the
 * toggle switches the LED on and off; each change is sent through RemoteService for this
 * component's index. PlayMode resends the current on state and color. Disabling an enabled element
 * clears the color and turns the LED off.
 */
using UnityEngine;
using UnityEngine.UI;

public class LedController : MonoBehaviour
{
    public Image handler;
    public Text number;
    public Image toggleButton;
    public RoboSlider slider;

    RoboComponent component;

    RemotePlugin plugin;

    bool on;

    void Start()
    {
        component = GetComponent<RoboComponent>();
        plugin = FindObjectOfType<RemotePlugin>();
        number.text = (component.componentIndex + 1).ToString();
    }

    public void PlayMode()
    {
        RemoteService.Instance.SetLedOn(component.componentIndex, this.on);
        if (this.on)
        {
            Color color = Color.HSVToRGB(slider.value, 1f, 1f);
            RemoteService.Instance.SetLedColor(component.componentIndex, color);
        }
    }

    void OnDisable()
    {
        if (component.elementEnabled)
        {
            RemoteService.Instance.SetLedColor(component.componentIndex, Color.clear);
            RemoteService.Instance.SetLedOn(component.componentIndex, false);
        }
    }

    public void ChangeColor(RoboSlider slider)
    {
        Color color = Color.HSVToRGB(slider.value, 1f, 1f);
        handler.color = color;
        RemoteService.Instance.SetLedColor(component.componentIndex, color);
    }

    public void ToggleState()
    {
        on = !on;
        // Translucent white marks the LED as on and translucent black as off. Since on starts
        // false, the first toggle turns the LED on.
        toggleButton.color = on ? new Color(1f, 1f, 1f, 0.5f) : new Color(0f, 0f, 0f, 0.5f);
        RemoteService.Instance.SetLedOn(component.componentIndex, on);
        if (on)
        {
            Color color = Color.HSVToRGB(slider.value, 1f, 1f);
            RemoteService.Instance.SetLedColor(component.componentIndex, color);
        }
    }
}
