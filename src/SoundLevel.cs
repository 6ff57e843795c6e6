/*
 * Shows one component's sound level as a bar and knob. While the element is enabled and the module
 * check passes, it requests a level every half second and shows replies addressed to its component
 * index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundLevel : MonoBehaviour 
{
    public Text index;
    public Image indicator;
    public RectTransform knob;

    private RoboComponent component;
    private float cooldown;

    private void Awake()
    {
        component = GetComponent<RoboComponent>();
        index.text = (component.componentIndex + 1).ToString();
        // Starts empty; EditMode also resets the display to zero.
        Set(0);
        RoboInterface.SoundLevelEvent += SoundChanged;
    }

    private void OnEnable()
    {
        cooldown = 0;
    }

    private void Update()
    {
        if (!component.elementEnabled)
            return;

        if (!Module.ModuleAvailable(ModuleType.Ultrasonic, component.index))
            return;

        cooldown -= Time.deltaTime;
        if (cooldown <= 0)
        {
            RoboInterface.RequestSoundLevel(component.componentIndex);
            cooldown = 0.5f;
        }
    }

    private void OnDestroy()
    {
        RoboInterface.SoundLevelEvent -= SoundChanged;
    }

	private void SoundChanged(byte value, int index)
    {
        if (index != component.componentIndex)
            return;

        // The byte is read as a percentage, so 40 shows 0.4, and values above 100 are clamped to
        // full.
        Set(value / 100.0f);
    }

    public void Set(float value)
    {
        value = Mathf.Clamp01(value);
        indicator.fillAmount = value;
        knob.anchorMax = knob.anchorMin = new Vector2(.5f, value);
    }

    public void EditMode()
    {
        Set(0);
    }
}
