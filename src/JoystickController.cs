/*
 * Turns a joystick vector into tank-style drive. The y axis adds to both sides and the x axis
 * splits them. Each available motor then gets the left or right speed, scaled to -100..100,
 * according to its MotorSetup rotation; Ignore motors get nothing.
 */
using UnityEngine;

public class JoystickController : MonoBehaviour
{
    bool flipHorizontal;
    bool flipVertical;

    MotorSetup setup;

    void Start()
    {
        setup = GetComponent<MotorSetup>();
    }

    public void ToggleHorizontal(bool on)
    {
        flipHorizontal = on;
        Debug.Log("flipHorizontal " + flipHorizontal);
    }

    public void ToggleVertical(bool on)
    {
        flipVertical = on;
        Debug.Log("flipVertical " + flipVertical);
    }

    public void AxisChanged(Vector2 value)
    {
        // For example, full forward (0, 1) gives left 1 and right 1. The right value is then
        // negated to -1, and reverse flips both signs.
        float left = value.y + value.x;
        float right = value.y - value.x;

        right *= -1f;
        if (setup.reverse)
        {
            left *= -1f;
            right *= -1f;
        }

        left = Mathf.Clamp(left, -1f, 1f);
        right = Mathf.Clamp(right, -1f, 1f);

        for (int i = 0; i < Module.NumberForType(ModuleType.Motor); ++i)
        {
            if (!Module.ModuleAvailable(ModuleType.Motor, i))
                continue;
            if (setup.GetRotation(i) == MotorController.Rotation.Left)
            {
                RemoteService.Instance.SetMotor(i, (sbyte)Mathf.Round(left * 100f));
            }
            else if (setup.GetRotation(i) == MotorController.Rotation.Right)
            {
                RemoteService.Instance.SetMotor(i, (sbyte)Mathf.Round(right * 100f));
            }
        }
    }
}
