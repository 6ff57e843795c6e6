/*
 * Edits a MotorSetup held as this panel's settings data: each motor's rotation choice (left,
 * ignore, right) and one reverse flag. Buttons for each choice are recolored to show what is
 * selected. Assigning data repaints every motor's buttons and the reverse indicator, while each
 * toggle changes the setup first and then repaints only what it touched. PlayDemo briefly spins
 * one motor so the user can see which way it turns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class JoystickSettings : Settings
{
	private static readonly Color Active = Color.white;
	/// <summary>
	/// Half-transparent white marks the options that are not selected.
	/// </summary>
	private static readonly Color Inactive = new Color(1f, 1f, 1f, 0.5f);
	/// <summary>
	/// left, minus and right are indexed by motor index, so each needs at least
	/// Module.NumberForType(ModuleType.Motor) entries or RefreshButton fails when data is assigned.
	/// </summary>
	public Graphic[] left;
	public Graphic[] minus;
	public Graphic[] right;
	public Graphic reverse;

	public override ISettingsData data
	{
		get { return base.data; }
		set
		{
			base.data = value;
			for (var i = 0; i < Module.NumberForType(ModuleType.Motor); i++)
				RefreshButton(i);
			RefreshReverse();
		}
	}

	public void ToggleRotation(int index)
	{
		var setup = (MotorSetup) data;
		var rot = setup.GetRotation(index);
		// Cycles Left, then Ignore, then Right, then back to Left; any other rotation value is
		// written back unchanged.
		if (rot == MotorController.Rotation.Left)
			rot = MotorController.Rotation.Ignore;
		else if (rot == MotorController.Rotation.Ignore)
			rot = MotorController.Rotation.Right;
		else if (rot == MotorController.Rotation.Right)
			rot = MotorController.Rotation.Left;
		setup.SetRotation(index, rot);
		RefreshButton(index);
	}

	public void ToggleReverse()
	{
		var setup = (MotorSetup) data;
		setup.reverse = !setup.reverse;
		RefreshReverse();
	}

	public void PlayDemo(int index)
	{
		StartCoroutine(DemoCoroutine(index));
	}

	/// <summary>
	/// Other available motors are stopped first so only the chosen one moves. Left runs at -50 and
	/// Right at 50 for half a second. Ignore sends no start command, but the motor is still set to
	/// 0 afterwards.
	/// </summary>
	private IEnumerator DemoCoroutine(int index)
	{
		var setup = (MotorSetup) data;
		var rot = setup.GetRotation(index);
		// Assure all other motors are stopped
		for (var i = 0; i < Module.NumberForType(ModuleType.Motor); i++)
		{
			if (i != index && Module.ModuleAvailable(ModuleType.Motor, i))
				RoboInterface.SetMotor(i, 0);
		}
		if (rot == MotorController.Rotation.Left)
			RoboInterface.SetMotor(index, -50);
		else if (rot == MotorController.Rotation.Right)
			RoboInterface.SetMotor(index, 50);
		yield return new WaitForSeconds(0.5f);
		RoboInterface.SetMotor(index, 0);
	}

	private void RefreshButton(int index)
	{
		var data = (MotorSetup) this.data;
		var rot = data.GetRotation(index);
		left[index].color = rot == MotorController.Rotation.Left ? Active : Inactive;
		minus[index].color = rot == MotorController.Rotation.Ignore ? Active : Inactive;
		right[index].color = rot == MotorController.Rotation.Right ? Active : Inactive;
	}

	private void RefreshReverse()
	{
		var data = (MotorSetup) this.data;
		this.reverse.color = data.reverse ? Active : Inactive;
	}
}
