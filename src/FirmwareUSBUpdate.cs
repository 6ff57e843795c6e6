/*
 * Runs a firmware update from a mounted USB drive. The mount button is usable only while the
 * battery mode is 2 or 3. Unmount unmounts the drive, waits four seconds and then starts the
 * update. The next firmware version report shows the finish screen. Screen sleep stays off from
 * the start of the update until that report.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FirmwareUSBUpdate : MonoBehaviour 
{
    public Button mount;
    public FlowLayout flow;
    public RectTransform finish;
    public Text finishText;

    private bool updateStarted;
    private string oldFirmware;

	private void Start () 
    {	
        RoboInterface.BatteryEvent += BatteryEvent;
        RoboInterface.FirmwareVersionEvent += UpdateFinished;
        // Applies the current battery state at once instead of waiting for the first event.
        BatteryEvent(RoboInterface.batteryCapacity, RoboInterface.batteryMode);
	}

    private void OnDestroy()
    {
        RoboInterface.BatteryEvent -= BatteryEvent;
        RoboInterface.FirmwareVersionEvent -= UpdateFinished;
    }

    void BatteryEvent(byte capacity, byte mode)
    {
        mount.interactable = mode == 2 || mode == 3;
    }

    void UpdateFinished(string firmware)
    {
        Debug.Log("char discovered");
        // Version reports that arrive while no update is in progress are ignored.
        if (updateStarted)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Debug.Log("updateStarted");
            updateStarted = false;
            finishText.text = "Your Robo is now up to date!";
            flow.Push(finish);
            Debug.Log("pushed");
        }
    }

    public void Mount()
    {
        RoboInterface.MountUSB(true);
    }

    public void Unmount()
    {
        StartCoroutine(UnmountCoroutine());
    }

    IEnumerator UnmountCoroutine()
    {
        RoboInterface.MountUSB(false);
        yield return new WaitForSeconds(4.0f);
        updateStarted = true;
        oldFirmware = RoboInterface.firmwareVersion;         
        RoboInterface.FirmwareUpdate(true, true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
