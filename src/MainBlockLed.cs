/*
 * Colours one material slot of the main block's mesh from connection and battery state every
 * frame.
 */
using UnityEngine;

public class MainBlockLed : MonoBehaviour {
	Material material;
	Color yellow;
	Color green;
	Color orange;
	Color red;

	void Start() {
		material = GetComponent<MeshRenderer>().materials[6];
		yellow = new Color(1, 1, 0);
		green = new Color(0, 1, 0);
		orange = new Color(1, 0.5f, 0);
		red = new Color(1, 0, 0);
	}
	
	void Update() {
		// With Robo_2 set, the light is green, except when batteryMode is 2 or 3 and the robot is
		// connected. Then it pulses orange.
		if (RoboInterface.Robo_2) {
			if (RoboInterface.batteryMode == 2 || RoboInterface.batteryMode == 3) {
				if (RoboPlugin.ConnectionState == RoboPlugin.StateConnected) {
					// |sin(t·π/3)| repeats every 3 seconds, so the light fades from clear to
					// orange and back once per 3 seconds.
					float k = Mathf.Abs(Mathf.Sin(Time.time * Mathf.PI / 3));
					var c = Color.Lerp(Color.clear, orange, k);
					material.SetColor("_Color", c);
					return;
				}
			}
			material.SetColor("_Color", green);
			return;
		}
		// Without Robo_2, the same condition shows solid red; otherwise the light is yellow.
		if (RoboInterface.batteryMode == 2 || RoboInterface.batteryMode == 3) {
			if (RoboPlugin.ConnectionState == RoboPlugin.StateConnected) {
				material.SetColor("_Color", red);
				return;
			}
		}
		material.SetColor("_Color", yellow);
		return;
	}
}
