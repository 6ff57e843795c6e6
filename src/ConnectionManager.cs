/*
 * Runs the device-scan screen. On enable it queues a scan start through UnityThreadRunner, and
 * each discovered device gets a ConnectionButton keyed by identifier; names beginning "RW_" mark
 * robots, and other devices stay hidden unless all devices are shown. Update restarts the scan
 * every 10 seconds while disconnected and drops buttons not seen again within 30 seconds. When
 * characteristics are discovered it sends a setup sequence that ends in a configuration request,
 * and the configuration reply stops scanning and raises RoboConnectedEvent. The enabled checks
 * make the handlers ignore events while this component is disabled.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class ConnectionManager : MonoBehaviour
{
    public delegate void RoboConnectedEventHandler();
    public event RoboConnectedEventHandler RoboConnectedEvent;

    public Transform layout;
    public GameObject spinner;
    public ConnectionButton buttonPrefab;

    /// <summary>
    /// Keyed by device identifier, so a device that is discovered again reuses its existing button
    /// instead of adding another.
    /// </summary>
    private Dictionary<string, ConnectionButton> buttons = new Dictionary<string, ConnectionButton>();
    private bool showAllDevices;
    private bool scanning;
    private float startScanTime;

    void Awake()
    {
        RoboPlugin.DeviceDiscoveredEvent += AddDevice;
        RoboPlugin.CharacteristicsDiscoveredEvent += CharacteristicsDiscovered;
        RoboInterface.RoboConfigurationEvent += RoboInterface_RoboConfigurationEvent;
    }

    void RoboInterface_RoboConfigurationEvent(byte[] config) { 
        if (!enabled)
            return;
        StopScan();
        if (RoboConnectedEvent != null)
            RoboConnectedEvent();
    }

    void OnDestroy()
    {
        RoboPlugin.DeviceDiscoveredEvent -= AddDevice;
        RoboPlugin.CharacteristicsDiscoveredEvent -= CharacteristicsDiscovered;
        RoboInterface.RoboConfigurationEvent -= RoboInterface_RoboConfigurationEvent;
        StopScan();
    }

    void OnEnable()
    {
        UnityThreadRunner.AddCommand(delegate
        {
            StartScan();
        });
    }

    void OnDisable()
    {
        StopScan();
        ConnectionButton[] buttonArray = buttons.Values.ToArray();
        foreach (ConnectionButton button in buttonArray)
        {
            Destroy(button.gameObject);
        }
        buttons.Clear();
    }

    public void ShowAllDevices(bool show)
    {
        showAllDevices = show;
        foreach (ConnectionButton button in buttons.Values)
        {
            // Robot buttons stay visible whatever the flag; only non-robot buttons follow it.
            if (button.robo)
                continue;
            button.gameObject.SetActive(showAllDevices);
        }
    }

    void AddDevice(string identifier, string name)
    {
        if (!enabled)
            return;
        if (name == null || name.Length == 0)
            return;
        Debug.Log("AddDevice: " + identifier + " name: " + name);
        ConnectionButton button;
        if (buttons.ContainsKey(identifier))
        {
            button = buttons[identifier];
        }
        else
        {
            button = Instantiate(buttonPrefab);
            button.transform.SetParent(layout, false);
            button.deviceId = identifier;
            buttons.Add(identifier, button);
        }

        if (name.StartsWith("RW_"))
        {
            button.robo = true;
            // The three-character prefix is stripped, so "RW_Bot" shows as "Bot". Once the robo
            // flag is set it is never cleared for this button.
            name = name.Substring(3);
        }
        if (!button.robo && !showAllDevices)
            button.gameObject.SetActive(false);

        // Names longer than 16 characters are cut to their first 16 characters and followed by
        // "...". A 20-character name therefore loses its last four characters.
        button.GetComponentInChildren<Text>(true).text = name.Length > 16 ? name.Substring(0, 16) + "..." : name;
        // Last-seen time. Update removes the button 30 seconds after this unless the device is
        // reported again.
        button.time = Time.time;

        if (spinner)
        {
            // The spinner is hidden only when this button is visible. Update shows it again once
            // no buttons remain.
            if (button.robo || showAllDevices)
                spinner.SetActive(false);
        }
    }

    void CharacteristicsDiscovered()
    {
        if (!enabled)
            return;
        RoboInterface.SetApplication(0);
        RoboInterface.SendTime();
        RoboInterface.RequestFirmwareVersion();
        RoboInterface.RequestBattery();
        RoboInterface.RequestRoboConfiguration();
    }

    public void StartScan()
    {
        if (scanning)
            return;
        scanning = true;
        startScanTime = Time.time;
        RoboPlugin.StartScan();
    }

    public void StopScan()
    {
        if (!scanning)
            return;
        scanning = false;
        RoboPlugin.StopScan();
    }

    void Update()
    {
        // For example, a scan started at t=5 restarts at t≥15, and StartScan resets startScanTime.
        // StopScan must run first, because StartScan returns early while scanning is set.
        if (scanning && Time.time - startScanTime >= 10f && RoboPlugin.ConnectionState == RoboPlugin.StateDisconnected)
        {
            StopScan();
            StartScan();
            Debug.Log("Restarting scan");
        }

        // The values are copied to an array because entries are removed from the dictionary inside
        // the loop.
        ConnectionButton[] buttonArray = buttons.Values.ToArray();
        foreach (ConnectionButton button in buttonArray)
        {
            if (Time.time - button.time >= 30f)
            {
                buttons.Remove(button.deviceId);
                Destroy(button.gameObject);
            }
        }
        if (buttons.Count == 0 && spinner)
            spinner.SetActive(true);
    }
}
