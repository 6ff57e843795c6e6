/*
 * Drives the splash and connection scenes through ExampleHost's text lines, called unqualified
 * through using static. Run executes lines such as load, tap, type, frames and robot, and returns
 * the printed output that the assertions search. Fresh drops the link and resets the robot before
 * each scenario, and Connected adds the tap on a listed device. FirstTime overwrites FirstLaunch's
 * cached answer, so a launch can be made to count as the first or not. Frame counts give
 * animations, transfers and timeouts time to finish before a print.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ExampleHost;

// First run, widgets, the older update screens, the robot's Wi-Fi settings and the factory test
// through the example's lines: the splash scene and the connection scene.
public class SplashConnectionTests
{
    // A fresh robot, link down, then the given lines.
    static void Fresh(params string[] robot)
    {
        // Two frames after the drop let the app see the link go down before the robot's state is
        // reset.
        Run("robot drop", "frames 2");
        ExampleHost.Robot.Reset();
        Run(robot);
    }

    // The connection scene with the robot found and connected.
    static string Connected(params string[] robot)
    {
        Fresh(robot);
        // Thirty frames after the tap give the handshake time to finish; the returned text is
        // whatever those lines printed.
        return Run("load connection", "frames 5", "tap ConnectionButton(Clone)/Button", "frames 30");
    }

    // FirstLaunch keeps its answer for the process; null asks PlayerPrefs again.
    static void FirstTime(bool? first)
    {
        // Reflection writes the private static field; a null bool? boxes to null, which clears the
        // cached answer.
        typeof(FirstLaunch).GetField("firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, first);
    }

    [Fact]
    public void FirstRunShowsOnboardingOnce()
    {
        ExampleHost.Setup();
        PlayerPrefs.DeleteKey("launched");
        // With the launched key deleted and the cache cleared, the next load counts as a first
        // launch.
        FirstTime(null);
        var o = Run("load 0", "frames 20", "print Onboarding");
        Assert.Contains("text=\"CREATE YOUR OWN CONTROL PANEL\"", o);
        Assert.Contains("Dot0 fill", o);
        Assert.Contains("Dot1 (inactive)", o);
        o = Run("tap Next", "tap Next", "print Onboarding");
        Assert.Contains("PRESS PLAY AND TAKE OFF", o);
        Assert.Contains("sprite=letsGo", o);
        // The third Next, on the last page, removes the onboarding object altogether.
        o = Run("tap Next", "frames 2", "print Onboarding");
        Assert.Contains("no object Onboarding", o);

        // A later launch: the onboarding is gone and a tap on the splash goes on to my_robot.
        FirstTime(null);
        o = Run("load 0", "frames 2", "print Canvas");
        Assert.DoesNotContain("Onboarding", o);
        Assert.Contains("TapArea", o);
        o = Run("tap TapArea", "frames 2", "print Splash");
        Assert.Contains("no object Splash", o);
        // This leaves the cached answer at true, the value SplashWidgets sets before loading the
        // splash.
        FirstTime(true);
    }

    [Fact]
    public void SplashWidgets()
    {
        FirstTime(true);
        var o = Run("screen 1920 1080 160", "load 0", "frames 40", "print FPS", "print Store", "print Subtitle");
        Assert.Contains("FPS text=\"60\"", o);
        Assert.Contains("Store text=\"Google Play\"", o);
        Assert.DoesNotContain("Subtitle (inactive)", o);
        // At 800 x 480 the splash shows its small-screen notice and hides the subtitle.
        o = Run("screen 800 480 320", "load 0", "frames 2", "print Subtitle");
        Assert.Contains("small screen", o);
        Assert.Contains("Subtitle (inactive)", o);
        // Restores a 1080 x 1920 screen so later tests don't run at the small size.
        Run("screen 1080 1920 420");
    }

    [Fact]
    public void ConnectionWidgets()
    {
        Fresh();
        var o = Run("load connection", "frames 5", "print List");
        Assert.Contains("text=\"Robo\"", o);
        Assert.Contains("ConnectionButton(Clone) (inactive)", o);
        o = Run("tap ShowAll", "frames 65", "print ShowAll", "print List");
        Assert.Contains("Label text=\"Show all devices\" color=#FFFFFFFF", o);
        Assert.Contains("text=\"Headphones\"", o);
        // The text is cut at the List print so the ShowAll lines are skipped; after Show all, no
        // entry is inactive except the list's spinner.
        Assert.DoesNotContain("(inactive)", o.Substring(o.IndexOf("List")).Replace("Spinner (inactive)", ""));
        // A strength of -60 gives the signal2 sprite, and the typed SSID becomes the network's
        // name.
        o = Run("tap OpenWiFi", "frames 2", "type WiFiSettings/SSID Garden", "call Network Network SetStrength -60", "print Network");
        Assert.Contains("Name text=\"Garden\"", o);
        Assert.Contains("sprite=signal2", o);
        Assert.Contains("Advanced height=0", Run("tap AdvancedHeader", "frames 30", "print WiFiSettings/Advanced"));
    }

    [Fact]
    public void CarouselAndColourWheel()
    {
        Fresh();
        var o = Run("load connection", "frames 2", "tap OpenUSB", "frames 2", "tap USBUpdate/Main/Next", "frames 40", "print Steps");
        Assert.Contains("Left (inactive)", o);
        // Dragging the steps 300 px left moves to step 2; both arrows are then filled and the
        // Content line carries no attributes.
        o = Run("drag Steps by -300 0", "frames 60", "print Copy");
        Assert.Contains("Step text=\"Step 2\"", o);
        Assert.Contains("    Content\n", o.Replace("\r", ""));
        Assert.Contains("    Left fill", o);
        Assert.Contains("    Right fill", o);
        Assert.Contains("Bar fill=1.00 color=#FFFFFF00", o);
        o = Run("tap OpenTest", "frames 2", "drag Wheel/Handle by 100 0", "print FactoryTest/Swatch");
        Assert.Contains("Swatch fill=1.00 color=#80FF00FF", o);
    }

    [Fact]
    public void OlderUpdateScreens()
    {
        // Wi-Fi update of an old board: the robot asks for a network, downloads, installs on the charger.
        Connected("robot firmware 1.4.0", "robot available 1.5.0", "robot battery 80 2", "robot network HomeNet secret");
        var o = Run("tap OpenUpdate", "frames 2", "print UpdateDialog/Power/Ok");
        Assert.Contains("interactable=True", o);
        // More than 30 s at the password: the robot's button is forgotten, the reconnection stays.
        o = Run("tap UpdateDialog/Power/Ok", "frames 1850", "print UpdateDialog/WiFi");
        Assert.Contains("input=\"HomeNet\"", o);
        o = Run("type UpdateDialog/WiFi/Password secret", "tap UpdateDialog/WiFi/Connect", "frames 70", "print UpdateDialog/Update");
        // The fill of 0.20 matches 0.2 of the 1.0 MB downloaded.
        Assert.Contains("Downloading the update (0.2/1.0MB)", o);
        Assert.Contains("Fill fill=0.20", o);
        // The progress bar's sprite from one half of its texture: UVs in the texture's 0-1 space.
        var bar = Find("UpdateDialog/Update/Progress/Bar").GetComponent<SlicedSprite>();
        // The rect starts at x 32 of a 64 px wide texture, so its UVs run from 32 / 64 = 0.5 to 64
        // / 64 = 1 across and from 0 to 1 up the full 32 px height.
        bar.sprite = Sprite.Create(new Texture2D(64, 32), new Rect(32, 0, 32, 32), Vector2.zero);
        bar.fillB = 1;
        Canvas.ForceUpdateCanvases();
        // ForceUpdateCanvases rebuilds the mesh, and the private vertices list of its VertexHelper
        // is read back by reflection: one quad, counterclockwise from bottom-left.
        var quad = (List<UIVertex>)typeof(VertexHelper).GetField("vertices", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bar.vertexHelper);
        Assert.Equal(new[] { new Vector2(0.5f, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0.5f, 1) }, quad.Select(v => v.uv0));
        o = Run("frames 400", "print UpdateDialog/Update/Message", "outputs");
        Assert.Contains("Update successfully installed!", o);
        Assert.Contains("firmware 1.5.0", o);

        // Cancelled while it waits for the charger: plugging it in later installs nothing.
        o = Run("robot available 1.6.0", "tap OpenUpdate", "frames 2", "tap UpdateDialog/Power/Ok", "frames 40", "robot battery 80 0", "frames 120", "print UpdateDialog/Update/Message");
        Assert.Contains("has been unplugged", o);
        // After Cancel, putting the charger back and waiting 400 frames leaves the firmware at
        // 1.5.0.
        Assert.Contains("firmware 1.5.0", Run("tap UpdateDialog/Update/Cancel", "robot battery 80 2", "frames 400", "outputs"));

        // USB update: mount, copy page, unmount, and the finish page once the robot is back.
        Run("robot firmware 1.5.0", "robot available 1.6.0", "tap OpenUSB", "frames 2", "tap USBUpdate/Main/Mount", "tap USBUpdate/Main/Next", "frames 40");
        o = Run("print USBUpdate", "outputs");
        Assert.Contains("usb: mounted", o);
        // Main being inactive shows that Next moved on to the copy page.
        Assert.Contains("  Main (inactive)", o);
        o = Run("tap USBUpdate/Copy/Unmount", "frames 600", "print USBUpdate/Finish", "outputs");
        Assert.Contains("usb: unmounted", o);
        Assert.Contains("Your Robo is now up to date!", o);
        Assert.Contains("firmware 1.6.0", o);
    }

    [Fact]
    public void ConfigWindowSlidesAndCalls()
    {
        Connected();
        var o = Run("tap OpenConfig", "frames 40", "print Config", "print TapToHide");
        Assert.Contains("Config at=0,300", o);
        Assert.DoesNotContain("TapToHide (inactive)", o);
        o = Run("tap Config/USB", "frames 2", "print Config/USB", "outputs");
        Assert.Contains("USB fill=1.00 color=#00FF00FF", o);
        Assert.Contains("usb: mounted", o);
        o = Run("tap Config/Bug");
        // Bug opens a mail link whose subject is BUG REPORT, which shows up in Run's output.
        Assert.Contains("mailto:bugs@toyrobot.example?subject=BUG%20REPORT", o);
        // Update sends command 3 with data 01-01; TapToHide then closes the window, so Config
        // prints no position and TapToHide is inactive.
        o = Run("tap Config/Update", "tap TapToHide", "frames 40", "print Config", "print TapToHide");
        Assert.Contains("Sending command: 3 data: 01-01", o);
        Assert.DoesNotContain("Config at=", o);
        Assert.Contains("TapToHide (inactive)", o);
    }

    [Fact]
    public void RobotWiFiSettings()
    {
        Connected("wifi HomeNet", "robot network HomeNet secret");
        var o = Run("tap OpenWiFi", "frames 2", "type WiFiSettings/Advanced/Password secret", "tap WiFiSettings/Send", "tap WiFiSettings/Toggle", "frames 5", "print WiFiSettings/Status");
        Assert.Contains("text=\"connecting\"", o);
        // After 40 frames, Refresh and the robot's wifi online message turn the status to
        // connected, with online as the detail.
        o = Run("frames 40", "tap WiFiSettings/Refresh", "robot send wifi online", "frames 5", "print WiFiSettings");
        Assert.Contains("SSID fill=1.00 color=#FFFFFFFF input=\"HomeNet\"", o);
        Assert.Contains("Status text=\"connected\"", o);
        Assert.Contains("Detail text=\"online\"", o);
    }

    [Fact]
    public void FactoryTest()
    {
        Connected("robot firmware 2.1.0", "robot available 2.2.0", "wifi HomeNet");
        var o = Run("tap OpenTest", "frames 5", "print FactoryTest/Charging/Done");
        Assert.Contains("interactable=False", o);
        o = Run("robot battery 80 2", "frames 5", "print FactoryTest/Charging/Done");
        Assert.Contains("interactable=True", o);
        // The upload is refused until the robot is asked for it.
        o = Run("tap FactoryTest/Charging/Done", "wait 2000", "frames 120", "outputs");
        Assert.Contains("firmware 2.1.0", o);
        o = Run("tap FactoryTest/OTA/WiFiSettings", "wifi ROBO-OTA", "focus true", "print FactoryTest/OTA");
        Assert.Contains("更新 - updating", o);
        o = Run("frames 2");
        // Alternates short waits and single frames, up to 1000 rounds, until the upload reports
        // completion, keeping all output so the later assertions see it.
        for (int i = 0; i < 1000 && !o.Contains("Put upload complete!"); i++)
            o += Run("wait 10", "frames 1");
        o += Run("frames 400", "print FactoryTest/OTA", "outputs");
        Assert.Contains("Put upload complete!", o);
        Assert.Contains("更新成功 - update successful", o);
        Assert.Contains("upload: 1024 bytes", o);
        Assert.DoesNotContain("LongTest (inactive)", o);
        // LongTest starts a 100 minute test, drops the link and hides the factory test screen.
        o = Run("tap FactoryTest/OTA/LongTest", "frames 2", "outputs", "print FactoryTest");
        Assert.Contains("long test: 100 min", o);
        Assert.Contains("link disconnected", o);
        Assert.Contains("FactoryTest (inactive)", o);
    }
}
