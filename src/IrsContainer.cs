/*
 * List of recorded infrared signals that stays in sync with RoboInterface. The record button stays
 * disabled from the start of a recording until the recorded event arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class IrsContainer : ElementContainer {
	public Selectable record;
	
	void Awake() {
		RoboInterface.IrsEvent += RefreshElements;
		RoboInterface.IrRecordedEvent += IrRecorded;
		// Subscribes before sending the request, so the reply refreshes the list.
		RoboInterface.RequestIrs();
	}

	void OnDestroy() {
		RoboInterface.IrsEvent -= RefreshElements;
		RoboInterface.IrRecordedEvent -= IrRecorded;
	}

	void IrRecorded() {
		record.interactable = true;
	}

	public override void ElementRemoved(ComponentCreator creator) {
		// The number sent is one more than componentIndex, so element 0 sends 1.
		RoboInterface.DeleteIr((byte)(creator.componentIndex + 1));
	}

	public void RecordIr() {
		RoboInterface.RecordIrs();
		record.interactable = false;
	}
}
