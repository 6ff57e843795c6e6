/*
 * Drives the my_robot scene through the example host's text commands and checks the printed object
 * tree, the robot's recorded outputs and files on disk. Each test starts with MyRobot, which drops
 * any link, resets the simulated robot, applies the given robot lines and loads the scene, and can
 * also tap Connect. After trims the output so a check only sees text from a marker onwards. The
 * tests share static state (the plugin's last name, the project folder, the current project and
 * workshop selection), so some put it back at the end, and test parallelization is turned off for
 * the assembly.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using static ExampleHost;

// Connecting, reconnecting, the robot screen, project cards, workshop selection, firmware updates,
// alerts and the bug report through the example's lines in my_robot, then a few rules they rest on.
public class MyRobotTests
{
    // my_robot on the robot screen with a fresh robot (robot lines applied), connected if asked.
    static string MyRobot(bool connect, params string[] robot)
    {
        // Dropping the link and running two frames comes before the disconnect and reset, so the
        // scene handles the loss of an earlier test's robot; the fixed 1080x1920 screen is the
        // size the positions and drag points below assume.
        Run("robot drop", "frames 2", "screen 1080 1920");
        RoboPlugin.DisconnectDevice();
        ExampleHost.Robot.Reset();
        // Reset so loading my_robot always starts on the same screen, whatever an earlier test
        // left in this static.
        global::MyRobot.ScreenOnStartup = 0;
        // Robot lines run after the reset and before the load, so the scene sees the configured
        // name, firmware or battery from its first frame.
        Run(robot);
        var o = Run("load my_robot", "frames 5");
        // With connect true, the load output is joined with the output of tapping the first
        // device's Connect and 30 frames; otherwise only the load output is returned.
        return connect ? o + Run("tap ConnectionButton(Clone)/Connect", "frames 30") : o;
    }

    static string After(string text, string from)
    {
        // Returns text from the first match of from to the end; if from is absent, IndexOf gives
        // -1, Substring throws and the test fails.
        return text.Substring(text.IndexOf(from));
    }

    [Fact]
    public void ConnectListsRobotsAndHandshakes()
    {
        var o = MyRobot(false, "robot name LongRobotName12345");
        // The 18-character name "LongRobotName12345" is cut to its first 16 characters plus "...".
        Assert.Contains("Name text=\"LongRobotName123...\"", o = Run("print Devices"));
        // Carriage returns are removed so the check across two printed lines also holds with
        // Windows line endings; a device that isn't a robot is listed but hidden.
        Assert.Contains("ConnectionButton(Clone) (inactive)\n    Name text=\"Headphones\"", o.Replace("\r", ""));
        // After ShowAll no entry under Devices is hidden; idle spinners stay inactive, so their
        // text is removed before the check.
        Assert.DoesNotContain("(inactive)", After(Run("tap ShowAll", "print Devices"), "Devices").Replace("Spinner (inactive)", ""));
        o = Run("tap ConnectionButton(Clone)/Connect", "print ConnectionButton(Clone)/Spinner", "frames 30", "print Robot", "outputs");
        Assert.Contains("Spinner fill", o);
        // Each handshake command must appear in the output, but their order is not checked.
        foreach (var command in new[] { "20 data: 00", "5 data:", "7 data:", "10 data:", "1 data:" })
            Assert.Contains("Sending command: " + command, o);
        Assert.Contains("Disconnected (inactive)", o);
        Assert.Contains("BlockCount text=\"12\"", o);
        Assert.Contains("link connected", o);
        Assert.Contains("application: 0", o);
        // Puts back the name the plugin remembers so later tests see the default robot name.
        RoboPlugin.LastName = "Robo";
    }

    [Fact]
    public void ReconnectsAfterTheLinkIsLost()
    {
        MyRobot(true);
        // A dropped link shows the disconnect notification within three frames.
        var o = Run("robot drop", "frames 3", "print Canvas/Notification(Clone)");
        Assert.Contains("DisconnectIcon(Clone)", o);
        Assert.Contains("text=\"Your robot was disconnected.\"", o);
        o = Run("frames 150", "print Connected", "outputs");
        Assert.Contains("reconnected!", o);
        // After keeps only text from the reconnect on, so this command must be sent again, not
        // merely found from the first handshake.
        Assert.Contains("Sending command: 1 data:", After(o, "reconnected!"));
        Assert.Contains("BlockCount text=\"12\"", o);
        Assert.Contains("link connected", o);
        // Another 100 frames later the notification has gone by itself.
        Assert.Contains("no object Canvas/Notification(Clone)", Run("frames 100", "print Canvas/Notification(Clone)"));
    }

    [Fact]
    public void MyRobotScreen()
    {
        MyRobot(true, "robot battery 15");
        var o = Run("print Robot");
        // Battery 15 shows a fill of 0.20 in red, while 60 below shows 0.60 in green.
        Assert.Contains("Battery fill=0.20 color=#F15558FF", o);
        Assert.Contains("FirmVersion text=\"2.2.0\"", o);
        Assert.Contains("Version text=\"FW: 2.2.0 App: 1.0\"", o);
        Assert.Contains("AppVersion text=\"1.0\"", o);
        Assert.Contains("LoudnessSlider value=5", o);
        Assert.Contains("Wave3 (inactive)", o);
        // Dragging the slider to 600,960 moves it from 5 to 7, which reaches the robot as loudness
        // 70.
        o = Run("robot battery 60", "tap Loudness", "frames 40", "drag LoudnessSlider 600 960", "frames 3", "print Connected", "outputs");
        Assert.Contains("Battery fill=0.60 color=#01A37CFF", o);
        Assert.Contains("LoudnessBlock at=0,-210", o);
        Assert.Contains("LoudnessSlider value=7", o);
        Assert.Contains("loudness 70", o);

        // In edit mode on the projects screen the button reads Done and the robot page is hidden.
        o = Run("tap NavProjects", "tap Edit", "print Edit", "print Robot", "print Navigation");
        Assert.Contains("Text text=\"Done\"", o);
        Assert.Contains("Robot (inactive)", o);
        Assert.Contains("Border at=200,0", o);

        // A typed name is sent as command 6 with the name's bytes; after 70 frames the link is
        // down and the robot page shows the new name.
        o = Run("tap NavRobot", "type Connected/Name Rover", "frames 70", "print Robot", "outputs");
        Assert.Contains("Sending command: 6 data: 52-6F-76-65-72", o);
        Assert.Contains("Connected (inactive)", o);
        Assert.Contains("Name text=\"Rover\"", o);
        Assert.Contains("robot Rover", o);
        Assert.Contains("link disconnected", o);
        // Restores the remembered name changed by the rename above.
        RoboPlugin.LastName = "Robo";
    }

    [Fact]
    public void ProjectCards()
    {
        // Setup runs before persistentDataPath is read; Project.Folder is joined by plain
        // concatenation, so file names are appended directly.
        ExampleHost.Setup();
        var dir = Application.persistentDataPath + Project.Folder;
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        var names = new[] { "Old", "Mid", "New" };
        for (int i = 0; i < 3; i++)
        {
            File.WriteAllText(dir + names[i] + ".xml", "<project name=\"" + names[i] + "\"><controls /></project>");
            // Write times grow with the index, so New is the newest, Mid the middle and Old the
            // oldest file.
            File.SetLastWriteTime(dir + names[i] + ".xml", new DateTime(2024, 1 + i, 1));
        }
        MyRobot(false);
        var o = Run("tap NavProjects", "frames 20", "print Container");
        // Cards are listed newest first: New, then Mid, then Old.
        Assert.True(o.IndexOf("input=\"New\"") < o.IndexOf("input=\"Mid\"") && o.IndexOf("input=\"Mid\"") < o.IndexOf("input=\"Old\""));
        Assert.Contains("Date text=\"01 March 2024\"", o);

        // Rename#2 renames the second card (Mid); in edit mode Cross#3 removes the third card
        // (Old) and deletes its file.
        Run("tap Card/Rename#2", "type Card/Name#2 Renamed", "tap Edit", "frames 20", "tap Card/Cross#3", "frames 30");
        Assert.Contains("name=\"Renamed\"", File.ReadAllText(dir + "Mid.xml"));
        Assert.False(File.Exists(dir + "Old.xml"));
        o = Run("print Container");
        Assert.DoesNotContain("Old", o);
        // Splitting on the slot name and subtracting one counts the cards: two remain.
        Assert.Equal(2, o.Split("CardSlot(Clone)").Length - 1);

        // Tapping a card opens the editor with that project as Project.current; New opens the
        // editor with no current project.
        Assert.DoesNotContain("no object", Run("tap Card#1", "frames 3", "print Grid"));
        Assert.Equal("New", Project.current.name);
        Run("load my_robot", "frames 2", "tap NavProjects", "tap New", "frames 3");
        Assert.Null(Project.current);
        Assert.Equal("test", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WorkshopSelection()
    {
        // The robot lines report a set of blocks that leaves Build1 one block short.
        MyRobot(true, "robot config 0x41 0 0 0 0 0 0 0");
        var o = Run("tap NavWorkshop", "tap Build1", "frames 80", "print Workshop", "print Navigation");
        Assert.Contains("Caption text=\"Build Rover\"", o);
        Assert.Contains("UnderButton text=\"(1 block to go)\"", o);
        Assert.Contains("Code fill=1.00 color=#FFFFFFFF interactable=False", o);
        // The build needs two motor blocks and one LED block and no servo.
        Assert.Contains("MotorBlocks fill=1.00 color=#FFFFFFFF\n      Text text=\"x2\"", o.Replace("\r", ""));
        Assert.Contains("LedBlocks fill=1.00 color=#FFFFFFFF\n      Text text=\"x1\"", o.Replace("\r", ""));
        Assert.Contains("ServoBlocks (inactive)", o);
        Assert.Contains("Part1 at=0,200", o);
        Assert.Contains("Navigation (inactive)", o);

        // Plugging in the last module finishes the build: Code becomes usable and the part hint
        // goes.
        o = Run("robot plug 0 1", "frames 20", "print Build1/Model", "print Code", "print UnderButton");
        Assert.Contains("Code fill=1.00 color=#FFFFFFFF interactable=True", o);
        Assert.Contains("(go to play)", o);
        Assert.DoesNotContain("Part1 at", o);
        Assert.Contains("Caption text=\"Robo Workshop\"", Run("tap Back", "print Caption"));

        // Code opens the editor with the chosen build as WorkshopSelector.current and its joystick
        // placed.
        o = Run("tap Build1", "frames 5", "tap Code", "frames 30", "print Grid");
        Assert.Equal(1, WorkshopSelector.current);
        Assert.Contains("Joystick(Clone)", o);
    }

    [Fact]
    public void WiFiFirmwareUpdate()
    {
        // The installed firmware is older than the available one, so both the Wi-Fi and USB
        // updates are offered.
        MyRobot(true, "robot firmware 1.1.0", "robot available 1.2.0", "robot battery 80 2");
        var o = Run("print Update0");
        Assert.Contains("WiFiUpdate fill=1.00 color=#FFFFFFFF interactable=True\n    Text text=\"Wi-Fi Update\"", o.Replace("\r", ""));
        Assert.Contains("UsbUpdate fill", o);
        o = Run("tap WiFiUpdate", "print WiFi1", "tap Power", "print WiFi0");
        Assert.Contains("Power fill=1.00 color=#FFFFFFFF interactable=True", o);
        Assert.Contains("SSID fill=1.00 color=#FFFFFFFF input=\"HomeNet\"", o);
        // The network name is filled in and the password typed; Connect shows the Wi-Fi status,
        // then the download starts.
        o = Run("type Password secret", "tap Connect", "frames 3", "print Message", "frames 60", "print WiFi2");
        Assert.Contains("WiFi Status: Connecting", o);
        Assert.Contains("Downloading the update.", o);
        o = Run("frames 60", "print WiFi2", "print Update2");
        Assert.Contains("DownloadSlider value=1", o);
        // An active object with no attributes prints as just its name on its own line, so
        // "Update2\n" means the page is showing.
        Assert.Contains("Update2\n", o.Replace("\r", ""));
        o = Run("frames 200", "print Update3", "outputs");
        Assert.Contains("Update3\n", o.Replace("\r", ""));
        Assert.Contains("firmware 1.2.0", o);

        Run("tap Done");
    }

    [Fact]
    public void NewBoardUploadsTheImage()
    {
        MyRobot(true, "robot firmware 2.1.0", "robot battery 80 2");
        var o = Run("print Update0");
        Assert.Contains("Text text=\"Update\"", o);
        Assert.Contains("UsbUpdate (inactive)", o);
        // Firmware 2.1.0 with no newer version offered shows a plain Update button and no USB
        // option; the phone joins the robot's own network before uploading.
        o = Run("tap WiFiUpdate", "wait 2000", "frames 120", "tap Power2", "frames 2", "print WiFi3", "wifi ROBO-OTA", "focus true", "frames 2", "print Update2");
        Assert.Contains("WiFi3\n", o.Replace("\r", ""));
        Assert.Contains("Update2\n", o.Replace("\r", ""));
        // Waits up to 1000 rounds of 10 ms sleep plus 5 frames for the upload to finish, so
        // wall-clock time passes as well as frames.
        for (int i = 0; i < 1000 && !o.Contains("Put upload complete!"); i++)
        {
            Thread.Sleep(10);
            o += Run("frames 5");
        }
        o += Run("frames 200", "print Update3", "outputs");
        Assert.Contains("Update3\n", o.Replace("\r", ""));
        Assert.Contains("firmware 2.2.0", o);
        Assert.Contains("upload: 1024 bytes", o);
        Run("tap Done");
    }

    [Fact]
    public void UsbUpdateWithPagesAndPowerCheck()
    {
        MyRobot(true, "robot firmware 1.1.0", "robot available 1.2.0", "robot battery 20 2");
        // At battery 20 the USB power button is disabled; it turns usable only after the robot
        // reports battery 80.
        var o = Run("tap UsbUpdate", "print UsbPower", "robot battery 80 2", "frames 3", "print UsbPower");
        Assert.Contains("interactable=False", o);
        Assert.Contains("interactable=True", After(o, "Receiving command: 10"));
        o = Run("tap UsbPower", "frames 3", "print StartUpdate", "drag Pages -400 960", "frames 40", "print Usb1", "outputs");
        Assert.Contains("StartUpdate (inactive)", o);
        Assert.Contains("Page2 text", o);
        Assert.Contains("StartUpdate fill", o);
        Assert.Contains("usb: mounted", o);
        o = Run("tap StartUpdate", "frames 500", "print Update3", "outputs");
        // Starting the update sends command 3, the drive is unmounted afterwards, and the robot
        // reports the new firmware.
        Assert.Contains("Sending command: 3 data: 01-01", o);
        Assert.Contains("Update3\n", o.Replace("\r", ""));
        Assert.Contains("usb: unmounted", o);
        Assert.Contains("firmware 1.2.0", o);
        Run("tap Done");
    }

    static Color Led()
    {
        // The LED colour is read from material slot 6 of MainBlock's renderer.
        return ExampleHost.Find("MainBlock").GetComponent<MeshRenderer>().materials[6].GetColor("_Color");
    }

    [Fact]
    public void AlertsChargingAndLed()
    {
        MyRobot(true);
        var o = Run("robot unplug 0 1", "frames 3", "print Canvas/Notification(Clone)");
        // Unplugging a module shows no alert; plugging it back shows the module with its actions.
        Assert.Contains("no object", o);
        o = Run("robot plug 0 1", "frames 3", "print Canvas/Notification(Clone)");
        Assert.Contains("MotorModule(Clone)", o);
        Assert.Contains("Motor2Action(Clone)", o);
        Assert.Contains("DriveAction(Clone)", o);
        o = Run("frames 200", "robot send lowbattery", "frames 3", "print Canvas/Notification(Clone)");
        Assert.Contains("BatteryIcon(Clone)", o);
        Assert.Contains("Robo battery is low, please connect to the charger.", o);
        o = Run("frames 200", "robot send update 1", "frames 3", "print Canvas/Notification(Clone)");
        Assert.Contains("New firmware update is available.", o);
        // With an update available the seventh material is solid green.
        Assert.Matches("MainBlock materials=(#[0-9A-F]{8},){6}#00FF00FF,", Run("print MainBlock"));

        // While charging, the charging canvas replaces the main canvas and shows the robot's name.
        o = Run("robot battery 80 2", "frames 3", "print ChargingCanvas", "print Canvas");
        Assert.Contains("RobotName fill=1.00 color=#FFFFFFFF input=\"Robo\"", o);
        Assert.Contains("NewHelp fill", o);
        Assert.Contains("no object Canvas", o);
        // Two samples 45 frames apart: each is orange faded by its own alpha, and the two differ.
        Run("frames 80");
        var c = Led();
        Run("frames 45");
        var d = Led();
        foreach (var x in new[] { c, d })
            Assert.True(Mathf.Approximately(x.g, x.r / 2) && x.b == 0 && x.a == x.r, x.ToString());
        Assert.NotEqual(c.a, d.a);

        // The link lost while charging: the main canvas comes back with the notification, and the
        // robot is found again.
        o = Run("robot drop", "frames 3", "print ChargingCanvas", "print Canvas");
        // Losing the link while charging must not log an exception or error.
        Assert.DoesNotMatch("Exception|Error", o);
        Assert.Contains("no object ChargingCanvas", o);
        Assert.Contains("Your robot was disconnected.", o);
        Assert.Contains("link connected", Run("frames 60", "outputs"));

        // ChargingDisconnect leaves the charging screen and unlinks the robot.
        o = Run("tap ChargingDisconnect", "frames 3", "print ChargingCanvas", "print Robot", "outputs");
        Assert.Contains("no object ChargingCanvas", o);
        Assert.Contains("Connected (inactive)", o);
        Assert.Contains("link disconnected", o);
    }

    [Fact]
    public void BugReportOpensMail()
    {
        MyRobot(false);
        var o = Run("tap BugReport");
        // The report opens a mail link whose percent-encoded body holds the app type and version,
        // with %0D%0A between lines.
        Assert.Contains("OpenURL: mailto:bugs@toyrobot.example?subject=BUG%20REPORT&body=App%20Type%3A%20Code%0D%0AApp%20Version%3A%201.0", o);
        Assert.Contains("Device%20Type%3A%20Stand-in%20phone", o);
    }

    // Rules: a device that never answers gets three tries, then its button returns; the scan
    // restarts every 10 s while nothing is linked; a robot silent for 30 s is forgotten.
    [Fact]
    public void ConnectGivesThreeTriesAndRescans()
    {
        MyRobot(false);
        // The second device in the full list never answers; 250 frames in, its spinner is still
        // showing.
        var o = Run("tap ShowAll", "tap ConnectionButton(Clone)/Connect#2", "frames 250", "print ConnectionButton(Clone)/Spinner");
        Assert.Contains("Spinner fill", o);
        o = Run("frames 150", "print Devices");
        // After 150 more frames the tries are used up and the spinner after Headphones is hidden
        // again.
        Assert.Contains("Spinner (inactive)", After(o, "Headphones"));
        Assert.Contains("Restarting scan", o + Run("frames 250"));
        // The powered-off robot is still listed after 1000 frames and gone 900 frames later.
        Assert.Contains("Robo", Run("robot power off", "frames 1000", "print Devices"));
        Assert.DoesNotContain("Robo", Run("frames 900", "print Devices"));
    }

    // Rules: both motors in one report each list only their own action; an empty rename keeps the
    // name and the link; a wrong Wi-Fi password gives the connect button back and is remembered.
    [Fact]
    public void AlertAndRenameAndWiFiRules()
    {
        MyRobot(true, "robot firmware 1.2.0", "robot available 1.3.0");
        // Unplugging both motors and then reporting a new configuration gives two notifications.
        var o = Run("robot unplug 0 0", "robot unplug 0 1", "robot config 0x53 0xEB 3 0 0 0 0 0", "focus true", "frames 3", "print Canvas");
        Assert.Equal(2, o.Split("Notification(Clone)").Length - 1);
        Assert.DoesNotContain("DriveAction(Clone)", o);
        Assert.Contains("Motor1Action(Clone)", o);
        Assert.Contains("Motor2Action(Clone)", o);

        // Typing an empty name keeps the old name and the link.
        o = Run("type Connected/Name", "frames 3", "print Connected/Name", "outputs");
        Assert.Contains("input=\"Robo\"", o);
        Assert.Contains("link connected", o);

        // A wrong password shows the error and makes Connect usable again with the spinner hidden.
        o = Run("tap Connected/Update", "robot battery 80 2", "frames 3", "tap WiFiUpdate", "tap Power", "type Password wrong", "tap Connect", "frames 40", "print WiFi0");
        Assert.Contains("Wrong Password or SSID, Please try again!", o);
        Assert.Contains("Connect fill=1.00 color=#FFFFFFFF interactable=True", o);
        Assert.Contains("Spinner (inactive)", o);
        o = Run("tap WiFiBack", "tap WiFiUpdate", "tap Power", "print Password");
        // Reopening the Wi-Fi page shows the last typed password.
        Assert.Contains("input=\"wrong\"", o);
        // Backs out of both update pages so the next test starts from the normal screens.
        Run("tap WiFiBack", "tap UpdateBack");
    }
}
