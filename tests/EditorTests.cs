using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static ExampleHost;

// Modules, building a panel, driving, sensors, motor setup, saving, workshop coding, sounds and IRs
// through the example's lines in the panel editor ("test"), then a few rules they rest on.
public class EditorTests
{
    // A fresh robot (robot lines applied), connected from the connection scene, then a new project.
    static string Editor(params string[] robot)
    {
        Run("robot drop", "frames 2");
        ExampleHost.Robot.Reset();
        Run(robot);
        Project.current = null;
        WorkshopSelector.current = -1;
        Run("screen 1080 1920", "load connection", "frames 5", "tap ConnectionButton(Clone)/Button", "frames 30");
        return Run("load test", "frames 40");
    }

    static int Count(string text, string pattern)
    {
        return Regex.Matches(text, pattern).Count;
    }

    [Fact]
    public void ModulesShowTheirEntries()
    {
        Editor();
        var o = Run("print Content");
        Assert.Equal(2, Count(o, @"MotorEntry\(Clone\) interactable"));
        Assert.Equal(4, Count(o, @"MotorEntry\(Clone\) \(inactive\)"));
        Assert.Equal(1, Count(o, @"LedEntry\(Clone\) interactable"));
        Assert.Contains("JoystickEntry(Clone) interactable", o);
        Assert.Contains("TiltEntry(Clone) interactable", o);
        Assert.Contains("TemperatureEntry interactable", o);

        // Motor 2 pulled out: its entry goes, and joystick and tilt need two motors.
        o = Run("robot unplug 0 1", "frames 3", "print Content");
        Assert.Equal(1, Count(o, @"MotorEntry\(Clone\) interactable"));
        Assert.Contains("JoystickEntry(Clone) (inactive)", o);
        Assert.Contains("TiltEntry(Clone) (inactive)", o);

        // The workshop build's parts snap in as the robot reports them.
        o = Run("robot plug 0 1", "load my_robot", "tap NavWorkshop", "frames 30", "print Build0/Checkmarks");
        Assert.Contains("Check0", o);
        Assert.DoesNotContain("Check0 (inactive)", o);
        o = Run("robot unplug 0 6", "frames 30", "print Build0/Checkmarks");
        Assert.Contains("Check0 (inactive)", o);

        // The sounds and IR lists need firmware with long messages.
        Editor();
        Assert.Matches("(?m)^Lists$", Run("print Lists"));
        Editor("robot firmware 1.4");
        Assert.Contains("Lists (inactive)", Run("print Lists"));
    }

    [Fact]
    public void BuildAPanel()
    {
        Editor();
        Assert.Contains("Label text=\"Tap to show or hide the blocks\"", Run("print Hints"));
        var o = Run("tap MotorEntry(Clone)", "frames 20", "print MotorEntry(Clone)", "print Grid");
        Assert.Contains("MotorEntry(Clone) interactable=False", o);
        Assert.Contains("Motor(Clone) at=", o);
        Assert.Contains("interactable=True", Run("print Play"));

        // Moved to the middle; a second block dropped there lands in the nearest free cell.
        o = Run("drag Motor(Clone) to Grid", "frames 20", "drag MotorEntry(Clone)#2 to Grid", "frames 20", "print Grid");
        var at = Regex.Matches(o, @"Motor\(Clone\) at=(\S+)").Select(m => m.Groups[1].Value).ToList();
        Assert.Equal(new[] { "0,98" }, at.Take(1));
        Assert.Equal(2, at.Distinct().Count());

        // Dropped on the delete area: gone, its palette entry back.
        o = Run("drag Motor(Clone) to DeleteArea", "frames 20", "print Grid", "print Content");
        Assert.Equal(1, Count(o, @"Motor\(Clone\) at="));
        Assert.Equal(1, Count(o, @"MotorEntry\(Clone\) interactable=True"));

        // The menu slides out and back; its button's hint goes at the first tap.
        Assert.Contains("Menu at=-300,0", Run("print Menu"));
        o = Run("tap Add", "frames 40", "print Menu", "print Hints");
        Assert.Matches("(?m)^Menu fill", o);
        Assert.DoesNotContain("Hint(Clone)", o);

        // A grid too small for a block: the message instead.
        o = Run("screen 400 250", "frames 2", "tap ServoEntry(Clone)", "print NoEmptySpace", "screen 1080 1920", "frames 2");
        Assert.Matches("(?m)^NoEmptySpace fill", o);
    }

