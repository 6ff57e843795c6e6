/*
 * Builds the "my_robot" scene in code. It creates an inactive canvas with the shared parts, then
 * three full-screen screens with a navigation bar, then fills the robot, project and workshop
 * screens and a separate firmware update dialog. Each step creates objects and assigns them to
 * fields of the MyRobot, ConnectionManager, ProjectController, RobotWorkshop and NewFirmwareUpdate
 * components. The canvas is activated only at the end, so those components wake with every field
 * already set. EndEditCall adapts a text field's string event to a no-argument event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Build index 1, "my_robot": connection, the robot's state, workshop selection, project cards,
// the firmware update dialog and the bug report, with the shared alerts and charging screen.
public static class MyRobotScene
{
    public static void Build()
    {
        var canvas = Kit.Canvas();
        Shared.Build(canvas);
        var my = canvas.AddComponent<MyRobot>();

        // Navigation between the three screens: robot, workshop, projects.
        string[] screenNames = { "Robot", "Workshop", "Projects" };
        // Index 0 is Robot, 1 is Workshop and 2 is Projects, matching screenNames and the indexes
        // passed to SelectScreen.
        my.screens = new GameObject[3];
        my.navigationButtons = new Button[3];
        for (int i = 0; i < 3; i++)
            my.screens[i] = Kit.Fill(canvas, screenNames[i]);
        my.navigation = Kit.Obj(canvas, "Navigation", 600, 100);
        my.border = Kit.Image(my.navigation, "Border", 100, 100).rectTransform;
        for (int i = 0; i < 3; i++)
        {
            // The for loop shares one i across all iterations, so without this copy every lambda
            // would call SelectScreen(3) after the loop ends.
            int index = i;
            my.navigationButtons[i] = Kit.Button(my.navigation, "Nav" + screenNames[i], () => my.SelectScreen(index));
            // Places the three buttons at x = -200, 0 and 200 inside the 600-wide bar.
            my.navigationButtons[i].transform.localPosition = new Vector3(-200 + 200 * i, 0, 0);
        }

        // Robot must run before the Update button below, because it sets my.connectedScreen, which
        // that button is parented to.
        Robot(my, my.screens[0]);
        Projects(my, my.screens[2]);
        Workshop(my, my.screens[1]);
        my.newFirmwareUpdate = FirmwareUpdate();
        // The lambda reads my.newFirmwareUpdate only when clicked, but the field is already set on
        // the line above.
        Kit.Button(my.connectedScreen, "Update", () => my.newFirmwareUpdate.ShowDialog(true), "Update");

        canvas.SetActive(true);
        // The firmware object is not under the canvas, so activating the canvas does not wake it.
        // It is activated separately, after the main scene is live.
        my.newFirmwareUpdate.gameObject.SetActive(true);
    }

    static void Robot(MyRobot my, GameObject screen)
    {
        // Not connected: the robots found, a connect button each.
        var off = Kit.Fill(screen, "Disconnected");
        my.disconnectedScreen = off;
        var cm = off.AddComponent<ConnectionManager>();
        cm.layout = Kit.Obj(off, "Devices", 600, 600).transform;
        cm.spinner = Kit.Image(off, "Spinner", 60, 60).gameObject;
        var showAll = Kit.Button(off, "ShowAll", null, "Show all");
        // The button calls ShowAllDevices(true) and then hides itself, so it works only once until
        // something shows it again.
        showAll.onClick.AddListener(() => { cm.ShowAllDevices(true); showAll.gameObject.SetActive(false); });
        my.showAllDevices = showAll.gameObject;
        Kit.Button(off, "Skip", my.SkipConnection, "Skip");

        var prefab = Kit.Prefab("ConnectionButton", 400, 80);
        var cb = prefab.AddComponent<ConnectionButton>();
        Kit.Text(prefab, "Name");
        // The Connect button's click goes to the ConnectionButton on the same prefab. The spinner
        // starts hidden.
        cb.button = Kit.Button(prefab, "Connect", cb.Connect, "Connect").gameObject;
        cb.spinner = Kit.Image(prefab, "Spinner", 60, 60).gameObject;
        cb.spinner.SetActive(false);
        cm.buttonPrefab = cb;

        // Connected: name, battery, block count, loudness, versions.
        var on = Kit.Fill(screen, "Connected");
        my.connectedScreen = on;
        my.name = Kit.Input(on, "Name");
        // The edited string is discarded; EndRename takes no argument.
        my.name.onEndEdit.AddListener(s => my.EndRename());
        my.battery = Kit.Image(on, "Battery", 100, 40);
        // Filled lets the battery image be drawn partly through fillAmount.
        my.battery.type = Image.Type.Filled;
        my.blocks = Kit.Text(on, "BlockCount");
        Kit.Button(on, "Disconnect", my.Disconnect, "Disconnect");

        var loudness = Kit.Button(on, "Loudness", my.ToggleLoudness);
        my.loudnessButton = loudness.GetComponent<Image>();
        my.outlineCrossed = Kit.Named("crossed");
        my.loudnessWaves = new GameObject[3];
        for (int i = 0; i < 3; i++)
            my.loudnessWaves[i] = Kit.Image(loudness.gameObject, "Wave" + (i + 1), 20, 20).gameObject;
        my.loudnessBlock = Kit.Obj(on, "LoudnessBlock", 300, 100).transform;
        my.loudnessSlider = Kit.Slider(on, "LoudnessSlider", 0, 10);
        my.loudnessSlider.gameObject.AddComponent<LoudnessSlider>();
        // The slider stays active, so its components wake, but it starts invisible, not
        // interactable and transparent to raycasts.
        var group = my.loudnessSlider.gameObject.AddComponent<CanvasGroup>();
        group.alpha = 0;
        group.interactable = group.blocksRaycasts = false;
        my.loudnessSlider.onValueChanged.AddListener(my.LoudnessChanged);

        Kit.Text(on, "FirmVersion").gameObject.AddComponent<FirmVersionLabel>();
        // Version and AppVersion sit on the screen itself, so they show whether or not a robot is
        // connected.
        Kit.Text(screen, "Version").gameObject.AddComponent<VersionLabel>();
        Kit.Text(screen, "AppVersion").gameObject.AddComponent<AppVersionLabel>();
        var bug = Kit.Button(screen, "BugReport", null, "Report a bug");
        // The BugReport component lives on the button's own object, and its Report method handles
        // the click.
        bug.onClick.AddListener(bug.gameObject.AddComponent<BugReport>().Report);
    }

    static void Projects(MyRobot my, GameObject screen)
    {
        // On the canvas: the workshop's code button and each card look it up among active objects.
        var pc = my.gameObject.AddComponent<ProjectController>();
        pc.container = Kit.Fill(screen, "Container").AddComponent<GridLayoutGroup>();
        var edit = Kit.Button(screen, "Edit", my.ToggleEdit, "Edit");
        // Finds the "Text" child that Kit.Button made from the "Edit" label.
        my.editButton = edit.GetComponentInChildren<Text>();
        Kit.Button(screen, "New", pc.NewProject, "New");

        // A card: the slot stays in the grid, the card itself (its Chaser) follows it.
        var slot = Kit.Prefab("CardSlot", 300, 300);
        var go = Kit.Image(slot, "Card", 300, 300).gameObject;
        go.AddComponent<CanvasGroup>();
        var card = go.AddComponent<Card>();
        // The card chases its slot's RectTransform, so a card moves after its slot when the grid
        // moves the slot.
        go.AddComponent<Chaser>().target = slot.GetComponent<RectTransform>();
        go.AddComponent<Button>().onClick.AddListener(card.LoadProject);
        card.name = Kit.Input(go, "Name");
        // The name field starts read-only.
        card.name.interactable = false;
        // The EndEditCall turns onEndEdit(string) into a no-argument call to EndRenamingProject.
        var end = go.AddComponent<EndEditCall>();
        end.call.AddListener(card.EndRenamingProject);
        card.name.onEndEdit.AddListener(end.Invoke);
        card.date = Kit.Text(go, "Date");
        card.preview = Kit.Add<RawImage>(go, "Preview", 280, 200);
        // An empty array, so the card has no module icons.
        card.modules = new GameObject[0];
        Kit.Button(go, "Rename", card.RenameProject, "Rename");
        card.cross = Kit.Button(go, "Cross", card.DeleteProject, "x").GetComponent<RectTransform>();
        // Scaled to zero, so the delete cross is present and active but not visible until
        // something scales it up.
        card.cross.localScale = Vector3.zero;
        // One slot prefab serves as both the large and the small card.
        pc.cardLargePrefab = pc.cardSmallPrefab = slot;
    }

    static void Workshop(MyRobot my, GameObject screen)
    {
        var w = screen.AddComponent<RobotWorkshop>();
        w.navigation = my.navigation;
        // SelectBuild is given -1 when going back.
        w.backButton = Kit.Button(screen, "Back", () => w.SelectBuild(-1), "Back").gameObject;
        w.codeButton = Kit.Button(screen, "Code", w.StartCode, "Code");
        // The assembly slider runs from 0 to 1 and starts at 1.
        w.slider = Kit.Slider(screen, "Assembly", 0, 1, 1);
        w.slider.onValueChanged.AddListener(w.AssemblyChanged);
        w.caption = Kit.Text(screen, "Caption", "Robo Workshop");
        w.icon = Kit.Image(screen, "Icon").gameObject;
        w.underButton = Kit.Text(screen, "UnderButton");
        w.blocks = Kit.Obj(screen, "Needed", 600, 100);
        foreach (var f in new[] { "motorBlocks", "servoBlocks", "ledBlocks", "matrixBlocks", "irBlocks", "cameraBlocks",
            "buttonBlocks", "lightsensorBlocks", "meteoBlocks", "ultrasonicBlocks", "motionBlocks", "connectorBlock",
            "connectorFlat", "connectorLego", "wheelLarge", "wheelSmall" })
        {
            // The object name is the field name with its first letter raised, for example
            // "motorBlocks" becomes "MotorBlocks". Kit.Set throws if RobotWorkshop lacks any of
            // these fields.
            var block = Kit.Image(w.blocks, char.ToUpper(f[0]) + f.Substring(1), 60, 60).gameObject;
            Kit.Text(block);
            Kit.Set(w, f, block);
        }
        // These four start hidden.
        foreach (var go in new[] { w.backButton, w.codeButton.gameObject, w.slider.gameObject, w.blocks })
            go.SetActive(false);

        string[] titles = { "Buggy", "Rover", "Crawler" };
        w.builds = new WorkshopBuild[3];
        for (int i = 0; i < 3; i++)
        {
            var go = Kit.Obj(screen, "Build" + i, 400, 400);
            // Puts the builds at x = -450, 0 and 450.
            go.transform.localPosition = new Vector3(-450 + 450 * i, 0, 0);
            var b = go.AddComponent<WorkshopBuild>();
            b.model = Kit.Obj(go, "Model", 300, 300).transform;
            b.shadow = Kit.Image(go, "Shadow", 300, 60).rectTransform;
            b.title = Kit.Text(go, "Title", titles[i]);
            b.checkmarks = Kit.Obj(go, "Checkmarks", 400, 400, false);
            b.connectorBlock = 2;
            // Builds 0 and 1 get two large wheels; build 2 gets two small ones. Every build gets
            // two connector blocks.
            b.wheelLarge = i == 2 ? 0 : 2;
            b.wheelSmall = i == 2 ? 2 : 0;
            // Build 0 has LedRgb index 0 and Motor index 0. Builds 1 and 2 have Motor 0, Motor 1
            // and LedRgb 0.
            var parts = i == 0 ? new[] { ModuleType.LedRgb, ModuleType.Motor } : new[] { ModuleType.Motor, ModuleType.Motor, ModuleType.LedRgb };
            var indexes = i == 0 ? new[] { 0, 0 } : new[] { 0, 1, 0 };
            for (int p = 0; p < parts.Length; p++)
            {
                var rp = Kit.Obj(b.model.gameObject, "Part" + p, 80, 80).AddComponent<RobotPart>();
                rp.type = parts[p];
                rp.index = indexes[p];
                // The assembly offset rises by 100 per part: 100, 200 and 300 on y for a
                // three-part build.
                rp.assembly = new Vector3(0, 100 * (p + 1), 0);
                rp.checkmark = Kit.Image(b.checkmarks, "Check" + p, 30, 30).gameObject;
                rp.checkmark.SetActive(false);
            }
            w.builds[i] = b;
        }
    }

    /// <summary>
    /// Makes a button whose label text equals its object name.
    /// </summary>
    static Button Btn(GameObject parent, string name, UnityAction action)
    {
        return Kit.Button(parent, name, action, name);
    }

    // The update dialog on its own canvas; the script sits on an object beside it. Returned inactive.
    static NewFirmwareUpdate FirmwareUpdate()
    {
        var canvas = Kit.Canvas("UpdateCanvas");
        var go = new GameObject("FirmwareUpdate", typeof(RectTransform));
        // Kept inactive so NewFirmwareUpdate does not wake before its fields are set. Build
        // activates it.
        go.SetActive(false);
        var u = go.AddComponent<NewFirmwareUpdate>();
        u.canvas = canvas.GetComponent<Canvas>();
        u.updateScreen = Screens(canvas, "Update", 5);
        u.usbScreen = Screens(canvas, "Usb", 2);
        u.wifiScreen = Screens(canvas, "WiFi", 5);

        var s = u.updateScreen[0];
        u.mainLabel = Kit.Text(s, "Label", "A new firmware is available.");
        u.wifiUpdateButton = Btn(s, "WiFiUpdate", u.GoToWiFiPowerSource);
        // The USB path opens at its first screen, the power check.
        u.usbUpdateButton = Btn(s, "UsbUpdate", () => u.ShowScreen(u.usbScreen[0]));
        u.backButton = Btn(s, "UpdateBack", u.HideDialog).gameObject;
        u.skipButton = Btn(s, "Skip", u.HideDialog).gameObject;
        // The two help buttons have no click action.
        u.oldHelpButton = Btn(s, "OldHelp", null).gameObject;
        u.newHelpButton = Btn(s, "NewHelp", null).gameObject;
        s = u.updateScreen[2];
        Kit.Text(s, "Label", "Installing the update.");
        u.wifiProgress = Kit.Image(s, "Progress", 200, 200);
        u.wifiProgress.type = Image.Type.Filled;
        u.wifiDot = Kit.Image(s, "Dot", 20, 20);
        Kit.Text(u.updateScreen[3], "Label", "Update done.");
        Btn(u.updateScreen[3], "Done", u.HideDialog);
        Kit.Text(u.updateScreen[4], "Label", "Update failed.");
        Btn(u.updateScreen[4], "TryAgain", u.TryAgain);
        Btn(u.updateScreen[4], "Close", u.HideDialog);

        // USB: power check, then the pages telling how to copy the file, then the update.
        u.usbPowerSourceButton = Btn(u.usbScreen[0], "UsbPower", () => { u.Mount(); u.ShowScreen(u.usbScreen[1]); });
        var pagesGo = Kit.Obj(u.usbScreen[1], "Pages", 600, 400);
        u.usbPages = pagesGo.AddComponent<Pages>();
        u.usbPages.pages = new RectTransform[3];
        for (int i = 0; i < 3; i++)
            u.usbPages.pages[i] = Kit.Text(pagesGo, "Page" + i, "Step " + (i + 1)).rectTransform;
        u.usbPages.dot = Kit.Blank;
        u.usbPages.indicatorContainer = Kit.Obj(pagesGo, "Dots", 200, 20).GetComponent<RectTransform>();
        // A new event is assigned before UsbPageChanged is added to it.
        u.usbPages.onPageChanged = new Pages.PageChangedEvent();
        u.usbPages.onPageChanged.AddListener(u.UsbPageChanged);
        // Calls Unmount and then jumps to the install screen, updateScreen[2].
        u.usbStartUpdateButton = Btn(u.usbScreen[1], "StartUpdate", () => { u.Unmount(); u.ShowScreen(u.updateScreen[2]); });

        // Wi-Fi: power check, the robot's network, the download; the new board uploads instead.
        s = u.wifiScreen[0];
        u.wifiSSID = Kit.Input(s, "SSID");
        u.wifiPassword = Kit.Input(s, "Password");
        u.wifiMessage = Kit.Text(s, "Message");
        u.wifiSpinner = Kit.Image(s, "Spinner", 60, 60).gameObject;
        u.wifiConnect = Btn(s, "Connect", u.WiFiConnect);
        Btn(s, "WiFiBack", u.BackFromWiFiScreen);
        u.wifiPowerSourceButton = Btn(u.wifiScreen[1], "Power", u.NextToWiFiScreen);
        // This is the Text child of the power button on Wi-Fi screen 1.
        u.wifiNextPluginButton = u.wifiPowerSourceButton.GetComponentInChildren<Text>();
        u.wifiDownloadMessage = Kit.Text(u.wifiScreen[2], "DownloadMessage");
        u.wifiDownloadSlider = Kit.Slider(u.wifiScreen[2], "DownloadSlider");
        Kit.Text(u.wifiScreen[3], "Label", "Join the robot's Wi-Fi network.");
        Btn(u.wifiScreen[3], "OpenSettings", u.OpenWiFiSettings);
        Btn(u.wifiScreen[3], "OtaBack", u.BackFromWiFi4Screen);
        u.wifiPowerSourceButton2 = Btn(u.wifiScreen[4], "Power2", u.NextToWiFiScreen);
        // Empty arrays, so no top or bottom transforms are given.
        u.topTransforms = new RectTransform[0];
        u.bottomTransforms = new RectTransform[0];
        return u;
    }

    static GameObject[] Screens(GameObject canvas, string name, int n)
    {
        var list = new GameObject[n];
        for (int i = 0; i < n; i++)
            list[i] = Kit.Fill(canvas, name + i);
        // For "Update", the first screen stays active and screens 1 to n-1 are hidden. Every other
        // group starts fully hidden, for example both Usb screens.
        for (int i = name == "Update" ? 1 : 0; i < n; i++)
            list[i].SetActive(false);
        return list;
    }
}

// A no-argument handler called from a text field's end of edit (a scene's persistent call can drop
// the argument; a listener added in code cannot, and a lambda would not follow Instantiate).
public class EndEditCall : MonoBehaviour
{
    /// <summary>
    /// Created in the field initializer, so listeners can be added right after AddComponent.
    /// </summary>
    public UnityEvent call = new UnityEvent();

    public void Invoke(string text)
    {
        // Drops the text and raises the no-argument event.
        call.Invoke();
    }
}
