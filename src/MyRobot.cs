/*
 * Drives the robot home screen: it switches between the connected and disconnected views, shows
 * battery level, block count, robot name and loudness, and prompts for a firmware update. Start
 * subscribes to static RoboInterface events and unsubscribes in OnDestroy; when the robot is
 * already connected it replays the cached configuration and battery values into the same handlers.
 * ConnectionManager and ReconnectionManager are toggled as a pair, so exactly one of them is
 * enabled after Start, OnRoboConnected or Disconnect. Loudness changes from the slider and from
 * the robot both go through SetLoudness. CompareFirmwareVersions runs on start and on every
 * firmware version event and opens the NewFirmwareUpdate dialog when the robot needs an update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DigitalRuby.Tween;
using UnityEngine.Networking;
using System;
using UnityEngine.SceneManagement;

public class MyRobot : MonoBehaviour {

	/// <summary>
	/// Index passed to SelectScreen in Start, so it must be a valid index into both screens and
	/// navigationButtons.
	/// </summary>
	public static int ScreenOnStartup;

	public GameObject[] screens;
	public RectTransform border;
	public GameObject navigation;
	public Button[] navigationButtons;

	public GameObject disconnectedScreen;
	public GameObject connectedScreen;
	public InputField name;
	public Image battery;
	public Text blocks;
	public GameObject showAllDevices;

	[Header("Loudness")]
	public Slider loudnessSlider;
	public Image loudnessButton;
	public GameObject[] loudnessWaves;
	public Sprite outlineCrossed;
	/// <summary>
	/// Captured from the button in Start so SetLoudness can switch back from the crossed sprite
	/// once loudness rises above zero.
	/// </summary>
	private Sprite outlineRegular;
	public Transform loudnessBlock;

	private ConnectionManager connectionManager;
	private ReconnectionManager reconnectionManager;

	private bool loudnessVisible;

	public Text editButton;
	private bool edit;

	public NewFirmwareUpdate newFirmwareUpdate;

	private static string showUpdateDialogOnce;

	/// <summary>
	/// Target version for robots that are not Robo_2; CompareFirmwareVersions compares against it
	/// and NewFirmwareUpdate reads it after an update.
	/// </summary>
	private static string remoteFirmwareVersion = "1.2.0";
	public static string RemoteFirmwareVersion
	{
		get
		{
			return remoteFirmwareVersion;
		}
	}

	private readonly string FirmwareUrl = "http://quarovio.example/firmware-check_1.4.3.html";

	private IEnumerator UpdateRemoteFirmwareVersion()
	{
		CompareFirmwareVersions();

		return null;
	}

	void Start()
	{
		outlineRegular = loudnessButton.sprite;

		Application.targetFrameRate = 60;
		
		RoboInterface.RoboConfigurationEvent += RoboConfigurationEvent;
		RoboInterface.BatteryEvent += BatteryEvent;
		RoboInterface.FirmwareVersionEvent += FirmwareVersionEvent;
		RoboInterface.SoundLoudnessEvent += SoundLoudnessEvent;
		
		connectionManager = FindObjectOfType<ConnectionManager>();
		reconnectionManager = FindObjectOfType<ReconnectionManager>();
		connectionManager.RoboConnectedEvent += OnRoboConnected;
		
		// A robot that is already connected may send no fresh events, so the cached configuration
		// and battery values go through the handlers subscribed just above. The connection manager
		// is turned off and reconnection stays on; otherwise reconnection is turned off so the
		// connection manager handles pairing.
		if (RoboPlugin.ConnectionState == (int)BluetoothStates.Connected)
		{
			connectionManager.enabled = false;

			RoboConfigurationEvent(RoboInterface.config);
			BatteryEvent(RoboInterface.batteryCapacity, RoboInterface.batteryMode);
		}
		else
		{
			reconnectionManager.enabled = false;
		}

		ShowConnectedScreen(RoboPlugin.ConnectionState == (int)BluetoothStates.Connected);
		SelectScreen(ScreenOnStartup);

		CompareFirmwareVersions();

		name.text = RoboPlugin.LastName;

		RefreshLoudness();
	}

	/// <summary>
	/// The RoboInterface events are static and keep this instance alive, so every handler added in
	/// Start is removed here.
	/// </summary>
	void OnDestroy()
	{
		RoboInterface.RoboConfigurationEvent -= RoboConfigurationEvent;
		RoboInterface.BatteryEvent -= BatteryEvent;
		RoboInterface.FirmwareVersionEvent -= FirmwareVersionEvent;
		RoboInterface.SoundLoudnessEvent -= SoundLoudnessEvent;
		connectionManager.RoboConnectedEvent -= OnRoboConnected;
	}

	/// <summary>
	/// On regaining focus the robot configuration is requested again so the block count can
	/// refresh.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			RoboInterface.RequestRoboConfiguration();
		}
	}

	private void SoundLoudnessEvent(byte loudness)
	{
		SetLoudness(loudness);
	}

	/// <summary>
	/// The slider holds a tenth of the device value: 0.73 becomes 7.3, rounds to 7, and
	/// SetLoudness(7) writes 0.7 back, so the slider snaps to steps of 0.1.
	/// </summary>
	public void LoudnessChanged(float value)
	{
		SetLoudness(Mathf.RoundToInt(value * 10));
	}

	void SetLoudness(int value)
	{
		loudnessSlider.value = value / 10f;

		loudnessButton.sprite = value > 0 ? outlineRegular : outlineCrossed;

		// Wave e lights when the value exceeds e*100/Length (integer division). With three waves
		// the thresholds are 0, 33 and 66, so 50 lights the first two and 0 lights none.
		for (var e = 0; e < loudnessWaves.Length; e++)
		{
			loudnessWaves[e].SetActive(value > (e * 100 / loudnessWaves.Length));
		}
	}

	/// <summary>
	/// Input is switched on or off at once, before the fade starts, so the slider stops taking
	/// touches as soon as it begins to hide. The tween runs 0 to 1 when showing and 1 to 0 when
	/// hiding, over 0.5 s.
	/// </summary>
	public void ToggleLoudness()
	{
		loudnessVisible = !loudnessVisible;
		

		var group = loudnessSlider.GetComponent<CanvasGroup>();
		group.blocksRaycasts = group.interactable = loudnessVisible;

		loudnessSlider.Tween(
			loudnessVisible ? 0 : 1,
			loudnessVisible ? 1 : 0,
			0.5f,
			TweenScaleFunctions.QuarticEaseOut,
			t => {
				group.alpha = t.CurrentValue;

				var pos = loudnessBlock.localPosition;
				// Alpha and position follow the same value: at 0.5 the panel is half transparent
				// and the block sits at y = -105.
				pos.y = -210f * t.CurrentValue;
				loudnessBlock.localPosition = pos;
			}
		);
	}

	private void FirmwareVersionEvent(string version)
	{
		CompareFirmwareVersions();
	}

	/// <summary>
	/// Counts the set bits among the 64 bits of RoboInterface.configInt, not the bytes passed in; a
	/// configInt of binary 1011 shows 3.
	/// </summary>
	private void RoboConfigurationEvent(byte[] config)
	{
		var c = 0;
		for (var e = 0; e < 64; e++)
		{
			if ((RoboInterface.configInt & (1L << e)) != 0) c++;
		}

		blocks.text = c.ToString();
	}

	private void BatteryEvent(byte capacity, byte mode)
	{
		// Rounds the fill up to fifths: 47 gives 2.35, then 3, then 0.6; 100 gives a full bar and
		// 0 an empty one. Values above 20 are green, the rest red.
		battery.fillAmount = Mathf.Ceil(capacity / 20f) * 0.2f;
		
				battery.color = capacity > 20 ? new Color32(1, 163, 124, 255) : new Color32(241, 85, 88, 255);

	}

	/// <summary>
	/// Swaps the managers so that reconnection now watches the link, then refreshes the name, the
	/// view and the loudness.
	/// </summary>
	void OnRoboConnected()
	{
		connectionManager.enabled = false;
		reconnectionManager.enabled = true;

		name.text = RoboPlugin.LastName;

		ShowConnectedScreen(true);
		RefreshLoudness();
	}

	void RefreshLoudness()
	{
		RoboInterface.SoundLoudness(false, 0);
	}

	/// <summary>
	/// Scales the chosen navigation button to 1.4 and moves the border onto it. navigationButtons
	/// needs at least as many entries as screens, and an index out of range throws.
	/// </summary>
	public void SelectScreen(int index)
	{
		HideDevices();
		
		for (int i = 0; i < screens.Length; i++)
		{
			screens[i].SetActive(i == index);
			navigationButtons[i].transform.localScale = i == index ? new Vector3(1.4f, 1.4f, 1) : Vector3.one;
		}

		border.localPosition = navigationButtons[index].transform.localPosition;
	}

	public void ShowConnectedScreen(bool connected)
	{
		HideDevices();

		disconnectedScreen.SetActive(!connected);
		connectedScreen.SetActive(connected);

		if (DeviceScaler.SmallScreen)
		{
		}

		// Closes the loudness panel on disconnect so it does not stay open over the disconnected
		// view.
		if (!connected && loudnessVisible)
		{
			ToggleLoudness();
		}
	}

	void HideDevices()
	{
		showAllDevices.SetActive(true);
		connectionManager.ShowAllDevices(false);
	}

	public void SkipConnection()
	{
		SelectScreen(1);
		navigation.SetActive(true);
	}

	public void Disconnect()
	{
		reconnectionManager.enabled = false;
		connectionManager.enabled = true;

		ShowConnectedScreen(false);
		RoboPlugin.DisconnectDevice(true);
	}

	/// <summary>
	/// An empty entry reverts to the stored name. A changed name is sent to the robot, saved as
	/// LastName, and followed by a disconnect.
	/// </summary>
	public void EndRename()
	{
		if (name.text == string.Empty)
		{
			name.text = RoboPlugin.LastName;
		}
		name.ForceLabelUpdate();

		if (name.text != RoboPlugin.LastName)
		{
			RoboInterface.SetRoboName(name.text);
			RoboPlugin.LastName = name.text;
			Disconnect();
		}
	}

	public void ToggleEdit()
	{
		edit = !edit;

		// Only cards that exist now get the cross toggled; cards created later do not follow the
		// edit state.
		Card[] cards = FindObjectsOfType<Card>();

		foreach (Card card in cards)
		{
			card.ShowCross(edit);
		}

		editButton.text = edit ? "Done" : "Edit";
	}

	/// <summary>
	/// Robo_2 robots are compared with LastRoboVersion. Other robots are skipped while their
	/// version is empty; firmware without long-message support always prompts; otherwise the prompt
	/// opens only if the robot is connected and older, e.g. 1.1.5 against 1.2.0. System.Version
	/// throws on malformed strings.
	/// </summary>
	void CompareFirmwareVersions()
	{
		bool show = false;
		if (RoboInterface.Robo_2)
		{
			show = new Version(RoboInterface.firmwareVersion).CompareTo(new Version(RoboInterface.LastRoboVersion)) < 0;
		}
		else
		{		
			if (RoboInterface.firmwareVersion == string.Empty || remoteFirmwareVersion == null) return;

			if (RoboInterface.SupportLongMessage(RoboInterface.firmwareVersion))
			{
				show = new Version(RoboInterface.firmwareVersion).CompareTo(new Version(remoteFirmwareVersion)) < 0 &&
					RoboPlugin.ConnectionState == (int)BluetoothStates.Connected;
			}
			else
			{
				show = true;
			}

			Debug.Log("firmware version=" + RoboInterface.firmwareVersion + " length=" + RoboInterface.firmwareVersion.Length);
			Debug.Log("remote version=" + remoteFirmwareVersion + " length=" + remoteFirmwareVersion.Length);
		}

		if (show)
		{
			newFirmwareUpdate.ShowDialog(false);
		}
	}
}
