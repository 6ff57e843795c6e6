/*
 * WiFi setup dialog for the robot: prefills the SSID from the device, sends SSID and password,
 * turns the robot's WiFi manager on or off, and shows the status codes and text the robot reports.
 */
using UnityEngine.UI;
using UnityEngine;

public class WiFiDialog : MonoBehaviour
{
	public InputField ssidField;
	public InputField passwordField;
	public Text detailedStatus;
	public Text wifiStatus;
	/// <summary>
	/// Local on/off state only; it starts false and is not read back from the robot.
	/// </summary>
	private bool wifiEnabled;

	void Start()
	{
		var ssid = RoboPlugin.GetWiFiSSID();
		// The field keeps its current text when the device reports no SSID.
		if (ssid != null)
			ssidField.text = ssid;

		RoboInterface.WiFiStatusStringEvent += RoboInterface_WiFiStatusStringEvent;
		RoboInterface.WiFiStatusEvent += RoboInterface_WiFiStatusEvent;
	}

	private void RoboInterface_WiFiStatusEvent(byte status)
	{
		// Codes 0 through 4 map to words; any other code is shown as its number.
		switch (status)
		{
			case 0:
				wifiStatus.text = "unknown";
				break;
			case 1:
				wifiStatus.text = "disconnected";
				break;
			case 2:
				wifiStatus.text = "connecting";
				break;
			case 3:
				wifiStatus.text = "connected";
				break;
			case 4:
				wifiStatus.text = "error";
				break;
			default:
				wifiStatus.text = status.ToString();
				break;
		}
	}

	private void RoboInterface_WiFiStatusStringEvent(string status)
	{
		detailedStatus.text = status;
	}

	void OnDestroy()
	{
		RoboInterface.WiFiStatusStringEvent -= RoboInterface_WiFiStatusStringEvent;
		RoboInterface.WiFiStatusEvent -= RoboInterface_WiFiStatusEvent;
	}

	/// <summary>
	/// The first call sends Connect, and each later call alternates with Disconnect.
	/// </summary>
	public void ToggleWiFi()
	{
		wifiEnabled = !wifiEnabled;
		RoboInterface.SetWiFiManager((byte)(wifiEnabled ? RoboInterface.WiFiManagerCommand.Connect : RoboInterface.WiFiManagerCommand.Disconnect));
	}

	public void SendInfo()
	{
		RoboInterface.SetWiFiSSID(ssidField.text);
		RoboInterface.SetWiFiPassword(passwordField.text);
	}

	public void RequestStatus()
	{
		RoboInterface.RequestWiFiStatus();
	}
}
