/*
 * Builds the scrollable control menu once, then shows or hides entries as the robot's
 * configuration changes. Start subscribes to configuration events, asks the robot for its
 * configuration and the time, and fills the content container from prefabs, one per possible
 * module index. Each clone gets its index before it is created, so its own ModuleVisible can hide
 * it. RefreshMenu must run after CreateMenu, because it switches the gyro and joystick objects
 * that CreateMenu stores.
 */
using UnityEngine;
using UnityEngine.UI;


public class Menu : MonoBehaviour
{

    public Transform content;
    public Transform motorPrefab;
    public Transform servoPrefab;
    public Transform gyroPrefab;
    public Transform joystickPrefab;
    public Transform playSoundPrefab;
    public Transform ledPrefab;
    public Transform screenPrefab;
    public Transform temperaturePrefab;
    public Transform motionPrefab;
    public Transform lightPrefab;
    public Transform soundPrefab;
    public Transform proximityPrefab;
    public Transform buttonPrefab;

    /// <summary>
    /// Kept because RefreshMenu toggles these two entries itself; other entries hide through their
    /// own ModuleVisible.
    /// </summary>
    GameObject gyro;
    GameObject joystick;

    private void Start()
    {
        RoboInterface.RoboConfigurationEvent += RefreshMenu;
        RoboInterface.RequestRoboConfiguration();
        RoboInterface.SendTime();
        CreateMenu();
        // Applies whatever configuration is already cached, so the menu is correct before any new
        // event arrives.
        RefreshMenu(RoboInterface.config);
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the static event from calling into a destroyed menu.
        RoboInterface.RoboConfigurationEvent -= RefreshMenu;
    }


    GameObject AddCaption(Transform prefab)
    {
        if (prefab == null)
        {
            return null;
        }
        Transform transform = Instantiate(prefab);
        // Passing false keeps the prefab's local layout values, so the parent's layout controls
        // placement.
        transform.SetParent(content, false);
        return transform.gameObject;
    }

    GameObject AddComponent(Transform prefab, int index)
    {
        if (prefab == null)
        {
            return null;
        }
        // The index is written on the prefab itself, so Instantiate copies it. ModuleVisible.Awake
        // runs during Instantiate, so its first visibility check already uses the right index.
        ComponentCreator creator = prefab.GetComponentInChildren<ComponentCreator>();
        if (creator != null)
        {
            creator.componentIndex = index;
        }
        ModuleVisible visi = prefab.GetComponentInChildren<ModuleVisible>();
        if (visi != null)
        {
            visi.index = index;
        }
        Transform transform = Instantiate(prefab);
        transform.SetParent(content, false);
        return transform.gameObject;
    }

    /// <summary>
    /// Child order sets menu order: LEDs, screens, motors, servos, gyro, joystick, sounds, then
    /// sensors. Loop counts come from Module.NumberForType, so 6 motors create indices 0 to 5.
    /// </summary>
    void CreateMenu()
    {
        for (int i = 0; i < Module.NumberForType(ModuleType.LedRgb); i++)
        {
            AddComponent(ledPrefab, i);
        }
        for (int i = 0; i < Module.NumberForType(ModuleType.LedMatrix); i++)
        {
            AddComponent(screenPrefab, i);
        }
        for (int i = 0; i < Module.NumberForType(ModuleType.Motor); i++)
        {
            AddComponent(motorPrefab, i);
        }
        for (int i = 0; i < Module.NumberForType(ModuleType.Servo); i++)
        {
            AddComponent(servoPrefab, i);
        }
        gyro = AddComponent(gyroPrefab, 0);
        joystick = AddComponent(joystickPrefab, 0);
        // Ten play-sound entries and four sound entries are fixed counts, not taken from
        // Module.NumberForType.
        for (int i = 0; i < 10; i++)
        {
            AddComponent(playSoundPrefab, i);
        }
        for (int i = 0; i < Module.NumberForType(ModuleType.Motion); i++)
        {
            AddComponent(motionPrefab, i);
        }
        for (int i = 0; i < Module.NumberForType(ModuleType.Lightsensor); i++)
        {
            AddComponent(lightPrefab, i);
        }
        for (int i = 0; i < 4; i++)
        {
            AddComponent(soundPrefab, i);
        }
        for (int i = 0; i < Module.NumberForType(ModuleType.Ultrasonic); i++)
        {
            AddComponent(proximityPrefab, i);
        }
        for (int i = 0; i < Module.NumberForType(ModuleType.Button); i++)
        {
            AddComponent(buttonPrefab, i);
        }
    }

    public void RefreshMenu(byte[] config)
    {
        int playSoundCount = RoboConfiguration.GetPlaySound(config);
        int ledCount = RoboConfiguration.GetLedCount(config);
        int matrixCount = RoboConfiguration.GetMatrixCount(config);
        int motorCount = RoboConfiguration.GetMotorCount(config);
        int servoCount = RoboConfiguration.GetServoCount(config);
        // The joystick shows only when there are at least two motors: 2 gives 1, and 1 gives 0.
        int joystickCount = RoboConfiguration.GetMotorCount(config) >= 2 ? 1 : 0;
        // Tilt control follows the joystick, and also needs a gyroscope or an accelerometer on the
        // phone.
        int gyroCount = (SystemInfo.supportsGyroscope || SystemInfo.supportsAccelerometer) ? joystickCount : 0;
        joystick.SetActive(joystickCount > 0);
        gyro.SetActive(gyroCount > 0);
        int cameraCount = RoboConfiguration.GetCameraCount(config);
        int irCount = RoboConfiguration.GetIrCount(config);
        int temperatureCount = RoboConfiguration.GetTemperatureCount(config);
        int motionCount = RoboConfiguration.GetMotionCount(config);
        int lightCount = RoboConfiguration.GetLightCount(config);
        int ultrasonicCount = RoboConfiguration.GetProximityCount(config);
        int soundSensorCount = RoboConfiguration.GetProximityCount(config);
    }
}
