/*
 * Shows the component number and sends an angle to the servo at this component's index through
 * RemoteService.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ServoController : MonoBehaviour
{
    private RoboComponent component;
    private RemotePlugin plugin;

    public Text name;
    

    void Start()
    {
        component = GetComponent<RoboComponent>();
        plugin = FindObjectOfType<RemotePlugin>();

        name.text = (component.componentIndex + 1).ToString();
    }

    public void UpdateAngle(float angle, int index)
    {
        // The angle is scaled so that 150 maps to 100; for example, 45 gives 30.
        sbyte value = (sbyte)Mathf.Round(angle / 150.0f * 100.0f);
        RemoteService.Instance.SetServo(component.componentIndex, value);
    }
}
