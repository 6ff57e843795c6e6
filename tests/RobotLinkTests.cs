/*
 * Tests the phone-to-robot link on ExampleHost's robot: the handshake, packet parsing,
 * RemoteService's output batching and paced file transfer. Connect resets both sides and connects
 * through the connection scene. Each test then reads the robot's Packets, Received or Outputs,
 * clearing a list before the step it measures so that earlier traffic is not counted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The robot link, file transfer and RemoteService, with the stand-in as phone and robot.
public class RobotLinkTests
{
    static RoboPhone Robot { get { return ExampleHost.Robot; } }

    // A fresh robot (robot lines first), connected through the connection scene's list; returns the configuration seen.
    static byte[] Connect(params string[] robotLines)
    {
        ExampleHost.Setup();
        // The thread runner is added only when none exists, so repeated connections across tests
        // share one.
        if (Object.FindObjectOfType<UnityThreadRunner>() == null)
            new GameObject("Unity Thread Runner").AddComponent<UnityThreadRunner>();
        // The old link is dropped before the robot is reset, and robotLines run before the scene
        // loads, so the handshake already sees them.
        RoboPlugin.DisconnectDevice();
        Robot.Reset();
        ExampleHost.Run(robotLines);
        byte[] config = null;
        // The handler is subscribed only for the connection run, so later events don't write into
        // this local; config stays null if no configuration arrives.
        RoboInterface.RoboConfigurationEventHandler seen = c => config = c;
        RoboInterface.RoboConfigurationEvent += seen;
        ExampleHost.Run("load connection", "frames 5", "tap Connection/List/ConnectionButton(Clone)/Button", "frames 20");
        RoboInterface.RoboConfigurationEvent -= seen;
        return config;
    }

    [Fact]
    public void HandshakeReachesConfiguration()
    {
        var config = Connect("robot config 0x0F 0x31 0x02", "robot firmware 2.1.0");

        Assert.Equal(new byte[] { 0x0F, 0x31, 0x02 }, config);
        Assert.Equal("2.1.0", RoboInterface.firmwareVersion);
        Assert.Equal(RoboPlugin.StateConnected, RoboPlugin.ConnectionState);
    }

    [Fact]
    public void SplitAndJoinedPacketsAreParsed()
    {
        Connect();
        string text = null;
        byte temperature = 0;
        bool low = false;
        RoboInterface.WiFiStatusStringEventHandler onText = s => text = s;
        RoboInterface.TempLevelEventHandler onTemperature = t => temperature = t;
        RoboInterface.BatteryAlertEventHandler onLow = () => low = true;
        RoboInterface.WiFiStatusStringEvent += onText;
        RoboInterface.TempLevelEvent += onTemperature;
        RoboInterface.BatteryAlertEvent += onLow;

        Robot.Packets.Clear();
        ExampleHost.Run("robot send wifi joined HomeNet with a good signal", "frames 2");
        var split = Robot.Packets.ToArray();
        Robot.Packets.Clear();
        ExampleHost.Run("robot send temperature 23", "robot send lowbattery", "frames 2");
        var joined = Robot.Packets.ToArray();

        RoboInterface.WiFiStatusStringEvent -= onText;
        RoboInterface.TempLevelEvent -= onTemperature;
        RoboInterface.BatteryAlertEvent -= onLow;
        // The Wi-Fi text arrived split across packets of 20 and 15 bytes yet parsed as one string,
        // while temperature and low battery shared one 5-byte packet.
        Assert.Equal(new[] { 20, 15 }, split);
        Assert.Equal("joined HomeNet with a good signal", text);
        Assert.Equal(new[] { 5 }, joined);
        Assert.Equal(23, temperature);
        Assert.True(low);
    }

    [Fact]
    public void RemoteServiceSendsNewestOnceAndClearFlagsDrops()
    {
        Connect();
        Robot.Received.Clear();
        // Cleared so that nothing left pending from connecting is sent along with this test's
        // values.
        RemoteService.Instance.ClearFlags();

        // There are two SetMotor calls before one Send: only the newest value, 60, goes out, and
        // entries equal to 0x50 are counted once.
        RemoteService.Instance.SetMotor(0, 20);
        RemoteService.Instance.SetMotor(0, 60);
        RemoteService.Instance.Send();
        RemoteService.Instance.SetMotor(1, 30);
        // ClearFlags drops the pending motor 1 value, so the following Send has nothing for it.
        RemoteService.Instance.ClearFlags();
        RemoteService.Instance.Send();
        var outputs = ExampleHost.Run("frames 2", "outputs");

        Assert.Equal(1, Robot.Received.Count(c => c == 0x50));
        Assert.Contains("motor 0: 60", outputs);
        Assert.DoesNotContain("motor 1", outputs);
    }

    [Fact]
    public void FileTransferSendsThreeChunksPacedByAcknowledgements()
    {
        Connect();
        Robot.Received.Clear();
        string finished = null;
        FileTransfer.TransferFinishedEventHandler done = n => finished = n;
        FileTransfer.TransferFinishedEvent += done;

        FileTransfer.Send("song.bin", new byte[600]);
        var chunks = new List<int> { Robot.Received.Count(c => c == 0x48) };
        for (int i = 0; i < 4; i++)
        {
            ExampleHost.Frame();
            chunks.Add(Robot.Received.Count(c => c == 0x48));
        }

        FileTransfer.TransferFinishedEvent -= done;
        // Send puts out the first chunk at once and each acknowledgement lets one more through, so
        // the 600 bytes take three chunks and the count stops at 3.
        Assert.Equal(new[] { 1, 1, 2, 3, 3 }, chunks);
        Assert.Equal("song.bin", finished);
        Assert.Contains("file song.bin 600 bytes", Robot.Outputs());
    }
}
