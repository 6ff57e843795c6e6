/*
 * Listens for robot configuration bytes from RoboInterface and, for each module bit that turns on
 * between two reports, has NotificationManager point at that module and the actions or triggers it
 * unlocks. The first report only sets a baseline, so modules present at start raise no alert.
 * After every comparison the new report becomes the baseline.
 */
using UnityEngine;

public class ConfigurationAlerts : MonoBehaviour
{
	[Header("Modules")]

	public Transform motorModule;
	public Transform servoModule;
	public Transform screenModule;
	public Transform ledModule;
	public Transform meteoModule;
	public Transform motionModule;
	public Transform ultrasonicModule;
	public Transform buttonModule;
	public Transform irModule;
	public Transform cameraModule;

	[Header("Actions")]

	public Transform motor1Action;
	public Transform motor2Action;
	public Transform driveAction;
	public Transform turnAction;
	public Transform servo1Action;
	public Transform servo2Action;
	public Transform screenAction;
	public Transform lightAction;
	public Transform blinkAction;
	public Transform cameraAction;
	
	public Transform soundTrigger;
	public Transform obstacleTrigger;
	public Transform temperatureTrigger;
	public Transform motionTrigger;
	public Transform irTrigger;
	public Transform buttonTrigger;

	/// <summary>
	/// Previous and latest configuration reports, read bit by bit through Externsions.CheckBit.
	/// </summary>
	private byte[] old;
	private byte[] current;


	private void Start()
	{
		RoboInterface.RoboConfigurationEvent += RoboConfigurationChanged;
	}

	private void OnDestroy()
	{
		RoboInterface.RoboConfigurationEvent -= RoboConfigurationChanged;
	}

	private void RoboConfigurationChanged(byte[] config)
	{
		// The first report becomes the baseline and raises no alerts.
		if (old == null)
		{
			old = config;
			return;
		}

		current = config;

		if (New(0, 0)) // M1
		{
			// Drive and turn are offered only if the other motor bit was set in the previous
			// report; if both motors appear in one report, each alert lists just its own action.
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { motorModule }, Externsions.CheckBit(old, 0, 1) ? new[] { motor1Action, driveAction, turnAction } : new[] { motor1Action });
		}

		if (New(0, 1)) // M2
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { motorModule }, Externsions.CheckBit(old, 0, 0) ? new[] { motor2Action, driveAction, turnAction } : new[] { motor2Action });
		}

		if (New(0, 4)) // S1
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { servoModule }, new[] { servo1Action });
		}

		if (New(0, 5)) // S2
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { servoModule }, new[] { servo2Action });
		}

		if (New(1, 0)) // SCREEN
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { screenModule }, new[] { screenAction });
		}

		if (New(0, 6)) // LED
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { ledModule }, new[] { lightAction, blinkAction });
		}

		if (New(1, 6)) // METEO
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { meteoModule }, new[] { temperatureTrigger });
		}

		if (New(2, 1)) // MOTION
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { motionModule }, new[] { motionTrigger });
		}

		if (New(2, 0)) // ULTRASONIC
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { ultrasonicModule }, new[] { soundTrigger, obstacleTrigger });
		}
		
		if (New(1, 1)) // IR
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { irModule }, new[] { irTrigger });
		}

		if (New(1, 3)) // BUTTON
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { buttonModule }, new[] { buttonTrigger });
		}

		if (New(1, 2)) // CAMERA
		{
			NotificationManager.Instance.Notify(string.Empty, 2, new[] { cameraModule }, new[] { cameraAction });
		}

		old = config;
	}

	/// <summary>
	/// True only for a bit that was clear and is now set; a module going away raises nothing.
	/// </summary>
	private bool New(int byte_, int bit_)
	{
		return Externsions.CheckBit(current, byte_, bit_) && !Externsions.CheckBit(old, byte_, bit_);
	}
}
