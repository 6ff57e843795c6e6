/*
 * Restores a lost connection. When the state changes to disconnected while enabled, it shows a
 * notice if the previous state was connected, sets the reconnecting flag and starts scanning.
 * Finding the last device's identifier stops the scan and connects to it, and characteristic
 * discovery during a reconnect sends the setup sequence and clears the RemoteService flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReconnectionManager : MonoBehaviour
{
    public Transform disconnectIcon;

    private bool reconnecting;
    private int oldState;

    void Awake()
    {
        RoboPlugin.DeviceDiscoveredEvent += CheckDevice;
        RoboPlugin.CharacteristicsDiscoveredEvent += ReconnectionFinished;
        RoboPlugin.ConnectionStateChangedEvent += StateChanged;
        Debug.Log("connected to: " + RoboPlugin.LastDevice);
        // The starting state seeds oldState, so the first disconnect is compared against it.
        oldState = RoboPlugin.ConnectionState;
    }

    void OnDestroy()
    {
        RoboPlugin.DeviceDiscoveredEvent -= CheckDevice;
        RoboPlugin.CharacteristicsDiscoveredEvent -= ReconnectionFinished;
        RoboPlugin.ConnectionStateChangedEvent -= StateChanged;
    }

    void Update()
    {
    }

    void CheckDevice(string identifier, string name)
    {
        if (!enabled)
            return;
        Debug.Log("found: " + identifier);
        if (identifier.Equals(RoboPlugin.LastDevice))
        {
            RoboPlugin.StopScan();
            RoboPlugin.ConnectDevice(identifier);
        }
    }

    void ReconnectionFinished()
    {
        // Without a pending reconnect, characteristic discovery is ignored. The flag is cleared so
        // the sequence runs once per reconnect.
        if (!reconnecting)
            return;
        reconnecting = false;
        Debug.Log("reconnected!");
        RoboInterface.SetApplication(0);
        RoboInterface.SendTime();
        RoboInterface.RequestFirmwareVersion();
        RoboInterface.RequestBattery();
        RoboInterface.RequestRoboConfiguration();
        RemoteService.Instance.ClearFlags();
    }

    void StateChanged(int state)
    {
        if (enabled && state == RoboPlugin.StateDisconnected)
        {
            if (oldState == RoboPlugin.StateConnected && disconnectIcon != null)
            {
                NotificationManager.Instance.Notify(
                    "Your robot was disconnected.", 2f, new Transform[] { disconnectIcon }, null);
            }
            Debug.Log("trying to reconnect");
            reconnecting = true;
            RoboPlugin.StartScan();
        }
        // Recorded on every change, whether or not this component is enabled.
        oldState = state;
    }
}
