/*
 * Mirrors one robot button's pressed state in the UI. While its element is enabled and the button
 * module is available, Update polls the robot every half second, and the ButtonEvent callback
 * updates the indicator only for the matching component index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonController : MonoBehaviour
{
    public Text index;
    public Image indicator;
    public Sprite buttonOn;
    private Sprite buttonOff;

    RoboComponent component;

    float cooldown;

    void Awake()
    {
        component = GetComponent<RoboComponent>();
        index.text = (component.componentIndex + 1).ToString();
        // The sprite assigned in the editor is kept as the released image, so Set can swap back to
        // it.
        buttonOff = indicator.sprite;
        Set(false);
        RoboInterface.ButtonEvent += ButtonChanged;
    }

    void OnDestroy()
    {
        RoboInterface.ButtonEvent -= ButtonChanged;
    }

    void OnEnable()
    {
        cooldown = 0f;
    }

	void Update ()
    {
        if (!component.elementEnabled)
            return;
        if (!Module.ModuleAvailable(ModuleType.Button, component.index))
            return;

        // OnEnable zeroes the cooldown, so the first request goes out on the first enabled frame.
        cooldown -= Time.deltaTime;
        if (cooldown <= 0f)
        {
            RoboInterface.RequestButton(component.componentIndex);
            cooldown = 0.5f;
        }
    }

    void ButtonChanged(byte pressed, int index)
    {
        if (index == component.componentIndex)
        {
            Set(pressed != 0);
        }
    }

    public void Set(bool pressed)
    {
        indicator.color = pressed ? Color.white : new Color(1f, 1f, 1f, 0.5f);
        indicator.sprite = pressed ? buttonOn : buttonOff;
    }
}
