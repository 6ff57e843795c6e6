/*
 * Keeps the newest value the controls set per output and index, and sends each marked one once
 * when RemotePlugin calls Send. An LED's on/off and colour go out together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RemoteService
{
    public static readonly RemoteService Instance = new RemoteService();

    /// <summary>
    /// One pending send per output key, such as "motor2"; a later call replaces the earlier
    /// closure, so repeated changes between two sends go out once.
    /// </summary>
    private readonly Dictionary<string, Action> marked = new Dictionary<string, Action>();
    /// <summary>
    /// The LED on/off state and colour are kept apart so that setting one keeps the last value of
    /// the other; an index never set sends off and black.
    /// </summary>
    private readonly Dictionary<int, bool> ledOn = new Dictionary<int, bool>();
    private readonly Dictionary<int, Color> ledColor = new Dictionary<int, Color>();

    public void SetMotor(int index, sbyte speed)
    {
        marked["motor" + index] = () => RoboInterface.SetMotor(index, speed);
    }

    public void SetServo(int index, sbyte angle)
    {
        marked["servo" + index] = () => RoboInterface.SetServo(index, angle);
    }

    public void SetLedOn(int index, bool on)
    {
        ledOn[index] = on;
        marked["led" + index] = () => SendLed(index);
    }

    public void SetLedColor(int index, Color color)
    {
        ledColor[index] = color;
        marked["led" + index] = () => SendLed(index);
    }

    public void SetMatrix(int index, byte[] matrix)
    {
        marked["matrix" + index] = () => RoboInterface.SetMatrix(matrix, index);
    }

    private void SendLed(int index)
    {
        bool on;
        Color color;
        ledOn.TryGetValue(index, out on);
        ledColor.TryGetValue(index, out color);
        Color32 c = color;
        RoboInterface.SetLed(index, (byte)(on ? 1 : 0), new byte[] { c.r, c.g, c.b });
    }

    public void Send()
    {
        // The sends are copied and the list cleared first, so a send that marks an output again is
        // kept for the next Send instead of breaking the loop.
        var sends = new List<Action>(marked.Values);
        marked.Clear();
        foreach (var send in sends)
            send();
    }

    public void ClearFlags()
    {
        // Drops the pending sends but keeps the stored LED state.
        marked.Clear();
    }
}
