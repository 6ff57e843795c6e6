/*
 * Shows one light sensor's level. While its element is enabled and the module is available, it
 * requests a reading every half second, and LightLevelEvent updates a fill bar and knob only for
 * the matching index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LightComponent : MonoBehaviour
{
    public Text index;
    public Image indicator;
    public RectTransform knob;

    RoboComponent component;

    float cooldown;

    void Awake()
    {
        component = GetComponent<RoboComponent>();
        index.text = (component.componentIndex + 1).ToString();
        Set(0f);
        RoboInterface.LightLevelEvent += LightChanged;
    }

    void OnDestroy()
    {
        RoboInterface.LightLevelEvent -= LightChanged;
    }

    void OnEnable()
    {
        cooldown = 0f;
    }

    void Update()
    {
        if (!component.elementEnabled)
            return;
        if (!Module.ModuleAvailable(ModuleType.Lightsensor, component.index))
            return;
        Debug.Log("light level");
        cooldown -= Time.deltaTime;
        if (cooldown <= 0f)
        {
            RoboInterface.RequestLightLevel(component.componentIndex);
            cooldown = 0.5f;
        }
    }

    void LightChanged(UInt16 value, int index)
    {
        if (index == component.componentIndex)
        {
            Set(value / 65535f);
        }
    }

    public void Set(float value)
    {
        // Readings arrive normalized to 0..1. Set multiplies them back by 65535 and applies
        // tanh(raw × 0.0003), so a raw 1000 gives tanh(0.3) ≈ 0.29 and a raw 10000 gives about
        // 0.995.
        value = (float)Math.Tanh(65535f * value * 0.0003);
        indicator.fillAmount = value;
        knob.anchorMax = knob.anchorMin = new Vector2(0.5f, value);
    }
}
