/*
 * Shows the temperature from each TempLevelEvent as whole degrees Celsius in a Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TemperatureComponent : MonoBehaviour 
{
    public Text text;

    private RoboComponent component;

    private void Start()
    {
        component = GetComponent<RoboComponent>();
        RoboInterface.TempLevelEvent += TempChanged;
    }

    private void OnDestroy()
    {
        RoboInterface.TempLevelEvent -= TempChanged;
    }

    private void TempChanged(byte value)
    {
        // Maps the byte linearly onto 10 to 35.5; for example, 128 gives about 22.8, which rounds
        // to 23.
        Set(Mathf.RoundToInt(Mathf.Lerp(10, 35.5f, value / 255.0f)));
    }

    public void Set(int value)
    {
        text.text = value + "°C";
    }
}
