/// <summary>
/// Connection states whose values come straight from RoboPlugin's state constants.
/// </summary>
public enum BluetoothStates
{
    Disconnected = RoboPlugin.StateDisconnected,
    Connecting = RoboPlugin.StateConnecting,
    Connected = RoboPlugin.StateConnected
}
