/*
 * Shows one motion detector's state. While its element is enabled and the motion module is
 * available, it requests a reading every half second. MotionDetectorEvent then makes the image
 * opaque for a nonzero value and half transparent otherwise, only for the matching component
 * index.
 */
using UnityEngine;
using UnityEngine.UI;

public class MotionComponent : MonoBehaviour
{
    public Text index;
    public Image image;

    RoboComponent component;

    float cooldown;

    void Awake()
    {
        component = GetComponent<RoboComponent>();
        index.text = (component.componentIndex + 1).ToString();
        RoboInterface.MotionDetectorEvent += MotionChanged;
    }

    void OnDestroy()
    {
        RoboInterface.MotionDetectorEvent -= MotionChanged;
    }

    void OnEnable()
    {
        // Zeroing the cooldown makes the first request go out on the first enabled frame.
        cooldown = 0f;
    }

    void Update()
    {
        if (!component.elementEnabled)
            return;
        if (!Module.ModuleAvailable(ModuleType.Motion, component.index))
            return;
        cooldown -= Time.deltaTime;
        if (cooldown <= 0f)
        {
            RoboInterface.RequestMotion(component.componentIndex);
            cooldown = 0.5f;
        }
    }

    void MotionChanged(byte value, int index)
    {
        if (index == component.componentIndex)
        {
            Set(value != 0);
        }
    }

    public void Set(bool d)
    {
        image.color = d ? Color.white : new Color(1f, 1f, 1f, 0.5f);
    }
}
