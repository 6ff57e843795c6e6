/*
 * Runs the firmware update UI through three panels: power check, WiFi setup and update status. It
 * listens to RoboInterface events for WiFi requests and status, battery state, update status,
 * firmware version and download progress, and maps each update status to a layout of the status
 * panel. Launch opens the power panel, and StartFirmwareUpdate begins the update. At
 * PendingInstall the install is held until the battery mode is 2 or 3 with capacity at least 30.
 * During an update, a firmware version report is shown as Done. Cancel and UpdateOk clear the
 * flags and hide the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirmwareUpdateDialog : MonoBehaviour 
{
    /// <summary>
    /// Green marks normal WiFi messages; Orange marks problems and unknown statuses.
    /// </summary>
    readonly Color Green = new Color32(76, 217, 100, 255);
    readonly Color Orange = new Color32(240, 194, 83, 255);

    [Header("WiFi Dialog")]
    public GameObject wifiDialog;
    public InputField wifiSSID;
    public InputField wifiPassword;
    public Text wifiMessage;
    public GameObject wifiSpinner;
    public Button wifiConnect;

    [Header("Power Source Dialog")]
    public GameObject powerDialog;
    public Button powerOk;

    [Header("Update Dialog")]
    public GameObject updateDialog;
    public Button updateOk;
    public Button updateCancel;
    public Text updateMessage;
    public GameObject updateCloud;
    public GameObject updateDownload;
    public GameObject updateFail;
    public GameObject updateSuccess;
    public GameObject updateIndicator;
    public GameObject updateProgress;
    public Image updateFill;

    /// <summary>
    /// Set when a connect is sent, so the disconnect status that follows is not shown as a failure.
    /// It is cleared when status 2 arrives.
    /// </summary>
    private bool ignoreFirstDisconnected;
    /// <summary>
    /// True from PendingInstall until the install is sent or Cancel runs. While it holds, each
    /// battery change retries the install.
    /// </summary>
    private bool wannaInstall;
    /// <summary>
    /// True from StartFirmwareUpdate until UpdateOk or Cancel. A firmware version report counts as
    /// a finished install only while it is set.
    /// </summary>
    private bool updating;

	private void Start () 
    {	
        RoboInterface.WiFiInfoRequestEvent += WiFiInfoRequest;
        RoboInterface.WiFiStatusEvent += WiFiStatusChanged;
        RoboInterface.BatteryEvent += BatteryChanged;
        RoboInterface.FirmwareUpdateEvent += FirmwareUpdateStatusChanged;
        RoboInterface.FirmwareVersionEvent += FirmwareVersionChanged;
        RoboInterface.DownloadProgressEvent += DownloadProgressChanged;
        // Sets the power button's state from the current battery values without waiting for an
        // event.
        BatteryChanged(RoboInterface.batteryCapacity, RoboInterface.batteryMode);
	}

    private void OnDestroy()
    {
        RoboInterface.WiFiInfoRequestEvent -= WiFiInfoRequest;
        RoboInterface.WiFiStatusEvent -= WiFiStatusChanged;
        RoboInterface.BatteryEvent -= BatteryChanged;
        RoboInterface.FirmwareUpdateEvent -= FirmwareUpdateStatusChanged;
        RoboInterface.FirmwareVersionEvent -= FirmwareVersionChanged;
        RoboInterface.DownloadProgressEvent -= DownloadProgressChanged;
    }

    void WiFiInfoRequest()
    {
        CloseAllDialogs();
        // Prefills the SSID with the network name from RoboPlugin, or with an empty string when
        // that returns null.
        string ssid = RoboPlugin.GetWiFiSSID();
        wifiSSID.text = ssid == null ? string.Empty : ssid;
        wifiPassword.text = string.Empty;
        wifiMessage.text = "Please connect your Robo to a WiFi network to download the update.";
        wifiMessage.color = Green;
        wifiSpinner.SetActive(false);
        wifiConnect.interactable = true;
        wifiDialog.SetActive(true);
    }

    void WiFiStatusChanged(byte status)
    {
        // Statuses 1 to 4 are shown as disconnected, connecting, connected and wrong credentials.
        // Any other value is shown as a raw number.
        switch (status)
        {
            case 1:
                // Hides the disconnect caused by WiFiConnect's own Disconnect command.
                if(!ignoreFirstDisconnected)
                {
                    wifiMessage.text = "WiFi Status: Disconnected";
                    wifiMessage.color = Orange;
                    wifiConnect.interactable = true;
                    wifiSpinner.SetActive(false);
                }
                break;
            case 2:
                ignoreFirstDisconnected = false;
                wifiMessage.text = "WiFi Status: Connecting";
                wifiMessage.color = Green;
                wifiConnect.interactable = false;
                break;
            case 3:
                wifiMessage.text = "WiFi Status: Connected";
                wifiMessage.color = Green;
                wifiConnect.interactable = false;
                wifiSpinner.SetActive(false);
                // A successful connection closes the WiFi panel.
                wifiDialog.SetActive(false);
                break;
            case 4:
                wifiMessage.text = "Wrong Password or SSID, Please try again!";
                wifiMessage.color = Orange;
                wifiConnect.interactable = true;
                wifiSpinner.SetActive(false);
                break;
            default:
                wifiMessage.text = "Unknown status: " + status;
                wifiMessage.color = Orange;
                break;
        }
    }

    void BatteryChanged(byte capacity, byte mode)
    {
        // Starting is allowed only in battery mode 2 or 3 with capacity at least 30, the same rule
        // TryToInstall checks.
        powerOk.interactable = (mode == 2 || mode == 3) && capacity >= 30;
        TryToInstall();
    }

    void DownloadProgressChanged(uint total, uint current)
    {
        // Bytes are shown as megabytes with one decimal. For example, 3145728 of 10485760 reads
        // 3.0/10.0MB, and the fill becomes 0.3.
        updateMessage.text = "Downloading the update (" + (current / 1024.0f / 1024.0f).ToString("0.0") + "/" + (total / 1024.0f / 1024.0f).ToString("0.0") + "MB)";
        updateFill.fillAmount = (float)current / total;
    }
    
    void FirmwareVersionChanged(string version)
    {
        if (!updating)
            return;

        // Restores normal screen sleep and shows the Done layout, treating the version report as
        // the end of the install.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        FirmwareUpdateStatusChanged((byte)RoboInterface.FirmwareUpdateStatus.Done);
    }

    void TryToInstall()
    {
        if (!wannaInstall)
            return;

        // Because && binds tighter than ||, this returns when the mode is neither 2 nor 3, or when
        // capacity is below 30.
        if (RoboInterface.batteryMode != 2 && RoboInterface.batteryMode != 3 || RoboInterface.batteryCapacity < 30)
            return;

        // Only the busy indicator is shown, with no buttons.
        CustomizeUpdateDialog("Your Robo is updating now, please do not unplug it or turn it off, it will disconnect from your tablet and automatically reconnect when the update is done, this will take about 2 minutes.",
                               false, false, false, false, false, false, true, false, 0); 
        RoboInterface.FirmwareUpdate(true, true);
        // Cleared after sending, so later battery events do not start the install again.
        wannaInstall = false;
    }

    void FirmwareUpdateStatusChanged(byte status)
    {
        // Every status first closes all panels, then shows the status panel with the layout chosen
        // below.
        CloseAllDialogs();
        
        switch((RoboInterface.FirmwareUpdateStatus)status)
        {
            case RoboInterface.FirmwareUpdateStatus.NoUpdate:
                CustomizeUpdateDialog("No update available.",
                                       true, false,
                						   false, false, false,
                						   false, false, false, 0);
                break;
            case RoboInterface.FirmwareUpdateStatus.Connecting:
                CustomizeUpdateDialog("Connecting to the Kitbot Labs server.",
                                       false, true,
                                       true, true, false,
                                       false, false, false, 0);
                break;
            case RoboInterface.FirmwareUpdateStatus.Downloading:
                CustomizeUpdateDialog("Downloading the update.",
                                       false, true,
                                       true, true, false,
                                       false, false, true, 0);
                break;
            // Marks the install as wanted and tries it at once. If power is not yet sufficient, a
            // later BatteryChanged retries it.
            case RoboInterface.FirmwareUpdateStatus.PendingInstall:
                wannaInstall = true;
                CustomizeUpdateDialog("Your Robo has been unplugged, please plug it again to start the update installation.",
                                       false, true,
                                       false, false, true,
                                       false, false, false, 0);
                TryToInstall();
                break;
            case RoboInterface.FirmwareUpdateStatus.Done:
                CustomizeUpdateDialog("Update successfully installed!",
                                       true, false,
                                       false, false, false,
                                       true, false, false, 0);
                break;
            case RoboInterface.FirmwareUpdateStatus.BadPowerSource:
                CustomizeUpdateDialog("Your Robo is not connected to power source, please connect it!",
                                       true, false,
                                       false, false, true,
                                       false, false, false, 0);
                break;
            case RoboInterface.FirmwareUpdateStatus.ConnectionFailed:
                CustomizeUpdateDialog("Unable to connect to the Kitbot Labs server. Check your internet connection and try again.",
                                       true, false,
                                       true, false, true,
                                       false, false, false, 0);
                break;
            case RoboInterface.FirmwareUpdateStatus.DownloadFailed:
                CustomizeUpdateDialog("Download interrupted, please try again!",
                                       false, true,
                                       true, false, true,
                                       false, false, false, 0);
                break;
            case RoboInterface.FirmwareUpdateStatus.CheckSumFailed:
                CustomizeUpdateDialog("Failed to install update, please try again!",
                                       true, false,
                                       false, false, true,
                                       false, false, false, 0);
                break;
        }

        // Shown even for a status missing from the switch; the panel then keeps its previous
        // layout.
        updateDialog.SetActive(true);
    }


    /// <summary>
    /// Sets the message, then shows or hides each part by its flag in this order: ok button, cancel
    /// button, cloud, download, fail and success icons, busy indicator and progress bar. Finally it
    /// sets the fill amount.
    /// </summary>
    void CustomizeUpdateDialog(string message, bool ok, bool cancel, bool cloud, bool download, bool fail, bool success, bool indicator, bool progress, float fill)
    {
        updateMessage.text = message;
        updateOk.gameObject.SetActive(ok);
        updateCancel.gameObject.SetActive(cancel);
        updateCloud.SetActive(cloud);
        updateDownload.SetActive(download);
        updateFail.SetActive(fail);
        updateSuccess.SetActive(success);
        updateIndicator.SetActive(indicator);
        updateProgress.SetActive(progress);
        updateFill.fillAmount = fill;
    }

    #region Button Callbacks

    public void WiFiConnect()
    {
        // The Disconnect sent first may raise status 1, which this flag hides until Connecting
        // arrives. The SSID and password are set between Disconnect and Connect.
        ignoreFirstDisconnected = true;
        RoboInterface.SetWiFiManager((byte)RoboInterface.WiFiManagerCommand.Disconnect);
        RoboInterface.SetWiFiSSID(wifiSSID.text);
        RoboInterface.SetWiFiPassword(wifiPassword.text);
        
        RoboInterface.SetWiFiManager((byte)RoboInterface.WiFiManagerCommand.Connect);
        wifiSpinner.SetActive(true);
        wifiConnect.interactable = false;
    }

    public void StartFirmwareUpdate()
    {
        // Screen sleep stays off until FirmwareVersionChanged or Cancel restores it.
        RoboInterface.FirmwareUpdate(true, false);
        powerDialog.SetActive(false);
        updating = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public void UpdateOk()
    {
        updating = false;
        CloseAllDialogs();
        gameObject.SetActive(false);
    }
    #endregion

    public void Launch()
    {
        // Opens with only the power panel showing; BatteryChanged enables its Ok button.
        CloseAllDialogs();
        gameObject.SetActive(true);
        powerDialog.SetActive(true);
    }

    private void CloseAllDialogs()
    {
        wifiDialog.SetActive(false);
        powerDialog.SetActive(false);
        updateDialog.SetActive(false);
    }

    public void Cancel()
    {
        // Both flags are cleared so late battery or version events do nothing. Then
        // FirmwareUpdate(false, false) is sent and the dialog is hidden.
        wannaInstall = false;
        updating = false;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        RoboInterface.FirmwareUpdate(false, false);
        CloseAllDialogs();
        gameObject.SetActive(false);
    }
}
