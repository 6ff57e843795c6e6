/*
 * Shows an ultrasonic distance reading for one component. While the element is enabled and its
 * module is available, it requests a reading every half second; replies for its own component
 * index fill a bar and move a knob.
 */
using UnityEngine;
using UnityEngine.UI;

public class Proximity : MonoBehaviour 
{
    public Text index;
    public Image indicator;
    public RectTransform knob;
    public Text cmText;

    private RoboComponent component;
    private float cooldown;

    private void Awake()
    {
        component = GetComponent<RoboComponent>();
        index.text = (component.componentIndex + 1).ToString();
        RoboInterface.ProximityEvent += ProximityChanged;
    }

    private void OnDestroy()
    {
        RoboInterface.ProximityEvent -= ProximityChanged;
    }

    private void OnEnable()
    {
        // Resetting the cooldown sends the first request on the first Update after enabling.
        cooldown = 0;
    }

    private void Update()
    {
        if (!component.elementEnabled)
            return;

        if (!Module.ModuleAvailable(ModuleType.Ultrasonic, component.index))
            return;

        cooldown -= Time.deltaTime;
        if(cooldown <= 0)
        {
            RoboInterface.RequestUltrasonic(component.componentIndex);
            cooldown = 0.5f;
        }
    }

    private void ProximityChanged(uint value, int index)
    {
        if (index != component.componentIndex)
            return;

        SetValue((int)value);
    }

    public void SetValue(int value)
    {
        // Distances above 150 print as "> 150 cm". The bar maps 0 to 150 onto 0 to 1, so 75 cm
        // gives 0.5 and anything larger stays full.
        cmText.text = value > 150 ? "> 150 cm" : value + " cm";
        float val = value / 150.0f;
        val = Mathf.Clamp01(val);
        indicator.fillAmount = val;
        knob.anchorMax = knob.anchorMin = new Vector2(.5f, val);
    }
}
