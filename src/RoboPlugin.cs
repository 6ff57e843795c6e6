/*
 * Connects C# code to a device plugin that lives on the current Android activity. The static
 * constructor fetches the activity and registers a PluginCallback proxy, so it has run before any
 * member is used. The plugin reports back by calling the proxy's methods, which forward to the
 * static on* handlers. Those handlers update shared state (connectionState, names) and queue the
 * public events onto UnityThreadRunner, so subscribers run in a frame's Update on the main thread.
 * Outgoing requests such as scanning, connecting, transmitting, Wi-Fi and audio compression are
 * direct activity.Call invocations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using AOT;

public static class RoboPlugin
{
    public delegate void DeviceDiscoveredEventHandler(string identifier, string name);
    public delegate void ServicesDiscoveredEventHandler();
    public delegate void CharacteristicsDiscoveredEventHandler();
    public delegate void ConnectionStateChangedEventHandler(int state);
    public delegate void DataReceivedEventHandler([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] data, int size);
    public delegate void DataTransmittedEventHandler(int counter);

    public const int StateDisconnected = 0;
    public const int StateConnecting = 1;
    public const int StateConnected = 2;

    private static int connectionState = StateDisconnected;
    /// <summary>
    /// Maps a device identifier to its display name. It is written from plugin callbacks and read
    /// through LastName, so every access takes a lock on the dictionary.
    /// </summary>
    private static Dictionary<string, string> names = new Dictionary<string, string>();

    private static AndroidJavaObject activity;
    /// <summary>
    /// Set by ConnectDevice and used as the key into names by LastName.
    /// </summary>
    private static string lastDevice;

    public static event DeviceDiscoveredEventHandler DeviceDiscoveredEvent;
    public static event ServicesDiscoveredEventHandler ServicesDiscoveredEvent;
    public static event CharacteristicsDiscoveredEventHandler CharacteristicsDiscoveredEvent;
    public static event ConnectionStateChangedEventHandler ConnectionStateChangedEvent;
    public static event DataReceivedEventHandler DataReceivedEvent;
    public static event DataTransmittedEventHandler DataTransmittedEvent;

    public static int ConnectionState { get { return connectionState; } }

    static RoboPlugin()
    {
        // The runner makes its scene object on first use: here, on the main thread, before any
        // plugin callback can reach it.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(UnityThreadRunner).TypeHandle);
        // The activity must be fetched before setCallback, because the proxy is registered on that
        // object.
        using (var actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            activity = actClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
        activity.Call("setCallback", new PluginCallback());
    }

#region Callbacks
    [MonoPInvokeCallback(typeof(DeviceDiscoveredEventHandler))]
    public static void onDeviceDiscovered(string identifier, string name)
    {
        // The first name reported for an identifier is kept and later reports are ignored. A
        // leading "RW_" is removed, so "RW_Alpha" is stored as "Alpha". The event below still
        // receives the raw name.
        lock (names) { if (!names.ContainsKey(identifier)) names[identifier] = name.StartsWith("RW_") ? name.Substring(3) : name; }
        // The outer null test skips queuing when nobody is subscribed. The inner ?. reads the
        // event again when the command runs, so the subscriber list in force at that frame is what
        // gets invoked.
        if (DeviceDiscoveredEvent != null) UnityThreadRunner.AddCommand(() => DeviceDiscoveredEvent?.Invoke(identifier, name));
    }

    [MonoPInvokeCallback(typeof(ServicesDiscoveredEventHandler))]
    public static void onServicesDiscovered()
    {
        if (ServicesDiscoveredEvent != null) UnityThreadRunner.AddCommand(() => ServicesDiscoveredEvent?.Invoke());
    }

    [MonoPInvokeCallback(typeof(CharacteristicsDiscoveredEventHandler))]
    public static void onCharacteristicsDiscovered()
    {
        if (CharacteristicsDiscoveredEvent != null) UnityThreadRunner.AddCommand(() => CharacteristicsDiscoveredEvent?.Invoke());
    }

    [MonoPInvokeCallback(typeof(ConnectionStateChangedEventHandler))]
    public static void onConnectionStateChanged(int state)
    {
        // The state is stored immediately on the calling thread, so ConnectionState shows the new
        // value before queued handlers run.
        connectionState = state;
        if (ConnectionStateChangedEvent != null) UnityThreadRunner.AddCommand(() => ConnectionStateChangedEvent?.Invoke(state));
    }

    [MonoPInvokeCallback(typeof(DataReceivedEventHandler))]
    public static void onDataReceived(byte[] data, int size)
    {
        // Null or empty payloads are dropped: no forwarding and no event.
        if (data == null || size <= 0) return;

        // RoboInterface gets the data synchronously, before the event is queued. The same array
        // reference is captured for the queued event.
        RoboInterface.ReceiveData(data, size);
        if (DataReceivedEvent != null) UnityThreadRunner.AddCommand(() => DataReceivedEvent?.Invoke(data, size));
    }

    [MonoPInvokeCallback(typeof(DataTransmittedEventHandler))]
    public static void onDataTransmitted(int counter)
    {
        if (DataTransmittedEvent != null) UnityThreadRunner.AddCommand(() => DataTransmittedEvent?.Invoke(counter));
    }

    /// <summary>
    /// Run as a coroutine, this feeds a connected state and a services-discovered report through
    /// the normal callback path without a device. Both events are only queued, and the coroutine
    /// ends after its first yield.
    /// </summary>
    public static IEnumerator ImitateConnection()
    {
        RoboPlugin.onConnectionStateChanged(StateConnected);
        RoboPlugin.onServicesDiscovered();
        yield return null;
    }
#endregion

    public static void StartScan()
    {
        activity.Call("startScan");
    }

    public static void StopScan()
    {
        activity.Call("stopScan");
    }

    private class PluginCallback : AndroidJavaProxy
    {
        public PluginCallback() : base("com.quarovio.plugin.PluginCallback") { }

        public void onDeviceDiscovered(string identifier, string name)
        {
            RoboPlugin.onDeviceDiscovered(identifier, name);
        }

        public void onServicesDiscovered()
        {
            RoboPlugin.onServicesDiscovered();
        }

        public void onCharacteristicsDiscovered()
        {
            RoboPlugin.onCharacteristicsDiscovered();
        }

        public void onConnectionStateChanged(int state)
        {
            RoboPlugin.onConnectionStateChanged(state);
        }

        public void onDataReceived(AndroidJavaObject data)
        {
            // The Java object exposes its bytes in a field named "array". That field is converted
            // through JNI, and the resulting length is used as the size.
            var javaDotNetArray = data.Get<AndroidJavaObject>("array");
            byte[] bytes = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(javaDotNetArray.GetRawObject());
            RoboPlugin.onDataReceived(bytes, bytes.Length);
        }

        public void onDataTransmitted(int counter)
        {
            RoboPlugin.onDataTransmitted(counter);
        }
    }

    public static string LastDevice { get { return lastDevice; } }
    public static string LastName { get {
        // Falls back to "Robo" when no device has been connected or no name was recorded for it.
        lock (names) return (lastDevice != null && names.ContainsKey(lastDevice)) ? names[lastDevice] : "Robo";
    }
        // Unlike discovery, which keeps the first name, this overwrites any stored name for the
        // current device.
        set { lock (names) names[lastDevice] = value; }
    }

    public static void ConnectDevice(string identifier)
    {
        // The device is recorded before the request, so LastName resolves for it at once.
        lastDevice = identifier;
        activity.Call("connectDevice", identifier);
    }

    public static void DisconnectDevice(bool notify = false)
    {
        activity.Call("disconnectDevice");
        // The state is set locally without waiting for a plugin callback.
        connectionState = StateDisconnected;
        // With notify, handlers run synchronously on the caller's thread rather than being queued
        // through UnityThreadRunner.
        if (notify && ConnectionStateChangedEvent != null) ConnectionStateChangedEvent(StateDisconnected);
    }

    public static int TransmitData(byte[] data)
    {
        // The length is passed explicitly beside the array. The plugin's int result is returned as
        // is.
        return activity.Call<int>("transmitData", data, data.Length);
    }

    public static string GetWiFiSSID()
    {
        return activity.Call<string>("getWiFiSSID");
    }

    public static byte[] CompressAudio(float[] input)
    {
        // The result is unwrapped through its "array" field in the same way as in onDataReceived.
        AndroidJavaObject ajo = activity.Call<AndroidJavaObject>("compressAudio", input);
        AndroidJavaObject javaDotNetArray = ajo.Get<AndroidJavaObject>("array");
        byte[] byteArray = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(javaDotNetArray.GetRawObject());
        return byteArray;
    }

    public static void EnableLongMessage()
    {
        activity.Call("enableLongMessage");
    }

    /// <summary>
    /// Returns true without consulting the plugin.
    /// </summary>
    public static bool CanConnectToWiFi() { return true; }

    public static void ConnectToWiFi(string ssid)
    {
        activity.Call("connectToWiFi", ssid);
    }

    public static void OpenWiFiSettings()
    {
        activity.Call("openWiFiSettings");
    }
}
