/*
 * Drives one motor or servo from a slider. The slider value fills a positive or negative indicator
 * and is sent, times 100, as a signed speed that is negated unless the right flag is set. The
 * right property also recolors the two direction labels, and ToggleReverse flips it.
 * AnimateUnderpointer tweens the highlight between 116 and 232 units square.
 */
using UnityEngine;
using UnityEngine.UI;

using DigitalRuby.Tween;

public class MotorController : MonoBehaviour
{
    public enum Rotation {
        Ignore = 0,
        Left = 1,
        Right = 2
    }

    public RectTransform underpointer;

    public Image indicatorPositive;
    public Image indicatorNegative;
    public Text name;

    public Text reverseIndicatorLeft;
    public Text reverseIndicatorRight;

    public bool servo;

    RoboComponent component;

    RemotePlugin plugin;

    bool right_;
    public bool right
    {
        get { return right_; }
        set
        {
            right_ = value;
            // The chosen direction's label is opaque and the other is half transparent.
            reverseIndicatorLeft.color = (right_) ? new Color(1f, 1f, 1f, 0.5f) : Color.white;
            reverseIndicatorRight.color = (right_) ? Color.white : new Color(1f, 1f, 1f, 0.5f);
        }
    }

    void Start()
    {
        underpointer.sizeDelta = new Vector2(116f, 116f);
        component = GetComponent<RoboComponent>();
        plugin = FindObjectOfType<RemotePlugin>();
        name.text = (component.componentIndex + 1).ToString();
    }

    void OnDisable()
    {
    }

    public void AnimateUnderpointer(bool increase)
    {
        TweenFactory.Tween(this, underpointer.sizeDelta, increase ? new Vector2(232f, 232f) : new Vector2(116f, 116f), 0.1f,
            TweenScaleFunctions.QuadraticEaseInOut,
            delegate (ITween<Vector2> t) { underpointer.sizeDelta = t.CurrentValue; }, null);
    }

    public void UpdateIndicators(RoboSlider slider)
    {
        indicatorPositive.fillAmount = Mathf.Max(0f, slider.value);
        indicatorNegative.fillAmount = Mathf.Max(0f, -slider.value);
        if (servo)
            RemoteService.Instance.SetServo(component.componentIndex, (sbyte)Mathf.Round(slider.value * 100f * (right_ ? 1f : -1f)));
        else
            RemoteService.Instance.SetMotor(component.componentIndex, (sbyte)Mathf.Round(slider.value * 100f * (right_ ? 1f : -1f)));
    }

    public void ToggleReverse()
    {
        right = !right;
    }
}
