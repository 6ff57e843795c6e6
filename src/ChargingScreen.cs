/*
 * Shows a charging overlay while a connected robot reports battery mode 2 or 3, and hides the
 * screen-space overlay canvases found at Start while it does. Visibility is recomputed on battery
 * events, on disconnect, and on enable and disable. Update only refreshes the robot name and steps
 * the fill animation. The static event handlers are added in Start and removed in OnDestroy.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChargingScreen : MonoBehaviour 
{
	public Canvas canvas;
	public InputField name;
	public Image batteryLevel;
	public Text batteryLabel;
	public GameObject oldHelpButton;
	public GameObject newHelpButton;
	
	Canvas[] hide;
    void Start()
    {
		// Collected once at Start, so overlay canvases created later are not hidden.
		hide = FindObjectsOfType<Canvas>().Where(x=>x.renderMode == RenderMode.ScreenSpaceOverlay).ToArray();
        RoboInterface.BatteryEvent += RoboInterface_BatteryEvent;
		RoboPlugin.ConnectionStateChangedEvent += RoboPlugin_ConnectionStateChangedEvent;

        batteryLevel.color = new Color32(0x01, 0xA3, 0x7C, 0xFF);
		RefreshVisibility();
    }
    void OnDestroy()
    {
        RoboInterface.BatteryEvent -= RoboInterface_BatteryEvent;
		RoboPlugin.ConnectionStateChangedEvent -= RoboPlugin_ConnectionStateChangedEvent;
    }
    void Update()
	{
		name.text = RoboPlugin.LastName;
		// Steps the fill in fifths over a 5 s cycle: at time 7.3, Repeat gives 2.3, Ceil gives 3,
		// and the fill is 0.6.
		batteryLevel.fillAmount = Mathf.Ceil(Mathf.Repeat(Time.time, 5)) / 5.0f;
	}
    private void RoboInterface_BatteryEvent(byte capacity, byte mode)
    {
		RefreshVisibility();
    }
	private void RoboPlugin_ConnectionStateChangedEvent(int state)
	{
		if(state == RoboPlugin.StateDisconnected)
			RefreshVisibility();
	}
	void OnEnable()
	{
		RefreshVisibility();
	}
	void OnDisable()
	{
		RefreshVisibility();
	}
    void RefreshVisibility()
    {
        bool canShow = (RoboInterface.batteryMode == 2 || RoboInterface.batteryMode == 3) && RoboPlugin.ConnectionState == RoboPlugin.StateConnected;
		
        canvas.gameObject.SetActive(canShow);
        // hide is null until Start, so a refresh from an earlier OnEnable skips the loop.
        if (hide != null)
        {
            foreach (var h in hide)
                h.gameObject.SetActive(!canShow || !gameObject.activeSelf);
        }
		
		// The help button is picked by robot type only when the screen appears.
		if(canShow)
		{
			oldHelpButton.SetActive(!RoboInterface.Robo_2);
            newHelpButton.SetActive(RoboInterface.Robo_2);
		}
    }
    
    public void Disconnect()
    {
        RoboPlugin.DisconnectDevice(false);
		SceneManager.LoadScene("my_robot");
	}
}