    [Fact]
    public void DriveTheRobot()
    {
        Editor();
        Run("tap MotorEntry(Clone)", "tap LedEntry(Clone)", "tap ServoEntry(Clone)", "tap ScreenEntry(Clone)", "tap TiltEntry(Clone)", "frames 5");
        var o = Run("tap Play", "frames 40", "print Menu", "outputs");
        Assert.Matches("(?m)^Menu fill", o);
        Assert.Contains("run: 1", o);

        o = Run("tap Motor(Clone)/Reverse", "drag Motor(Clone)/Slider/Track/Handle to Motor(Clone)/Slider/Max hold",
            "tap Led(Clone)/OnOff", "drag Led(Clone)/Hue/Track/Handle to Led(Clone)/Hue/Max",
            "drag Servo(Clone)/Dial/Handle to Servo(Clone)/Dial/Left", "tap Screen(Clone)/Matrix", "frames 5", "outputs");
        Assert.Contains("motor 0: 100", o);
        Assert.Contains("led 0: mode 1 colour FF 00 00", o);
        Assert.Contains("servo 0: 60", o);
        Assert.Contains("screen 0: 00 00 00 00 10 00 00 00", o);
        // A released slider goes back to 0; the dial turns right over the top.
        o = Run("release", "drag Servo(Clone)/Dial/Handle by 150 150", "drag Servo(Clone)/Dial/Handle to Servo(Clone)/Dial/Right", "frames 5", "outputs");
        Assert.Contains("motor 0: 0", o);
        Assert.Contains("servo 0: -60", o);
        o = Run("tap Screen(Clone)/Rotate", "frames 5", "outputs");
        Assert.Contains("screen 0: 00 00 00 00 08 00 00 00", o);
        o = Run("tap Screen(Clone)/Reset", "tap Led(Clone)/OnOff", "frames 5", "outputs");
        Assert.Contains("screen 0: 00 00 00 00 00 00 00 00", o);
        Assert.Contains("led 0: mode 0", o);

        // Tilt forward drives motor 1 (left) ahead and motor 2 (right) mirrored.
        o = Run("tap Tilt(Clone)/Toggle", "frames 2", "gyro -0.1736 0 0 0.9848", "frames 5", "gyro 0 0 0 1", "outputs");
        Assert.Contains("motor 0: 100", o);
        Assert.Contains("motor 1: -100", o);

        o = Run("tap Stop", "frames 40", "print Menu", "outputs");
        Assert.Contains("Menu at=-300,0", o);
        Assert.Contains("run: 0", o);
    }

    [Fact]
    public void SensorsShowWhilePlaying()
    {
        Editor("robot light 0 3000", "robot distance 0 42", "robot button 0 1", "robot motion 0 0", "robot sound 0 50");
        Run("tap LightEntry(Clone)", "tap ProximityEntry(Clone)", "tap ButtonEntry(Clone)", "tap MotionEntry(Clone)",
            "tap SoundEntry(Clone)", "tap TemperatureEntry", "frames 40");
        Assert.Contains("Cm text=\"\"", Run("print Proximity(Clone)"));
        var o = Run("tap Play", "frames 40", "robot send temperature 128", "frames 2", "print Grid");
        Assert.Contains("Indicator fill=0.72", o);
        Assert.Contains("Cm text=\"42 cm\"", o);
        Assert.Contains("Indicator fill=1.00 sprite=buttonOn", o);
        Assert.Contains("Eye fill=1.00 color=#FFFFFF80", o);
        Assert.Contains("Indicator fill=0.50", o);
        Assert.Contains("Text text=\"23°C\"", o);

        // A light sensor pulled out is no longer asked.
        o = Run("robot unplug 1 5", "robot light 0 0", "frames 40", "print Light(Clone)");
        Assert.Contains("Indicator fill=0.72", o);
    }

