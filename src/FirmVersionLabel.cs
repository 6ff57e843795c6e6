/*
 * Shows the robot firmware version in this object's Text, set from the current value at Start and
 * updated on each FirmwareVersionEvent until the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirmVersionLabel : MonoBehaviour 
{
	void Start () 
	{
        RefreshVersion(RoboInterface.firmwareVersion);
		RoboInterface.FirmwareVersionEvent += RefreshVersion;
	}
	
    void OnDestroy()
    {
        RoboInterface.FirmwareVersionEvent -= RefreshVersion;
    }

    void RefreshVersion(string version)
    {
        Text component = GetComponent<Text>();
		component.text = version;
    }
}
