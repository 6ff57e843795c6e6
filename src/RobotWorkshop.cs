/*
 * Drives the workshop screen, which has a gallery of builds and a detail view for one selected
 * build. SelectBuild switches between the two, tweening builds into place and toggling navigation,
 * caption, blocks list and code button. In the detail view, configuration events compare the
 * robot's connected modules with the build's requirement bitmask to enable coding or show how many
 * blocks are missing. The slider explodes or assembles the selected model through AssemblyChanged.
 */
using DigitalRuby.Tween;
using UnityEngine.UI;
using UnityEngine;

public class RobotWorkshop : MonoBehaviour
{
	public GameObject navigation;
	public GameObject backButton;
	public Button codeButton;
	public Slider slider;
	public Text caption;
	public GameObject icon;
	public Text underButton;
	public WorkshopBuild[] builds;
	/// <summary>
	/// Gallery positions recorded in Start, restored when returning to the gallery.
	/// </summary>
	private Vector3[] positions;
	public GameObject blocks;
	
	public GameObject motorBlocks;
	public GameObject servoBlocks;
	public GameObject ledBlocks;
	public GameObject matrixBlocks;
	public GameObject irBlocks;
	public GameObject cameraBlocks;
	public GameObject buttonBlocks;
	public GameObject lightsensorBlocks;
	public GameObject meteoBlocks;
	public GameObject ultrasonicBlocks;
	public GameObject motionBlocks;
	public GameObject connectorBlock;
	public GameObject connectorFlat;
	public GameObject connectorLego;
	public GameObject wheelLarge;
	public GameObject wheelSmall;

	private Vector3 captionLocalPosition;
	/// <summary>
	/// -1 means the gallery is showing and no build is selected.
	/// </summary>
	private int selected = -1;
	private int lastSelected;

	void Start()
	{
		positions = new Vector3[builds.Length];
		for (var i = 0; i < builds.Length; i++)
		{
			positions[i] = builds[i].transform.localPosition;
		}
		builds[0].explodedRotation = Quaternion.Euler(30.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, -30.0f, 0.0f);
		builds[1].explodedRotation = Quaternion.Euler(30.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, -30.0f, 0.0f);
		builds[2].explodedRotation = Quaternion.Euler(30.0f, 0.0f, 0.0f) * Quaternion.Euler(0.0f, -30.0f, 0.0f);
		// Each requirement ORs the module bits a build needs. Start assumes at least three builds
		// exist.
		builds[0].requirement = Module.BitmaskForType(ModuleType.LedRgb, 0) | Module.BitmaskForType(ModuleType.Motor, 0);
		builds[1].requirement = Module.BitmaskForType(ModuleType.Motor, 0) | Module.BitmaskForType(ModuleType.Motor, 1) | Module.BitmaskForType(ModuleType.LedRgb, 0);
		builds[2].requirement = Module.BitmaskForType(ModuleType.Motor, 0) | Module.BitmaskForType(ModuleType.Motor, 1) | Module.BitmaskForType(ModuleType.LedRgb, 0);
		RoboInterface.RoboConfigurationEvent += RoboConfigurationEvent;
		captionLocalPosition = caption.transform.localPosition;
	}

	void OnDestroy()
	{
		RoboInterface.RoboConfigurationEvent -= RoboConfigurationEvent;
	}

	private void RoboConfigurationEvent(byte[] config)
	{
		// In the gallery no build is selected, so there is nothing to check.
		if (selected < 0)
			return;
		if ((builds[selected].requirement & RoboInterface.configInt) == builds[selected].requirement)
		{
			underButton.text = "(go to play)";
			codeButton.interactable = true;
		}
		else
		{
			var needed = 0;
			// Counts the bits the build requires that are absent from configInt. For example, a
			// requirement of two motors and an LED with only the LED connected gives 2, shown as
			// "(2 blocks to go)".
			for (var i = 0; i < 64; i++)
			{
				if (((builds[selected].requirement & (1L << i)) != 0) && ((RoboInterface.configInt & (1L << i)) == 0))
					needed++;
			}
			underButton.text = "(" + needed + " " + (needed > 1 ? "blocks" : "block") + " to go)";
			codeButton.interactable = false;
		}
	}

