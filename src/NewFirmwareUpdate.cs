/*
 * Runs the firmware update dialog through three screen groups (update, USB, Wi-Fi); ShowScreen
 * keeps at most one screen active across them. There are three paths: USB mounts the robot and
 * starts the install after unmounting; Wi-Fi sends network credentials and starts the download
 * once the robot reports it is connected; Robo_2 robots receive update.bin from streaming assets
 * by HTTP PUT. updateStarted is shared by these paths: it is set when an install begins and
 * cleared by the next firmware version event, which picks the result screen. Progress on the
 * install screen is a timed animation, not device data.
 */
using DigitalRuby.Tween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NewFirmwareUpdate : MonoBehaviour {

	public Canvas canvas;
	public GameObject oldHelpButton;
	public GameObject newHelpButton;

	[Header("Screens")]
	public GameObject[] updateScreen;
	public GameObject[] usbScreen;
	public GameObject[] wifiScreen;
	public GameObject backButton;
	public GameObject skipButton;

	public Text mainLabel;

	[Header("USB")]
	public Button usbUpdateButton;
	public Button usbPowerSourceButton;
	public Button usbStartUpdateButton;
	public Pages usbPages;

	[Header("Wi-Fi")]
	public Button wifiUpdateButton;
	public InputField wifiSSID;
	public InputField wifiPassword;
	public Text wifiMessage;
	public GameObject wifiSpinner;
	public Button wifiConnect;
	public Button wifiPowerSourceButton;
	public Button wifiPowerSourceButton2;
	public Text wifiDownloadMessage;
	public Slider wifiDownloadSlider;
	public Text wifiNextPluginButton;
	public Image wifiProgress;
	public Image wifiDot;
	public string firmwareAddress = "http://192.168.4.1:8032";

	[Header("Small Screen")]
	public RectTransform[] topTransforms;
	public RectTransform[] bottomTransforms;

	private ChargingScreen chargingScreen;
	private NotificationManager notificationManager;

	Coroutine coroutine;

	private bool updateStarted;
	/// <summary>
	/// Set by WiFiConnect because the disconnect command sent first can report status 1; it is
	/// cleared when status 2 arrives.
	/// </summary>
	private bool ignoreFirstDisconnected;

	void Awake () {
		chargingScreen = FindObjectOfType<ChargingScreen>();
		notificationManager = FindObjectOfType<NotificationManager>();
	}

	// Use this for initialization
	void Start () {
		RoboInterface.FirmwareVersionEvent += FirmwareVersionChanged;
		RoboInterface.BatteryEvent += BatteryChanged;
		RoboInterface.WiFiStatusEvent += WiFiStatusChanged;
		RoboInterface.FirmwareUpdateEvent += FirmwareUpdateStatusChanged;
		RoboInterface.DownloadProgressEvent += DownloadProgressChanged;

		RoboPlugin.ConnectionStateChangedEvent += ConnectionStateChanged;
		RoboPlugin.CharacteristicsDiscoveredEvent += CharacteristicsDiscovered;

		FirmwareVersionChanged(RoboInterface.firmwareVersion);
		BatteryChanged(RoboInterface.batteryCapacity, RoboInterface.batteryMode);
		
	}

	/// <summary>
	/// If the download screen is open when the robot's services are found again, the download
	/// request is sent again.
	/// </summary>
	private void CharacteristicsDiscovered()
	{
		if (wifiScreen[2].activeSelf)
		{
			StartFirmwareUpdate();
		}
	}

	private void ConnectionStateChanged(int state)
	{
		if (state == (int)BluetoothStates.Connected)
		{
			wifiConnect.interactable = true;
			wifiSpinner.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		RoboInterface.FirmwareVersionEvent -= FirmwareVersionChanged;
		RoboInterface.BatteryEvent -= BatteryChanged;
		RoboInterface.WiFiStatusEvent -= WiFiStatusChanged;
		RoboInterface.FirmwareUpdateEvent -= FirmwareUpdateStatusChanged;
		RoboInterface.DownloadProgressEvent -= DownloadProgressChanged;
		RoboPlugin.ConnectionStateChangedEvent -= ConnectionStateChanged;
		RoboPlugin.CharacteristicsDiscoveredEvent -= CharacteristicsDiscovered;
	}

	/// <summary>
	/// When the app regains focus on wifiScreen[3] while the phone is joined to one of the two
	/// update networks, the install screen opens and the screen is kept awake.
	/// </summary>
	void OnApplicationFocus(bool hasFocus)
	{
		string ssid = RoboPlugin.GetWiFiSSID();
		Debug.Log("Connected to ssid: " + ssid);
		if (hasFocus && wifiScreen[3].activeSelf && (ssid == "ROBO-OTA" || ssid == "Robo WiFi"))
		{
			ShowScreen(updateScreen[2]);
			FakeProgress();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
	}

	/// <summary>
	/// Runs from 0 to 0.9 over 40 s with a cubic ease-out, so the ring never fills by itself.
	/// </summary>
	void FakeProgress()
	{
		ChangeUpdateProgress(0f);

		TweenFactory.Tween(null, 0f, 0.9f, 40f, TweenScaleFunctions.CubicEaseOut, t => ChangeUpdateProgress(t.CurrentValue));
	}

	/// <summary>
	/// Returns at once if the dialog is already open, so repeated version checks do not reset it.
	/// The charging screen and notifications stay off until HideDialog turns them back on.
	/// </summary>
	public void ShowDialog(bool user)
	{
		if (canvas.gameObject.activeSelf) return;

		if (user)
		{
			backButton.SetActive(true);
			skipButton.SetActive(false);
		}
		else
		{
			backButton.SetActive(true);
			skipButton.SetActive(false);
		}

		ShowScreen(updateScreen[0]);
		wifiNextPluginButton.text = "Next";
		usbStartUpdateButton.gameObject.SetActive(false);

		canvas.gameObject.SetActive(true);
		chargingScreen.gameObject.SetActive(false);
		notificationManager.enabled = false;
	}

	public void HideDialog()
	{
		canvas.gameObject.SetActive(false);
		chargingScreen.gameObject.SetActive(true);
		notificationManager.enabled = true;
	}

	public void BackFromWiFiScreen()
	{
		ShowScreen(updateScreen[0]);
	}

	public void BackFromWiFi4Screen()
	{
		StopCoroutine(coroutine);
		coroutine = null;

		ShowScreen(wifiScreen[1]);

		updateStarted = false;
	}

	/// <summary>
	/// Robo_2 skips the credential screens: the robot is put into update mode and the upload starts
	/// right away.
	/// </summary>
	public void NextToWiFiScreen()
	{
		if (RoboInterface.Robo_2)
		{
			ShowScreen(wifiScreen[3]);
			StartNewRoboUpdate();
		}
		else
		{
			WiFiScreenReset();
			ShowScreen(wifiScreen[0]);
		}
	}

	public void OpenWiFiSettings()
	{
		RoboPlugin.OpenWiFiSettings();
	}

	void StartNewRoboUpdate()
	{
		RoboInterface.FirmwareUpdate(true, false);
		coroutine = StartCoroutine(PutCoroutine("update.bin"));
		updateStarted = true;
	}

	/// <summary>
	/// The streaming assets path can be a URL on some platforms, so then it is read with a web
	/// request instead of File.ReadAllBytes. The upload loop polls each frame; after an error it
	/// disposes the request and sends a new PUT at once, repeating until one succeeds or the
	/// coroutine is stopped.
	/// </summary>
	IEnumerator PutCoroutine(string name)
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

			www.SendWebRequest();

			while (true)
			{
				if (www.isNetworkError || www.isHttpError)
				{
					Debug.Log("error: " + www.error + " code: " + www.responseCode);
					www.Dispose();
					break;
				}

				if (www.isDone)
				{
					Debug.Log("Put upload complete!");
					www.Dispose();
					yield break;
				}

				yield return null;
			}
		}
	}

	/// <summary>
	/// Fill and dot rotation share one value: 0.25 fills a quarter and turns the dot -90 degrees;
	/// 0.9 turns it -324.
	/// </summary>
	void ChangeUpdateProgress(float progress)
	{
		wifiProgress.fillAmount = progress;
		wifiDot.transform.localRotation = Quaternion.Euler(0, 0, -360 * progress);
	}

	void FirmwareVersionChanged(string version)
	{
		// The button states follow the robot type on every version event, not just during an
		// update.
		wifiUpdateButton.interactable = RoboInterface.SupportLongMessage(RoboInterface.firmwareVersion);

		wifiUpdateButton.GetComponentInChildren<Text>().text = RoboInterface.Robo_2 ? "Update" : "Wi-Fi Update";

		usbUpdateButton.gameObject.SetActive(!RoboInterface.Robo_2);

		oldHelpButton.SetActive(!RoboInterface.Robo_2);
		newHelpButton.SetActive(RoboInterface.Robo_2);

		// Only a version event that comes while an update is running selects a result:
		// updateScreen[3] when the robot has reached the target version, updateScreen[4] when it
		// is still older. Robo_2 targets LastRoboVersion and also stops the upload.
		if (updateStarted)
		{
			Debug.Log("Firmware version changed, should go to another screen or...");

			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			updateStarted = false;
			if (RoboInterface.Robo_2)
			{
				StopCoroutine(coroutine);
				coroutine = null;

				if (version == RoboInterface.LastRoboVersion)
					ShowScreen(updateScreen[3]);
				else
					ShowScreen(updateScreen[4]);
			}
			else
			{
				var roboVersion = new Version(RoboInterface.firmwareVersion);
				var platformVersion = new Version(MyRobot.RemoteFirmwareVersion);

				if (roboVersion.CompareTo(platformVersion) < 0)
				{
					ShowScreen(updateScreen[4]);
				}
				else
				{
					ShowScreen(updateScreen[3]);
				}
			}
		}
	}

	void BatteryChanged(byte capacity, byte mode)
	{
		// Power-source buttons need mode 2 or 3 and at least 30 capacity; mode 2 with 29 leaves
		// them disabled.
		var interactable = (mode == 2 || mode == 3) && capacity >= 30;
		usbPowerSourceButton.interactable = interactable;
		wifiPowerSourceButton.interactable = interactable;
		wifiPowerSourceButton2.interactable = interactable;
	}

	/// <summary>
	/// Any object not in the three arrays hides every screen.
	/// </summary>
	public void ShowScreen(GameObject screen)
	{
		foreach (var s in updateScreen)
			s.SetActive(s == screen);

		foreach (var u in usbScreen)
			u.SetActive(u == screen);

		foreach (var w in wifiScreen)
			w.SetActive(w == screen);
	}

	public void Mount()
	{
		RoboInterface.MountUSB(true);
		usbPages.SelectPage(0, false);
	}

	public void Unmount()
	{
		StartCoroutine(UnmountCoroutine());
		FakeProgress();
	}

	/// <summary>
	/// Waits 4 s after unmounting before asking the robot to install. updateStarted makes the next
	/// version event choose the result screen.
	/// </summary>
	IEnumerator UnmountCoroutine()
	{
		RoboInterface.MountUSB(false);
		yield return new WaitForSeconds(4f);

		updateStarted = true;
		RoboInterface.FirmwareUpdate(true, true);

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	public void UsbPageChanged(int page)
	{
		usbStartUpdateButton.gameObject.SetActive(page == 2);
	}

	/// <summary>
	/// The saved password is filled in only when the saved SSID matches the phone's current one; a
	/// null SSID becomes empty text.
	/// </summary>
	public void WiFiScreenReset()
	{
		string ssid = RoboPlugin.GetWiFiSSID();

		wifiSSID.text = ssid == null ? string.Empty : ssid;
		wifiPassword.text = PlayerPrefs.GetString("wifi_ssid", string.Empty) == ssid ? PlayerPrefs.GetString("wifi_password", string.Empty) : string.Empty;
		wifiMessage.text = "Please connect Robo to the Wi-Fi network to start update.";
		wifiSpinner.SetActive(false);
		wifiConnect.interactable = true;
	}

	public void GoToWiFiPowerSource()
	{
		if (RoboInterface.Robo_2)
			ShowScreen(wifiScreen[4]);
		else
			ShowScreen(wifiScreen[1]);
	}

	/// <summary>
	/// The credentials are sent between a disconnect and a connect command. They are saved so
	/// WiFiScreenReset can prefill them next time.
	/// </summary>
	public void WiFiConnect()
	{
		ignoreFirstDisconnected = true;

		RoboInterface.SetWiFiManager((byte)RoboInterface.WiFiManagerCommand.Disconnect);
		RoboInterface.SetWiFiSSID(wifiSSID.text);
		RoboInterface.SetWiFiPassword(wifiPassword.text);
		RoboInterface.SetWiFiManager((byte)RoboInterface.WiFiManagerCommand.Connect);

		wifiSpinner.SetActive(true);
		wifiConnect.interactable = false;

		PlayerPrefs.SetString("wifi_ssid", wifiSSID.text);
		PlayerPrefs.SetString("wifi_password", wifiPassword.text);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Status 1 is disconnected, 2 connecting, 3 connected (which opens the download screen and
	/// requests the download), 4 rejected credentials; any other value is shown as unknown.
	/// </summary>
	private void WiFiStatusChanged(byte status)
	{
		switch (status)
		{
			case 1:
				if (!ignoreFirstDisconnected)
				{
					wifiMessage.text = "WiFi Status: Disconnected";
					wifiConnect.interactable = true;
					wifiSpinner.SetActive(false);
				}
				break;
			case 2:
				ignoreFirstDisconnected = false;
				wifiMessage.text = "WiFi Status: Connecting";
				wifiConnect.interactable = false;
				break;
			case 3:
				wifiMessage.text = "WiFi Status: Connected";
				wifiConnect.interactable = false;
				wifiSpinner.SetActive(false);
				ShowScreen(wifiScreen[2]);
				StartFirmwareUpdate();
				break;
			case 4:
				wifiMessage.text = "Wrong Password or SSID, Please try again!";
				wifiConnect.interactable = true;
				wifiSpinner.SetActive(false);
				break;
			default:
				wifiMessage.text = "Unknown status: " + status;
				break;
		}
	}

	public void StartFirmwareUpdate()
	{
		// Sent with false to start the download; PendingInstall later sends it with true to
		// install.
		RoboInterface.FirmwareUpdate(true, false);

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		wifiDownloadSlider.value = 0;
	}

	private void FirmwareUpdateStatusChanged(byte status)
	{
		switch ((RoboInterface.FirmwareUpdateStatus)status)
		{
			case RoboInterface.FirmwareUpdateStatus.NoUpdate:
				wifiDownloadMessage.text = "No update available.";
				break;
			case RoboInterface.FirmwareUpdateStatus.Connecting:
				wifiDownloadMessage.text = "Connecting to the Brightbuild server.";
				break;
			case RoboInterface.FirmwareUpdateStatus.Downloading:
				wifiDownloadMessage.text = "Downloading the update.";
				break;
			// The download is finished, so the install is requested and the animated install
			// screen takes over.
			case RoboInterface.FirmwareUpdateStatus.PendingInstall:
				updateStarted = true;
				RoboInterface.FirmwareUpdate(true, true);
				ShowScreen(updateScreen[2]);
				FakeProgress();
				break;
			case RoboInterface.FirmwareUpdateStatus.Done:
				wifiDownloadMessage.text = "Update successfully installed!";
				break;
			case RoboInterface.FirmwareUpdateStatus.BadPowerSource:
				wifiDownloadMessage.text = "Your Robo is not connected to power source, please connect it!";
				break;
			case RoboInterface.FirmwareUpdateStatus.ConnectionFailed:
				wifiDownloadMessage.text = "Unable to connect to the Brightbuild server. Check your internet connection and try again.";
				break;
			case RoboInterface.FirmwareUpdateStatus.DownloadFailed:
				wifiDownloadMessage.text = "Download interrupted, please try again!";
				break;
			case RoboInterface.FirmwareUpdateStatus.CheckSumFailed:
				wifiDownloadMessage.text = "Failed to install update, please try again!";
				break;
		}
	}

	private void DownloadProgressChanged(uint total, uint current)
	{
		// Fraction of bytes received: 512 of 2048 sets the slider to 0.25.
		wifiDownloadSlider.value = (float)current / total;
	}

	/// <summary>
	/// Robo_2 goes back to its power-source screen; other robots go back to the start of the
	/// dialog.
	/// </summary>
	public void TryAgain()
	{
		if (RoboInterface.Robo_2)
			ShowScreen(wifiScreen[4]);
		else
			ShowScreen(updateScreen[0]);
	}
}
