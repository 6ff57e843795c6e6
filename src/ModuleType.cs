/// <summary>
/// Module kinds, with None as the default value, zero.
/// </summary>
public enum ModuleType
{
    None,
    Motor,
    Servo,
    LedRgb,
    LedMatrix,
    Ir,
    Camera,
    Button,
    Lightsensor,
    Meteo,
    Ultrasonic,
    Motion
}
