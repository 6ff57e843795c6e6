/*
 * Runs a test flow: battery reports must show both mode 1 and another mode before the Done button
 * unlocks. The OTA screen then uploads update.bin to the robot by HTTP PUT, retrying until it
 * succeeds. Firmware version reports are compared with the previous one to show an up-to-date,
 * success or failure message.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NewTestScenario : MonoBehaviour {

	public GameObject chargingScreen;

	public GameObject otaScreen;

	public Button batteryButtonDone;

	public Text otaLabel;

	public Button longTermTestButton;

	public GameObject spinner;

	public Button wifiSettingsButton;
	public string firmwareAddress = "http://192.168.4.1:8032";

	private string oldVersion;

	/// <summary>
	/// Bit flags: 1 once mode 1 is reported, 2 once any other mode is; 3 means both were seen.
	/// </summary>
	private int batteryState;

	Coroutine coroutine;

	private bool updateStarted;

	// Use this for initialization
	void Start () {
		RoboInterface.BatteryEvent += RoboInterface_BatteryEvent;
		RoboInterface.FirmwareVersionEvent += RoboInterface_FirmwareVersionEvent;

		RoboInterface.RequestBattery();
		RoboInterface.RequestFirmwareVersion();
	}

	void OnDestroy()
	{
		RoboInterface.BatteryEvent -= RoboInterface_BatteryEvent;
		RoboInterface.FirmwareVersionEvent -= RoboInterface_FirmwareVersionEvent;
	}

	void OnApplicationFocus(bool focus)
	{
		if (RoboPlugin.GetWiFiSSID() == "ROBO-OTA")
		{
			otaLabel.text = "更新 - updating";
			spinner.SetActive(true);
		}
	}

	private void RoboInterface_BatteryEvent(byte capacity, byte mode)
	{
		if (mode == 1)
		{
			// For example, a mode 1 event sets 1 and a later mode 2 event makes 3, which enables
			// the button.
			batteryState |= 1;
		}
		else
		{
			batteryState |= 2;
		}

		if (batteryState == 3)
		{
			batteryButtonDone.interactable = true;
		}
	}

	private void RoboInterface_FirmwareVersionEvent(string version)
	{
		if (coroutine != null)
		{
			StopCoroutine(coroutine);
			coroutine = null;
		}

		// A repeated version is ignored. The first report matching LastRoboVersion means already
		// current; a later change to it means success; a later change to anything else means
		// failure.
		if (oldVersion != version)
		{
			spinner.SetActive(false);

			if (version == RoboInterface.LastRoboVersion)
			{
				if (oldVersion == null)
				{
					otaLabel.text = "固件已经是最新的 - firmware already up to date";
					wifiSettingsButton.gameObject.SetActive(false);
				}
				else
				{
					otaLabel.text = "更新成功 - update successful";
				}

				longTermTestButton.gameObject.SetActive(true);
			}
			else if (oldVersion != null)
			{
				otaLabel.text = "更新不成功，请再试一次 - update not successful, try again!";
			}

			oldVersion = version;
		}
	}

	public void GoToOTAScreen()
	{
		chargingScreen.SetActive(false);
		otaScreen.SetActive(true);

		coroutine = StartCoroutine(PutCoroutine("update.bin"));
	}

	public void OpenWiFiSettings()
	{
		RoboInterface.FirmwareUpdate(true, false);
		wifiSettingsButton.gameObject.SetActive(false);
		RoboPlugin.OpenWiFiSettings();
	}

	/// <summary>
	/// Each attempt waits up to 10 s before timing out; failed attempts are retried at once, and
	/// the label changes only after a successful upload.
	/// </summary>
	private IEnumerator PutCoroutine(string name)
	{
		string path = Path.Combine(Application.streamingAssetsPath, name);
		byte[] data;
		UnityWebRequest www;
		if (path.Contains("://"))
		{
			www = UnityWebRequest.Get(path);
			yield return www.SendWebRequest();
			data = www.downloadHandler.data;
			www.Dispose();
		}
		else
		{
			data = File.ReadAllBytes(path);
		}

		while (true)
		{
			www = UnityWebRequest.Put(firmwareAddress, data);
			www.timeout = 10;

			yield return www.SendWebRequest();

			if (www.isNetworkError || www.isHttpError)
			{
				Debug.Log("error: " + www.error + " code: " + www.responseCode);
				www.Dispose();
			}
			else
			{
				Debug.Log("Put upload complete!");
				www.Dispose();
				break;
			}
		}

		otaLabel.text = "Updating...";

		updateStarted = true;
	}

	/// <summary>
	/// Starts the long test with 100, disconnects, and returns to the connection scene.
	/// </summary>
	public void StartLongTermTest()
	{
		RoboInterface.StartLongTest(100);

		RoboPlugin.DisconnectDevice(false);
		SceneManager.LoadScene("connection");
	}
}