    [Fact]
    public void MotorSetupChangesTheDrive()
    {
        Editor();
        var o = Run("tap JoystickEntry(Clone)", "tap Play", "frames 40", "tap Joystick(Clone)/Settings", "frames 20", "print MotorSettings(Clone)/Motor1");
        Assert.Matches(@"Left fill=1.00 color=#FFFFFFFF\s+Off fill=1.00 color=#FFFFFF80", o);
        o = Run("tap MotorSettings(Clone)/Motor1/Rotation", "tap MotorSettings(Clone)/Reverse", "print MotorSettings(Clone)");
        Assert.Matches(@"Left fill=1.00 color=#FFFFFF80\s+Off fill=1.00 color=#FFFFFFFF", o);
        Assert.Contains("Reverse fill=1.00 color=#FFFFFFFF", o);

        // The demo spins the one motor for half a second.
        Assert.Contains("motor 1: 50", Run("tap MotorSettings(Clone)/Motor2/Demo", "frames 2", "outputs"));
        Assert.Contains("motor 1: 0", Run("frames 40", "outputs"));

        // Forward with motor 1 off and the drive reversed.
        o = Run("tap MotorSettings(Clone)/Close", "frames 20", "print MotorSettings(Clone)",
            "drag Joystick(Clone)/Area/Stick to Joystick(Clone)/Settings", "outputs");
        Assert.Contains("no object MotorSettings(Clone)", o);
        Assert.Contains("motor 0: 0", o);
        Assert.Contains("motor 1: 100", o);
    }

    [Fact]
    public void LeavingSavesWithPreview()
    {
        Editor();
        var folder = Path.Combine(Application.persistentDataPath, "Projects");
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        Assert.DoesNotContain("Project.xml", Run("tap Back", "frames 5"));
        Assert.False(Directory.Exists(folder) && Directory.GetFiles(folder).Length > 0);

        Run("load test", "frames 40", "tap MotorEntry(Clone)", "frames 20");
        var o = Run("tap Back", "frames 5", "print Projects/Container");
        var path = Path.Combine(folder, "Project.xml");
        Assert.Contains(path, o);
        Assert.Contains("input=\"Project\"", o);
        Assert.Contains("type=\"motor\"", File.ReadAllText(path));
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(path + ".png").Take(4));

