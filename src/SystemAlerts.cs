/*
 * Shows notifications with matching icons when the robot reports low battery or a firmware update.
 * Subscriptions are made in Start and removed in OnDestroy.
 */
using UnityEngine;

public class SystemAlerts : MonoBehaviour
{
	public Transform batteryIcon;
	public Transform updateIcon;

	void Start()
	{
		RoboInterface.BatteryAlertEvent += OnBatteryAlert;
		RoboInterface.FirmwareUpdateEvent += OnFirmwareUpdate;
	}

	void OnDestroy()
	{
		RoboInterface.BatteryAlertEvent -= OnBatteryAlert;
		RoboInterface.FirmwareUpdateEvent -= OnFirmwareUpdate;
	}

	private void OnBatteryAlert()
	{
		NotificationManager.Instance.Notify("Robo battery is low, please connect to the charger.", 2f, new Transform[] { batteryIcon }, null);
	}

	private void OnFirmwareUpdate(byte status)
	{
		// Only status 1 produces a notification; other statuses are ignored.
		if (status == 1)
			NotificationManager.Instance.Notify("New firmware update is available. Check robot's menu to update.", 2f, new Transform[] { updateIcon }, null);
	}
}
