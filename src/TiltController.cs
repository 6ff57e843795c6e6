/*
 * Drives the motors by tilting the device while its toggle is on. Each frame it reads the
 * gyroscope attitude relative to the attitude at switch-on, or the accelerometer if there is no
 * gyroscope, and maps it to a stick value within the unit circle. That value is shown on the
 * handle, mixed into left and right power, and sent to each available motor. Turning the toggle
 * off sends one final zero frame. Disabling the component stops the motors, and ToggleChanged
 * switches joystick and motor components off while tilt is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class TiltController : MonoBehaviour 
{
    public RectTransform handle;
    private bool active;

    private Quaternion origin;
    private RoboToggle toggle;
    private MotorSetup setup;
    private const float MaxAngle = 20.0f;
    private const float MaxAcceleration = 0.34f;

    private float l;
    private float r;
    private bool prev;
    private bool flipHorizontal;
    private bool flipVertical;

    private void SetHandle(Vector2 value)
    {
        if (handle)
        {
            handle.anchorMin = handle.anchorMax = (value + Vector2.one) * .5f;
        }
    }

    void Start()
    {
        toggle = GetComponentInChildren<RoboToggle>();

        if (SystemInfo.supportsGyroscope)
            Input.gyro.enabled = true;

        setup = GetComponent<MotorSetup>();
    }
	
	void Update () 
    {
        Vector2 input = Vector2.zero;

        if (toggle.isOn)
        {
            if (SystemInfo.supportsGyroscope)
            {
                // On the first frame after the toggle turns on, the current attitude becomes the
                // zero point.
                if (!prev)
                    origin = Quaternion.Inverse(Input.gyro.attitude);

                Quaternion q = origin * Input.gyro.attitude;
                Vector3 euler = q.eulerAngles;
                // Wraps each angle into the range -180 to 180, so a small backward tilt reads as
                // -10 rather than 350.
                float x = Mathf.Repeat(euler.y + 180, 360) - 180;
                float y = Mathf.Repeat(-euler.x + 180, 360) - 180;
                
                // A tilt of 20 degrees gives full input; 10 degrees gives 0.5.
                input.x = x / MaxAngle;
                input.y = y / MaxAngle;

                // Normalizing only past length 1 keeps small tilts proportional and caps
                // diagonals; for example, (1, 1) becomes about (0.71, 0.71).
                if (input.sqrMagnitude > 1)
                    input.Normalize();
            }
            else if(SystemInfo.supportsAccelerometer)
            {
                input.x = Input.acceleration.x / MaxAcceleration;
                input.y = Input.acceleration.y / MaxAcceleration;

                if (input.sqrMagnitude > 1)
                    input.Normalize();
            }

            Debug.Log(input);
        }
        else
        {
            // After the toggle turns off, one more pass runs with zero input to stop the motors;
            // later frames return here.
            if (!prev)
                return;            
        }

        SetHandle(input);

        // Forward input adds to both sides, and turning adds to the left side and subtracts from
        // the right, which is then negated. For example, input (0.5, 1) gives l 1.5, clamped to 1,
        // and r -0.5.
        float l = input.y + input.x;
        float r = input.y - input.x;
        r *= -1;

        if(setup.reverse)
        {
            l *= -1;
            r *= -1;
        }

        //clamp
        l = Mathf.Clamp(l, -1, 1);
        r = Mathf.Clamp(r, -1, 1);

        // Each available motor gets l or r, scaled to -100 to 100, according to its rotation
        // setting; motors with any other rotation get nothing.
        for (int i = 0; i < Module.NumberForType(ModuleType.Motor); i++)
        {
            if (!Module.ModuleAvailable(ModuleType.Motor, i))
                continue;

            if (setup.GetRotation(i) == MotorController.Rotation.Left)
            {
                RemoteService.Instance.SetMotor(i, (sbyte)Mathf.Round(l * 100));
            }
            else if (setup.GetRotation(i) == MotorController.Rotation.Right)
            {
                RemoteService.Instance.SetMotor(i, (sbyte)Mathf.Round(r * 100));
            }
        }

        this.l = l;
        this.r = r;

        prev = toggle.isOn;
    }

    private void OnDisable()
    {
        for (int i =0; i < Module.NumberForType(ModuleType.Motor); i ++)
        {
            if (!Module.ModuleAvailable(ModuleType.Motor, i))
                continue;

            RemoteService.Instance.SetMotor(i, 0);
        }

        toggle.isOn = false;
    }

    public void ToggleHorizontal(bool on)
    {
        flipHorizontal = on;
    }

    public void ToggleVertical(bool on)
    {
        flipVertical = on;
    }

    public void ToggleChanged (bool on)
    {
        JoystickController[] joysticks = FindObjectsOfType<JoystickController>();
        foreach(JoystickController joystick in joysticks)
        {
            // Joystick and motor components are disabled while tilt is on and re-enabled when it
            // turns off.
            joystick.GetComponent<RoboComponent>().enabledSelf = !on;
        }

        MotorController[] motors = FindObjectsOfType<MotorController>();
        foreach(MotorController motor in motors)
            motor.GetComponent<RoboComponent>().enabledSelf = !on;
    }
}