        // A renamed project keeps its name when it is changed and saved again.
        Run("frames 20", "tap Card/Rename", "type Card/Name Rover", "tap Card", "frames 5", "tap LedEntry(Clone)", "frames 20", "tap Back", "frames 5");
        Assert.Contains("name=\"Rover\"", File.ReadAllText(path));
    }

    [Fact]
    public void WorkshopLoadsItsLayout()
    {
        Editor();
        var o = Run("load my_robot", "tap NavWorkshop", "frames 5", "call Workshop RobotWorkshop SelectBuild 2", "frames 80", "tap Code", "frames 5", "print Grid");
        Assert.Equal(2, Count(o, @"Motor\(Clone\) at="));
        Assert.Equal(1, Count(o, @"Led\(Clone\) at="));
        Assert.Contains("MotorEntry(Clone) interactable=False", Run("print MotorEntry(Clone)"));

        // Unchanged: straight back. Changed: the save window first.
        Assert.Contains("no object SaveWindow", Run("tap Back", "frames 5", "print SaveWindow"));
        o = Run("call Workshop RobotWorkshop SelectBuild 2", "frames 80", "tap Code", "frames 5",
            "drag Led(Clone) to DeleteArea", "frames 20", "tap Back", "frames 2", "print SaveWindow");
        Assert.Matches("(?m)^SaveWindow fill", o);
        o = Run("tap DontSave", "frames 5", "print Grid");
        Assert.Contains("no object Grid", o);
    }

    // The top bar's Update and Mount reach the robot as the update and mount commands.
    [Fact]
    public void UpdateAndMountFromTheTopBar()
    {
        Editor();
        ExampleHost.Robot.Received.Clear();
        var o = Run("tap Update", "tap Mount", "frames 3", "outputs");
        Assert.Contains((byte)0x03, ExampleHost.Robot.Received);
        Assert.Contains("usb: mounted", o);
    }

    [Fact]
    public void SoundsAndIrs()
    {
        Editor("robot sounds 0x0F", "robot irs 0x01");
        var o = Run("print Lists");
        Assert.Equal(4, Count(o, "SoundElement"));
        Assert.Equal(1, Count(o, "IrElement"));

        o = Run("drag SoundElement(Clone)/Entry#2 to Grid", "drag IrElement(Clone)/Entry to Grid", "tap Play", "frames 40",
            "tap PlaySound(Clone)", "tap Ir(Clone)", "frames 2", "outputs");
        Assert.Contains("played sound: 2", o);
        Assert.Contains("played ir: 1", o);

        // Record: the button waits for the robot, then the new IR shows.
        Assert.Contains("interactable=False", Run("tap Record", "print Record"));
        o = Run("frames 40", "print Irs");
        Assert.Contains("Text text=\"IR 2\"", o);
        Assert.Contains("Record fill=1.00 color=#FFFFFFFF interactable=True", o);

        // Delete sound 3: gone from the list and from the robot.
        o = Run("tap EditLists", "frames 20", "tap SoundElement(Clone)/Entry/Cross#3", "frames 5", "print Sounds");
        Assert.DoesNotContain("Sound 3", o);
        o = Run("load test", "frames 40", "print Sounds");
        Assert.Equal(3, Count(o, "SoundElement"));
        Assert.DoesNotContain("Sound 3", o);
    }

    // Rules: a loaded layout's alignment, the tilt entry's phone-sensor condition, tilt taking the
    // motors over, and a saved motor's direction coming back.
    [Fact]
    public void LayoutAlignsToGridEdges()
    {
        Editor();
        Project.current = new ProjectXml();
        Project.current.controls.Add(new ControlXml { type = "led", x = -1, y = -2, alignx = ControlXml.HorizontalAlign.Right, aligny = ControlXml.VerticalAlign.Top });
        Project.current.controls.Add(new ControlXml { type = "button", alignx = ControlXml.HorizontalAlign.Center, aligny = ControlXml.VerticalAlign.Center });
        var o = Run("load test", "frames 5", "print Grid");
        Project.current = null;
        Assert.Contains("Led(Clone) at=392,686", o);
        Assert.Contains("Button(Clone) fill", o);
    }

    [Fact]
    public void TiltNeedsAPhoneSensor()
    {
        SystemInfo.supportsGyroscope = SystemInfo.supportsAccelerometer = false;
        try
        {
            Editor();
            var o = Run("print Content");
            Assert.Contains("JoystickEntry(Clone) interactable", o);
            Assert.Contains("TiltEntry(Clone) (inactive)", o);
        }
        finally
        {
            SystemInfo.supportsGyroscope = SystemInfo.supportsAccelerometer = true;
        }
    }

    [Fact]
    public void TiltTakesTheMotorsOver()
    {
        Editor();
        Run("tap MotorEntry(Clone)", "tap TiltEntry(Clone)", "tap Play", "frames 40", "tap Tilt(Clone)/Toggle", "frames 2");
        var o = Run("drag Motor(Clone)/Slider/Track/Handle to Motor(Clone)/Slider/Max", "frames 5", "outputs");
        Assert.Contains("motor 0: 0", o);

        // Stop switches the tilt off: tilting the phone afterwards drives nothing.
        o = Run("tap Stop", "frames 40", "gyro 0.1736 0 0 0.9848", "frames 10", "gyro 0 0 0 1", "outputs");
        Assert.Contains("motor 0: 0", o);
        Assert.Contains("motor 1: 0", o);

        // With the tilt off the slider drives again, and Stop stops it while it is held.
        o = Run("tap Play", "frames 40", "drag Motor(Clone)/Slider/Track/Handle to Motor(Clone)/Slider/Max hold", "frames 5", "outputs");
        Assert.Contains("motor 0: -100", o);
        o = Run("tap Stop", "frames 40", "release", "outputs");
        Assert.Contains("motor 0: 0", o);
    }

    [Fact]
    public void SavedMotorKeepsItsDirection()
    {
        Editor();
        Run("tap MotorEntry(Clone)", "tap Play", "frames 40", "tap Motor(Clone)/Reverse", "tap Stop");
        var o = Run("drag Motor(Clone) to Grid", "frames 20", "tap Back", "frames 5");
        Project.current = Project.Load().First(p => o.Contains(p.path));
        o = Run("load test", "frames 5", "print Motor(Clone)/Reverse");
        Project.current = null;
        Assert.Matches(@"Left text=""<"" color=#FFFFFF80\s+Right text="">"" color=#FFFFFFFF", o);
    }
}