	private void RefreshBlocks()
	{
		var build = builds[selected];
		var requirement = build.requirement;
		// For each module type, the count of instances whose bit is in the requirement sets the
		// "xN" label; a count of 0 hides that entry.
		BlocksForRequirement(motorBlocks, ModuleType.Motor, requirement);
		BlocksForRequirement(servoBlocks, ModuleType.Servo, requirement);
		BlocksForRequirement(ledBlocks, ModuleType.LedRgb, requirement);
		BlocksForRequirement(matrixBlocks, ModuleType.LedMatrix, requirement);
		BlocksForRequirement(irBlocks, ModuleType.Ir, requirement);
		BlocksForRequirement(cameraBlocks, ModuleType.Camera, requirement);
		BlocksForRequirement(buttonBlocks, ModuleType.Button, requirement);
		BlocksForRequirement(lightsensorBlocks, ModuleType.Lightsensor, requirement);
		BlocksForRequirement(meteoBlocks, ModuleType.Meteo, requirement);
		BlocksForRequirement(ultrasonicBlocks, ModuleType.Ultrasonic, requirement);
		BlocksForRequirement(motionBlocks, ModuleType.Motion, requirement);
		SetBlock(connectorBlock, build.connectorBlock);
		SetBlock(connectorFlat, build.connectorFlat);
		SetBlock(connectorLego, build.connectorLego);
		SetBlock(wheelLarge, build.wheelLarge);
		SetBlock(wheelSmall, build.wheelSmall);
	}

	private void SetBlock(GameObject block, int number)
	{
		if (number == 0)
			block.SetActive(false);
		else
		{
			block.SetActive(true);
			block.GetComponentInChildren<Text>().text = "x" + number;
		}
	}

	private void BlocksForRequirement(GameObject block, ModuleType type, long requirement)
	{
		var count = 0;
		for (var i = 0; i < Module.NumberForType(type); i++)
		{
			if ((requirement & Module.BitmaskForType(type, i)) != 0)
				count++;
		}
		SetBlock(block, count);
	}

	public void SelectBuild(int build)
	{
		if (build == selected)
			return;
		// Selecting the build that is already shown does nothing.
		selected = build;
		if (build >= 0)
			lastSelected = build;
		navigation.SetActive(build < 0);
		backButton.SetActive(build >= 0);
		codeButton.gameObject.SetActive(build >= 0);
		slider.gameObject.SetActive(build >= 0);
		icon.SetActive(build < 0);
		caption.text = build < 0 ? "Robo Workshop" : ("Build " + builds[build].title.text);
		caption.transform.localPosition = build < 0 ? captionLocalPosition : new Vector3(0, captionLocalPosition.y, captionLocalPosition.z);
		blocks.SetActive(build >= 0);
		if (build < 0)
		{
			for (var i = 0; i < builds.Length; i++)
			{
				builds[i].SetPosition(positions[i]);
				builds[i].SetScale(builds[i].nativeScale);
				builds[i].SetRotation(WorkshopBuild.NativeRotation);
				builds[i].interactable = false;
			}
		}
		else
		{
			for (var i = 0; i < builds.Length; i++)
			{
				// Builds are laid out 2000 units apart, with the selected one at x 0. For example,
				// with build 1 selected, build 0 goes to -2000 and build 2 to 2000.
				builds[i].SetPosition(new Vector3((i-build)*2000, 0, 0));
			}
			builds[build].SetScale(DeviceScaler.SmallScreen ? 0.6f : 0.8f);
			builds[build].SetRotation(builds[build].explodedRotation);
			builds[build].interactable = true;
			// Runs the requirement check right away rather than waiting for the next configuration
			// event.
			RoboConfigurationEvent(null);
			RefreshBlocks();
		}
		// Entering a build snaps the slider to max (assembled) and then tweens it to min, so the
		// model explodes. Returning tweens it back to max.
		if (build >= 0)
			slider.value = slider.maxValue;
		TweenFactory.Tween(null, slider.value, build < 0 ? slider.maxValue : slider.minValue, 1.2f, TweenScaleFunctions.QuarticEaseOut, t => { slider.value = t.CurrentValue; });
	}

	public void AssemblyChanged(float factor)
	{
		if (lastSelected >= 0)
			builds[lastSelected].SetAssembly(slider.maxValue- factor);
	}

	public void StartCode()
	{
		var project = FindObjectOfType<ProjectController>();
		// Passes the selected index, which is -1 if called from the gallery.
		project.LoadWorkshop(selected);
	}
}
