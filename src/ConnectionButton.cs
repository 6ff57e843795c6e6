/*
 * Connects to a device and retries on failure: Connect allows three tries and swaps the button for
 * a spinner, and each disconnected report uses a try and reconnects until none remain.
 */
using UnityEngine;

public class ConnectionButton : MonoBehaviour
{
	public string deviceId;
	public float time;
	public bool robo;
	public GameObject button;
	public GameObject spinner;

	private int attempts;

	private void Start()
	{
		RoboPlugin.ConnectionStateChangedEvent += RefreshConnectionState;
	}

	private void OnDestroy()
	{
		RoboPlugin.ConnectionStateChangedEvent -= RefreshConnectionState;
	}

	public void Connect()
	{
		attempts = 3;
		RoboPlugin.ConnectDevice(deviceId);
		button.SetActive(false);
		spinner.SetActive(true);
	}

	private void RefreshConnectionState(int state)
	{
		// Other states are ignored. Three failures in a row mean three connect calls, after which
		// the button comes back.
		if (state == RoboPlugin.StateDisconnected)
		{
			attempts--;

			if (attempts > 0)
			{
				RoboPlugin.ConnectDevice(deviceId);
			}
			else
			{
				button.SetActive(true);
				spinner.SetActive(false);
			}
		}
	}
}
