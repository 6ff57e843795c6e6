/*
 * Moves one part of a robot model between its assembled spot and an exploded offset, depending on
 * whether the matching module is connected. Start records the assembled local position, subscribes
 * to configuration events and runs the handler once to pick up the current state. Apply, driven by
 * the workshop's assembly slider, moves the exploded target. Connected parts tween back and stay
 * assembled, while disconnected parts follow the target.
 */
using DigitalRuby.Tween;
using UnityEngine;

public class RobotPart : MonoBehaviour
{
	public Vector3 assembly;
	public ModuleType type;
	public int index;
	public GameObject checkmark;

	/// <summary>
	/// position is the assembled local position. target is the exploded one, which starts equal to
	/// it until Apply is called.
	/// </summary>
	private Vector3 position;
	private Vector3 target;
	private bool connected;
	
	void Start()
	{
		target = position = transform.localPosition;
		RoboInterface.RoboConfigurationEvent += RoboConfigurationEvent;
		RoboConfigurationEvent(null);
	}

	void Update()
	{
		if (checkmark)
		{
			checkmark.transform.position = transform.position;
			checkmark.transform.localPosition = new Vector3(checkmark.transform.localPosition.x+100,checkmark.transform.localPosition.y+100,0);
		}
	}

	private void OnDestroy()
	{
		RoboInterface.RoboConfigurationEvent -= RoboConfigurationEvent;
	}

	private void RoboConfigurationEvent(byte[] config)
	{
		if (type == ModuleType.None)
			return;
		var mask = Module.BitmaskForType(type, index);
		// A part counts as connected only when every bit of its mask is set in
		// RoboInterface.configInt.
		var c = (RoboInterface.configInt & mask) == mask;
		// Returning early when the state is unchanged keeps repeated events from restarting the
		// tween or resetting the checkmark.
		if (c == connected)
			return;
		connected = c;
		if (checkmark)
			checkmark.SetActive(connected);
		TweenFactory.Tween(transform, transform.localPosition, connected ? position : target, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, t => { transform.localPosition = t.CurrentValue; });
	}

	public void Apply(float factor)
	{
		// The offset is assembly rotated into the part's local rotation and scaled by factor, so a
		// factor of 0 puts target back at position.
		target = position + factor*(transform.localRotation*assembly);
		if (!connected)
			transform.localPosition = target;
	}
}
