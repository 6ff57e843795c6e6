/*
 * Builds the connection scene under one canvas and connects components to each other through their
 * fields and button listeners. It makes the device list with its ConnectionManager and a
 * ConnectionButton template. A menu bar opens four dialogs, each built by its own method that
 * creates the objects, fills the component's references and points buttons at that component's
 * methods. There is also a slide-up settings panel with an overlay that hides it, and a bug report
 * object. Shared.Reconnection is added last, and the canvas is activated only after everything is
 * in place.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Build index 3, "connection": the device list and the older update, Wi-Fi and factory test screens.
public static class ConnectionScene
{
    public static void Build()
    {
        var canvas = Kit.Canvas();

        // Device list.
        var connection = Kit.Obj(canvas, "Connection", 600, 800);
        Kit.Image(connection);
        // layout, spinner and buttonPrefab are filled in below from objects built here. layout is
        // the list, which has the vertical layout group.
        var manager = connection.AddComponent<ConnectionManager>();
        var list = Kit.Obj(connection, "List", 600, 700);
        list.AddComponent<VerticalLayoutGroup>();
        list.AddComponent<LayoutRefresher>();
        manager.layout = list.transform;
        manager.spinner = Kit.Image(connection, "Spinner", 50, 50).gameObject;
        // The toggle starts off and passes its value to ShowAllDevices. The label starts gray to
        // match ToggleGraphicColor's off colour, and turns white when the toggle is on.
        var showAll = Kit.Toggle(connection, "ShowAll", false, manager.ShowAllDevices);
        var label = Kit.Text(showAll.gameObject, "Label", "Show all devices");
        var tgc = showAll.gameObject.AddComponent<ToggleGraphicColor>();
        tgc.target = label;
        tgc.off = Color.gray;
        tgc.on = Color.white;
        label.color = Color.gray;

        // The ConnectionButton template handed to the manager as buttonPrefab. Its button calls
        // Connect on its own ConnectionButton, and its spinner starts hidden.
        var prefab = Kit.Prefab("ConnectionButton", 600, 80);
        prefab.AddComponent<LayoutElement>();
        var cb = prefab.AddComponent<ConnectionButton>();
        cb.button = Kit.Button(prefab, "Button", cb.Connect, "").gameObject;
        cb.spinner = Kit.Image(prefab, "Spinner", 50, 50).gameObject;
        cb.spinner.SetActive(false);
        manager.buttonPrefab = cb;

        // Buttons opening the screens.
        var menu = Kit.Obj(canvas, "Menu", 1000, 80);
        menu.AddComponent<HorizontalLayoutGroup>();
        // The dialogs are built before the menu buttons because the Update button binds
        // dialog.Launch as a method group, which needs the dialog to exist. The other three
        // buttons only activate their dialog roots.
        var usb = BuildUsb(canvas);
        var dialog = BuildUpdateDialog(canvas);
        var wifi = BuildWiFi(canvas);
        var test = BuildTest(canvas);
        Kit.Button(menu, "OpenUpdate", dialog.Launch, "Update");
        Kit.Button(menu, "OpenUSB", () => usb.SetActive(true), "USB");
        Kit.Button(menu, "OpenWiFi", () => wifi.SetActive(true), "WiFi");
        Kit.Button(menu, "OpenTest", () => test.SetActive(true), "Test");

        // The slide-up settings panel, its tap-to-hide overlay and the bug report it calls.
        var hide = Kit.Fill(canvas, "TapToHide");
        hide.AddComponent<EmptyGraphic>();
        var config = Kit.Obj(canvas, "Config", 0, 300);
        var rt = config.GetComponent<RectTransform>();
        // Anchored along the bottom edge with its pivot at its top. At zero position the
        // full-width, 300-high panel sits just below the screen.
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = new Vector2(1, 0);
        rt.pivot = new Vector2(0.5f, 1);
        Kit.Image(config);
        var cw = config.AddComponent<ConfigWindow>();
        cw.tapToHide = hide;
        hide.AddComponent<Button>().onClick.AddListener(() => cw.Show(false));
        hide.SetActive(false);
        Kit.Button(config, "Update", cw.UpdateCommand, "Update");
        var mount = Kit.Button(config, "USB", cw.ToggleMountCommand, "USB");
        // The USB button's image is kept as cw.usb and starts gray.
        cw.usb = mount.GetComponent<Image>();
        cw.usb.color = Color.gray;
        Kit.Button(config, "Bug", cw.BugReport, "Report a bug");
        var open = Kit.Button(menu, "OpenConfig", () => cw.Show(true), "Settings");
        // Gives the settings button a preferred width of 160 in the menu's horizontal layout, plus
        // a LayoutElementScaler.
        open.gameObject.AddComponent<LayoutElement>().preferredWidth = 160;
        open.gameObject.AddComponent<LayoutElementScaler>();
        // The object the Bug button's cw.BugReport works with.
        Kit.Obj(canvas, "BugReport").AddComponent<BugReport>();
        // Reconnects after the older dialog's install, as the dialog's text promises.
        Shared.Reconnection(canvas);

        canvas.SetActive(true);
    }

    static GameObject Page(GameObject parent, string name, string text)
    {
        // A full-size page with a CanvasGroup and one Text, left inactive until something shows
        // it.
        var page = Kit.Fill(parent, name);
        page.AddComponent<CanvasGroup>();
        Kit.Text(page, "Text", text);
        page.SetActive(false);
        return page;
    }

    static GameObject BuildUsb(GameObject canvas)
    {
        // Main is the flow's first page. Next pushes Copy, Back pops it, and Done on Finish pops
        // every page.
        var go = Kit.Obj(canvas, "USBUpdate", 800, 600, false);
        Kit.Image(go);
        var usb = go.AddComponent<FirmwareUSBUpdate>();
        var flow = go.AddComponent<FlowLayout>();
        usb.flow = flow;
        var main = Page(go, "Main", "Connect your robot to the charger and mount its drive.");
        var copy = Page(go, "Copy", "Copy the update to the drive, then unmount it.");
        var finish = Page(go, "Finish", "");
        flow.main = main.GetComponent<RectTransform>();
        usb.finish = finish.GetComponent<RectTransform>();
        // The true flag searches inactive children too, which is needed because Page leaves Finish
        // inactive.
        usb.finishText = finish.GetComponentInChildren<Text>(true);
        usb.mount = Kit.Button(main, "Mount", usb.Mount, "Mount");
        Kit.Button(main, "Next", () => flow.Push(copy.GetComponent<RectTransform>()), "Next");
        Steps(copy);
        var movie = Kit.Obj(copy, "Movie", 300, 200);
        movie.AddComponent<RawImage>();
        movie.AddComponent<MovieTest>();
        Kit.Button(copy, "Unmount", usb.Unmount, "Unmount");
        Kit.Button(copy, "Back", flow.Pop, "Back");
        Kit.Button(finish, "Done", flow.PopAll, "Done");
        Kit.Button(go, "Close", () => go.SetActive(false), "X");
        return go;
    }

    // The copy steps as a swiped carousel that snaps to a step, with arrows and a fading bar.
    static void Steps(GameObject page)
    {
        // Three 400-wide steps sit in a 1200-wide content at x -400, 0 and 400. Moving the content
        // to x 400 puts step 1 at the centre of the 400-wide viewport.
        var go = Kit.Obj(page, "Steps", 400, 300);
        var content = Kit.Obj(go, "Content", 1200, 300);
        content.AddComponent<HorizontalLayoutGroup>();
        for (int i = 0; i < 3; i++)
            Kit.Image(content, "Step" + (i + 1), 400, 300).transform.localPosition = new Vector3(-400 + 400 * i, 0, 0);
        content.transform.localPosition = new Vector3(400, 0, 0);
        var rect = go.AddComponent<ScrollRect>();
        rect.content = content.GetComponent<RectTransform>();
        rect.viewport = go.GetComponent<RectTransform>();
        // Only horizontal scrolling, so swipes change the step.
        rect.vertical = false;
        var snap = go.AddComponent<ScrollSnap>();
        var label = Kit.Text(page, "Step", "Step 1");
        // The snap index counts from 0, so index 2 shows "Step 3".
        snap.onIndexChanged.AddListener(i => label.text = "Step " + (i + 1));
        var arrows = go.AddComponent<GroupsScroll>();
        arrows.left = Kit.Image(go, "Left", 40, 40);
        arrows.right = Kit.Image(go, "Right", 40, 40);
        arrows.scrollBar = Kit.Image(go, "Bar", 400, 10);
        // The arrows and bar follow every scroll change, and the bar is hidden once a drag ends.
        rect.onValueChanged.AddListener(arrows.ScrollChanged);
        snap.onDragEnded.AddListener(i => arrows.ShowScroll(false));
    }

    static FirmwareUpdateDialog BuildUpdateDialog(GameObject canvas)
    {
        // Three sub-dialogs under one root: WiFi, Power and Update. Every widget is assigned to a
        // dialog field, and each sub-dialog has a Cancel button that calls d.Cancel.
        var go = Kit.Obj(canvas, "UpdateDialog", 800, 600, false);
        var d = go.AddComponent<FirmwareUpdateDialog>();

        d.wifiDialog = Kit.Obj(go, "WiFi", 800, 600, false);
        d.wifiSSID = Kit.Input(d.wifiDialog, "SSID");
        d.wifiPassword = Kit.Input(d.wifiDialog, "Password");
        d.wifiMessage = Kit.Text(d.wifiDialog, "Message");
        d.wifiSpinner = Kit.Image(d.wifiDialog, "Spinner", 50, 50).gameObject;
        d.wifiConnect = Kit.Button(d.wifiDialog, "Connect", d.WiFiConnect, "Connect");
        Kit.Button(d.wifiDialog, "Cancel", d.Cancel, "Cancel");

        d.powerDialog = Kit.Obj(go, "Power", 800, 600, false);
        Kit.Text(d.powerDialog, "Text", "Plug your robot into the charger to update it.");
        // OK on the power prompt starts the firmware update.
        d.powerOk = Kit.Button(d.powerDialog, "Ok", d.StartFirmwareUpdate, "OK");
        Kit.Button(d.powerDialog, "Cancel", d.Cancel, "Cancel");

        var u = d.updateDialog = Kit.Obj(go, "Update", 800, 600, false);
        d.updateMessage = Kit.Text(u, "Message");
        d.updateCloud = Kit.Image(u, "Cloud").gameObject;
        d.updateDownload = Kit.Image(u, "Download").gameObject;
        d.updateFail = Kit.Image(u, "Fail").gameObject;
        d.updateSuccess = Kit.Image(u, "Success").gameObject;
        d.updateIndicator = Kit.Image(u, "Indicator").gameObject;
        d.updateProgress = Kit.Obj(u, "Progress", 400, 20);
        d.updateFill = Kit.Image(d.updateProgress, "Fill", 400, 20);
        // The fill is a Filled image, presumably for a progress amount, with a sliced bar drawn
        // over it using the Kit.Blank sprite.
        d.updateFill.type = Image.Type.Filled;
        var bar = Kit.Obj(d.updateProgress, "Bar", 400, 20).AddComponent<SlicedSprite>();
        bar.sprite = Kit.Blank;
        d.updateOk = Kit.Button(u, "Ok", d.UpdateOk, "OK");
        d.updateCancel = Kit.Button(u, "Cancel", d.Cancel, "Cancel");
        return d;
    }

    static GameObject BuildWiFi(GameObject canvas)
    {
        var go = Kit.Obj(canvas, "WiFiSettings", 800, 600, false);
        Kit.Image(go);
        var w = go.AddComponent<WiFiDialog>();
        w.ssidField = Kit.Input(go, "SSID");
        // Password field folds away under its header.
        var advanced = Kit.Obj(go, "Advanced", 800, 200);
        // The password row is 200 high in layout. The AdvancedHeader button below calls the
        // DropDown's Toggle.
        advanced.AddComponent<LayoutElement>().preferredHeight = 200;
        var drop = advanced.AddComponent<DropDown>();
        w.passwordField = Kit.Input(advanced, "Password");
        w.wifiStatus = Kit.Text(go, "Status");
        w.detailedStatus = Kit.Text(go, "Detail");
        // Each button calls one WiFiDialog method: switching Wi-Fi, sending the fields, or asking
        // for status.
        Kit.Button(go, "Toggle", w.ToggleWiFi, "WiFi on/off");
        Kit.Button(go, "Send", w.SendInfo, "Send");
        Kit.Button(go, "Refresh", w.RequestStatus, "Status");

        // The network the fields name, with its signal.
        var net = Kit.Obj(go, "Network", 400, 60).AddComponent<Network>();
        net.ssid = Kit.Text(net.gameObject, "Name");
        net.signal = Kit.Image(net.gameObject, "Signal", 40, 40);
        // Four signal sprites, named signal0 to signal3, for the Network display.
        net.levels = new Sprite[4];
        for (int i = 0; i < 4; i++)
            net.levels[i] = Kit.Named("signal" + i);
        // Finishing an edit of the SSID shows that name in the Network entry.
        w.ssidField.onEndEdit.AddListener(net.SetSSID);

        Kit.Button(go, "AdvancedHeader", drop.Toggle, "Advanced");
        Kit.Button(go, "Close", () => go.SetActive(false), "X");
        return go;
    }

    static GameObject BuildTest(GameObject canvas)
    {
        var go = Kit.Obj(canvas, "FactoryTest", 800, 600, false);
        Kit.Image(go);
        var t = go.AddComponent<NewTestScenario>();
        t.chargingScreen = Kit.Obj(go, "Charging", 800, 600);
        Kit.Text(t.chargingScreen, "Text", "Plug the charger in and out.");
        // Done starts non-interactable; GoToOTAScreen moves on to the OTA screen, which starts
        // hidden.
        t.batteryButtonDone = Kit.Button(t.chargingScreen, "Done", t.GoToOTAScreen, "Done");
        t.batteryButtonDone.interactable = false;
        t.otaScreen = Kit.Obj(go, "OTA", 800, 600, false);
        t.otaLabel = Kit.Text(t.otaScreen, "Label");
        // The spinner and the long-test button both start hidden.
        t.spinner = Kit.Image(t.otaScreen, "Spinner", 50, 50).gameObject;
        t.spinner.SetActive(false);
        t.wifiSettingsButton = Kit.Button(t.otaScreen, "WiFiSettings", t.OpenWiFiSettings, "WiFi settings");
        t.longTermTestButton = Kit.Button(t.otaScreen, "LongTest", t.StartLongTermTest, "Long test");
        t.longTermTestButton.gameObject.SetActive(false);

        // A colour to check the LEDs against.
        var wheel = Kit.Image(go, "Wheel", 200, 200).gameObject.AddComponent<ColorWheel>();
        wheel.handle = Kit.Image(wheel.gameObject, "Handle", 20, 20).rectTransform;
        var swatch = Kit.Image(go, "Swatch", 40, 40);
        // Picking a colour on the wheel sets the swatch to it.
        wheel.onValueChanged.AddListener(c => swatch.color = c);
        return go;
    }
}
