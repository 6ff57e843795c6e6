/*
 * Builds the panel editor scene: Shared.Build, a Controller on the canvas, the palette, the
 * workspace and grid, the top bar, message and save windows, a preview camera and hints. It then
 * makes one prefab per block type, and each palette entry's ComponentCreator points at one of
 * them. Small helpers share the work. Block makes the common root sized in 196-unit cells; Slider,
 * Filled, Drive and Level add parts; Entry and Element make palette and list items. Block prefabs
 * are made before the entries that hold them, and the settings popup is made before Joystick and
 * Tilt take it. Relay lets a settings row call a handler with its motor index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Build index 2, "test": the panel editor. The palette (Menu) on the right, the grid, the top bar
// (back, play/stop, menu toggle, link state), the sounds and IR lists, a block prefab per control.
public static class EditorScene
{
    /// <summary>
    /// Side of one grid cell in units: a 1×2 block is 196 wide and 392 high.
    /// </summary>
    const float Cell = 196;

    public static void Build()
    {
        var canvas = Kit.Canvas();
        Shared.Build(canvas);
        var controller = canvas.AddComponent<Controller>();

        // The palette; Menu starts before Workspace, so a loaded layout finds its entries.
        var menuGo = Kit.Obj(canvas, "Menu", 300, 0);
        var mrt = menuGo.GetComponent<RectTransform>();
        // Stretched over the full height at the right edge, with its pivot on its own left side.
        // At zero position the 300-wide palette lies just past the canvas's right edge.
        mrt.anchorMin = new Vector2(1, 0);
        mrt.anchorMax = Vector2.one;
        mrt.pivot = new Vector2(0, 0.5f);
        Kit.Image(menuGo);
        var scroll = menuGo.AddComponent<ScrollRect>();
        var content = Kit.Fill(menuGo, "Content");
        content.AddComponent<VerticalLayoutGroup>();
        scroll.content = content.GetComponent<RectTransform>();
        scroll.horizontal = false;
        var menu = menuGo.AddComponent<Menu>();
        menu.content = content.transform;
        // The controller gets the palette's RectTransform.
        controller.menu = mrt;

        var ws = Kit.Fill(canvas, "Workspace");
        var gridGo = Kit.Fill(ws, "Grid");
        // The grid is pivoted at its left middle and tinted white at 10% alpha.
        gridGo.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
        Kit.Image(gridGo).color = new Color(1, 1, 1, 0.1f);
        var grid = gridGo.AddComponent<Grid>();
        // The highlight starts hidden.
        grid.highlight = Kit.Image(gridGo, "Highlight").rectTransform;
        grid.highlight.gameObject.SetActive(false);
        var workspace = ws.AddComponent<Workspace>();
        controller.workspace = ws.GetComponent<RectTransform>();
        controller.grid = gridGo.GetComponent<RectTransform>();

        // Top bar.
        var bar = Kit.Obj(canvas, "Bar", 1000, 120);
        var brt = bar.GetComponent<RectTransform>();
        // Anchored and pivoted at the top centre.
        brt.anchorMin = brt.anchorMax = brt.pivot = new Vector2(0.5f, 1);
        Kit.Button(bar, "Back", workspace.Exit, "Back");
        var play = Kit.Button(bar, "Play", controller.Play, "Play");
        // Play starts disabled. The grid and the controller both hold it as playButton, and Stop
        // starts hidden.
        play.interactable = false;
        controller.playButton = grid.playButton = play.gameObject;
        controller.stopButton = Kit.Button(bar, "Stop", controller.Stop, "Stop").gameObject;
        controller.stopButton.SetActive(false);
        var add = Kit.Button(bar, "Add", controller.ToggleMenu);
        controller.addButton = add.gameObject;
        controller.addText = Kit.Text(add.gameObject, "AddText", "Blocks").gameObject;
        controller.addImage = Kit.Image(add.gameObject, "AddImage", 40, 40).gameObject;
        var state = Kit.Button(bar, "State", controller.ConnectionScreen, "");
        // The Text found under the state button, whose label is empty here, becomes
        // controller.state.
        controller.state = state.GetComponentInChildren<Text>();
        Kit.Button(bar, "Update", controller.UpdateProcess, "Update");
        Kit.Toggle(bar, "Mount", false, controller.MountUserPartition);
        // Bar children are spaced 150 apart from x -450, in creation order, at y -60 (half the
        // bar's 120 height below its top pivot). Back lands at -450, Play at -300, and so on.
        for (int i = 0; i < bar.transform.childCount; i++)
            bar.transform.GetChild(i).localPosition = new Vector3(-450 + 150 * i, -60, 0);

        // The delete area shows while a block is dragged, at the top left, clear of the palette.
        var del = Kit.Image(canvas, "DeleteArea", 300, 150);
        var drt = del.rectTransform;
        drt.anchorMin = drt.anchorMax = drt.pivot = new Vector2(0, 1);
        // The DeleteArea's highlighted sprite is the one named deleteHighlighted.
        del.gameObject.AddComponent<DeleteArea>().highlighted = Kit.Named("deleteHighlighted");
        del.gameObject.SetActive(false);
        grid.deleteArea = del.gameObject;

        var hint = Kit.Text(canvas, "DragHint", "Drag a block from the menu onto the grid");
        controller.hint = hint.gameObject;
        // The no-empty-space message closes itself with OK and is handed to the controller.
        var full = Kit.Obj(canvas, "NoEmptySpace", 600, 200, false);
        Kit.Image(full);
        Kit.Text(full, "Text", "No empty space");
        Kit.Button(full, "Ok", () => full.SetActive(false), "OK");
        controller.noEmptySpaceMessage = full;

        var save = Kit.Obj(canvas, "SaveWindow", 600, 300, false);
        Kit.Image(save);
        Kit.Text(save, "Text", "Save the changes to this workshop?");
        // Save and Don't save call the workspace's exit variants; Cancel only hides the window.
        Kit.Button(save, "Save", workspace.SaveAndExit, "Save");
        Kit.Button(save, "DontSave", workspace.JustExit, "Don't save");
        Kit.Button(save, "Cancel", () => save.SetActive(false), "Cancel");
        workspace.saveWindow = save;
        // A separate orthographic camera outside the canvas renders into a 320×240 texture with a
        // 24-bit depth buffer. The palette, bar and hint are listed in hideOnPreview.
        var cam = new GameObject("PreviewCamera").AddComponent<Camera>();
        cam.orthographic = true;
        cam.targetTexture = new RenderTexture(320, 240, 24);
        workspace.preview = cam;
        workspace.hideOnPreview = new[] { menuGo, bar, hint.gameObject };

        Kit.Obj(canvas, "Remote").AddComponent<RemotePlugin>();
        var hints = Kit.Obj(canvas, "Hints").AddComponent<HintController>();
        // Hint template: a 300×100 window holding a label, given to the HintController.
        var hp = Kit.Prefab("Hint", 300, 100).AddComponent<Hint>();
        hp.window = Kit.Image(hp.gameObject, "Window", 300, 100).rectTransform;
        hp.label = Kit.Text(hp.window.gameObject, "Label");
        hints.hintPrefab = hp;

        // Block prefabs, each with its palette entry.
        var settings = SettingsPrefab();
        workspace.motorPrefab = Motor();
        workspace.servoPrefab = Servo();
        workspace.ledPrefab = Led();
        workspace.screenPrefab = Matrix();
        workspace.joystickPrefab = Joystick(settings);
        workspace.gyroPrefab = Tilt(settings);
        workspace.playSoundPrefab = Sound("PlaySound", false);
        // The IR block is kept only here, for the IR list's elements.
        var ir = Sound("Ir", true);
        workspace.temperaturePrefab = Sensor<TemperatureComponent>("Temperature", "temperature", ModuleType.Meteo, 1);
        // The temperature text is assigned after Sensor returns, since Sensor only adds the
        // component.
        workspace.temperaturePrefab.GetComponent<TemperatureComponent>().text = Kit.Text(workspace.temperaturePrefab.gameObject, "Text");
        workspace.motionPrefab = Motion();
        workspace.lightPrefab = Level<LightComponent>("Light", "light", ModuleType.Lightsensor);
        workspace.soundPrefab = Level<SoundLevel>("SoundLevel", "sound", ModuleType.Ultrasonic);
        // Set after Level returns, because Level takes no requirement.
        workspace.soundPrefab.requirement = 1;
        workspace.proximityPrefab = Level<Proximity>("Proximity", "proximity", ModuleType.Ultrasonic);
        workspace.buttonPrefab = ButtonBlock();

        // A null parent makes each entry a prefab held by Menu. Every entry is made after the
        // block it creates.
        menu.motorPrefab = Entry(null, "MotorEntry", "Motor", workspace.motorPrefab, ModuleType.Motor);
        menu.servoPrefab = Entry(null, "ServoEntry", "Servo", workspace.servoPrefab, ModuleType.Servo);
        menu.ledPrefab = Entry(null, "LedEntry", "LED", workspace.ledPrefab, ModuleType.LedRgb);
        menu.screenPrefab = Entry(null, "ScreenEntry", "Screen", workspace.screenPrefab, ModuleType.LedMatrix);
        // Menu.RefreshMenu alone shows or hides these two.
        menu.joystickPrefab = Entry(null, "JoystickEntry", "Joystick", workspace.joystickPrefab, ModuleType.None, false);
        menu.gyroPrefab = Entry(null, "TiltEntry", "Tilt", workspace.gyroPrefab, ModuleType.None, false);
        menu.motionPrefab = Entry(null, "MotionEntry", "Motion", workspace.motionPrefab, ModuleType.Motion);
        menu.lightPrefab = Entry(null, "LightEntry", "Light", workspace.lightPrefab, ModuleType.Lightsensor);
        menu.soundPrefab = Entry(null, "SoundEntry", "Sound", workspace.soundPrefab, ModuleType.Ultrasonic);
        menu.proximityPrefab = Entry(null, "ProximityEntry", "Distance", workspace.proximityPrefab, ModuleType.Ultrasonic);
        menu.buttonPrefab = Entry(null, "ButtonEntry", "Button", workspace.buttonPrefab, ModuleType.Button);
        // Menu makes no temperature entries; the scene holds the one meteo block's entry itself.
        Entry(content, "TemperatureEntry", "Temperature", workspace.temperaturePrefab, ModuleType.Meteo);

        // Sounds and IR lists, shown on firmware that has them.
        var lists = Kit.Obj(menuGo, "Lists", 300, 600);
        // The whole lists group is shown or hidden by firmware, and the IR list is also tied to
        // the IR module.
        lists.AddComponent<ModuleVisibleFirmware>();
        var sounds = Kit.Obj(lists, "Sounds", 300, 300).AddComponent<SoundsContainer>();
        // Sound and recording elements both create play-sound blocks; IR elements create the IR
        // block.
        sounds.prefab = Element("SoundElement", workspace.playSoundPrefab);
        // Each list gets a last transform: an empty 10-high SoundsEnd for sounds, the Record
        // button for IR, and the + button for recordings.
        sounds.last = Kit.Obj(sounds.gameObject, "SoundsEnd", 300, 10).transform;
        sounds.elementName = "Sound";
        sounds.icons = new Sprite[0];
        var irsGo = Kit.Obj(lists, "Irs", 300, 300);
        irsGo.AddComponent<ModuleVisible>().type = ModuleType.Ir;
        var irs = irsGo.AddComponent<IrsContainer>();
        irs.prefab = Element("IrElement", ir);
        irs.elementName = "IR";
        irs.icons = new Sprite[0];
        irs.record = Kit.Button(irsGo, "Record", irs.RecordIr, "Record");
        irs.last = irs.record.transform;
        var rec = Kit.Obj(lists, "Recordings", 300, 200).AddComponent<AddElement>();
        rec.prefab = Element("RecordingElement", workspace.playSoundPrefab);
        rec.elementName = "Recording";
        rec.lastElement = Kit.Button(rec.gameObject, "AddRecording", rec.AddNewElement, "+").transform;
        Kit.Toggle(lists, "EditLists", false, on =>
        {
            // Only the first ElementRemover found is changed, and inactive ones are skipped. If
            // none exists, the toggle does nothing.
            var r = lists.GetComponentInChildren<ElementRemover>();
            if (r != null)
                r.ShowCrosses(on);
        });

        canvas.SetActive(true);
        // The first hint, pointing at the Add button, appears only when there is no current
        // project and WorkshopSelector.current is negative.
        if (Project.current == null && WorkshopSelector.current < 0)
            hints.AddHint("Tap to show or hide the blocks", 300, 100, 1, 1, Vector2.zero, add.GetComponent<RectTransform>());
    }

    // A palette entry: pressing or dragging it makes a block (ComponentCreator); shown while the
    // robot has the module (ModuleVisible). A prefab unless a parent is given.
    static Transform Entry(GameObject parent, string name, string label, RoboComponent block, ModuleType type, bool visible = true)
    {
        // Each entry is 200×200, with a Button over its own image and PassDrag. Its
        // ComponentCreator shows the label as its number text, and its icon starts hidden with an
        // empty icon list.
        var go = parent == null ? Kit.Prefab(name, 200, 200) : Kit.Obj(parent, name, 200, 200);
        go.AddComponent<Button>().targetGraphic = Kit.Image(go);
        var c = go.AddComponent<ComponentCreator>();
        c.prefab = block;
        c.number = Kit.Text(go, "Text", label);
        c.icon = Kit.Image(go, "Icon", 80, 80);
        c.icon.gameObject.SetActive(false);
        c.icons = new Sprite[0];
        go.AddComponent<PassDrag>();
        if (visible)
            go.AddComponent<ModuleVisible>().type = type;
        return go.transform;
    }

    // A list element for ElementContainer: "Text" and "Icon" beside the entry that makes the block.
    static Transform Element(string name, RoboComponent block)
    {
        // The root holds a Text and a hidden Icon. The Entry child creates the block and carries
        // the ElementRemover for the whole element.
        var root = Kit.Prefab(name, 280, 100);
        Kit.Text(root, "Text");
        Kit.Image(root, "Icon", 60, 60).gameObject.SetActive(false);
        var go = Kit.Image(root, "Entry", 100, 100).gameObject;
        go.AddComponent<Button>();
        var c = go.AddComponent<ComponentCreator>();
        c.prefab = block;
        c.icons = new Sprite[0];
        go.AddComponent<PassDrag>();
        var r = go.AddComponent<ElementRemover>();
        r.element = root.GetComponent<RectTransform>();
        var cross = Kit.Button(go, "Cross", r.RemoveElement, "x");
        r.cross = cross.GetComponent<RectTransform>();
        // The cross starts at zero scale, so it is invisible until it is shown.
        r.cross.localScale = Vector3.zero;
        return root.transform;
    }

    // A block: RoboComponent, ControlData of the given kind with Workspace's type name, w×h cells.
    static RoboComponent Block(string name, string type, ModuleType module, int w, int h, System.Type data = null)
    {
        // Sized in cells, so a 2×2 block is 392 square. data picks a ControlData subclass such as
        // MotorData or DriveData and must derive from ControlData for the cast to succeed; plain
        // ControlData is used when it is omitted.
        var go = Kit.Prefab(name, w * Cell, h * Cell);
        Kit.Image(go);
        var rc = go.AddComponent<RoboComponent>();
        rc.type = module;
        rc.width = w;
        rc.height = h;
        ((ControlData)go.AddComponent(data ?? typeof(ControlData))).type = type;
        return rc;
    }

    static Image Filled(GameObject parent, string name)
    {
        // A 40×150 Filled image, used for motor and level indicators.
        var i = Kit.Image(parent, name, 40, 150);
        i.type = Image.Type.Filled;
        return i;
    }

    static RoboSlider Slider(GameObject parent, string name, float min, float max, bool vertical)
    {
        // A vertical slider is 60×300 and a horizontal one 300×60. The 60×60 handle sits on a
        // full-size Track, and a SliderValue text is added.
        var go = Kit.Obj(parent, name, vertical ? 60 : 300, vertical ? 300 : 60);
        var s = go.AddComponent<RoboSlider>();
        s.handle = Kit.Image(Kit.Fill(go, "Track"), "Handle", 60, 60).rectTransform;
        s.minValue = min;
        s.maxValue = max;
        s.defaultValue = 0;
        s.axis = vertical ? RoboSlider.Axis.Vertical : RoboSlider.Axis.Horizontal;
        Kit.Text(go, "Value", "").gameObject.AddComponent<SliderValue>();
        // Marks at the ends, to drag the handle to.
        var anchors = new[] { vertical ? new Vector2(0.5f, 1) : new Vector2(1, 0.5f), vertical ? new Vector2(0.5f, 0) : new Vector2(0, 0.5f) };
        for (int i = 0; i < 2; i++)
        {
            var end = Kit.Text(go, i == 0 ? "Max" : "Min", i == 0 ? "+" : "-").rectTransform;
            end.anchorMin = end.anchorMax = anchors[i];
            end.sizeDelta = new Vector2(10, 10);
        }
        return s;
    }

    static RoboComponent Motor()
    {
        // A 1×2 block with MotorData. The vertical slider runs from -1 to 1 and updates the
        // positive and negative indicators.
        var rc = Block("Motor", "motor", ModuleType.Motor, 1, 2, typeof(MotorData));
        var go = rc.gameObject;
        var m = go.AddComponent<MotorController>();
        m.underpointer = Kit.Image(go, "Underpointer", 116, 116).rectTransform;
        m.indicatorPositive = Filled(go, "Positive");
        m.indicatorNegative = Filled(go, "Negative");
        m.name = Kit.Text(go, "Name");
        var s = Slider(go, "Slider", -1, 1, true);
        s.onValueChanged.AddListener(m.UpdateIndicators);
        var rev = Kit.Button(go, "Reverse", m.ToggleReverse);
        m.reverseIndicatorLeft = Kit.Text(rev.gameObject, "Left", "<");
        m.reverseIndicatorRight = Kit.Text(rev.gameObject, "Right", ">");
        return rc;
    }

    static RoboComponent Servo()
    {
        // A 2×2 block whose one-handle round slider sets the servo angle.
        var rc = Block("Servo", "servo", ModuleType.Servo, 2, 2);
        var go = rc.gameObject;
        var sc = go.AddComponent<ServoController>();
        sc.name = Kit.Text(go, "Name");
        var dial = Kit.Obj(go, "Dial", 300, 300).AddComponent<RoundSlider>();
        dial.handles = new[] { Kit.Image(dial.gameObject, "Handle", 60, 60).rectTransform };
        dial.onValueChanged.AddListener(sc.UpdateAngle);
        // Points around the dial to turn the handle to.
        foreach (var p in new[] { new Vector2(0, 0.5f), new Vector2(1, 0.5f) })
        {
            var end = Kit.Text(dial.gameObject, p.x == 0 ? "Left" : "Right", "").rectTransform;
            // The marks sit at the middle of the dial's left and right edges.
            end.anchorMin = end.anchorMax = p;
            end.sizeDelta = new Vector2(10, 10);
        }
        return rc;
    }

    static RoboComponent Led()
    {
        // A 1×2 block whose 0-to-1 hue slider changes the colour. Only this slider has
        // resetToDefault turned off.
        var rc = Block("Led", "led", ModuleType.LedRgb, 1, 2);
        var go = rc.gameObject;
        var l = go.AddComponent<LedController>();
        l.number = Kit.Text(go, "Number");
        l.slider = Slider(go, "Hue", 0, 1, true);
        l.slider.resetToDefault = false;
        l.slider.onValueChanged.AddListener(l.ChangeColor);
        // The handle's image is kept as the handler.
        l.handler = l.slider.handle.GetComponent<Image>();
        var on = Kit.Button(go, "OnOff", l.ToggleState);
        l.toggleButton = on.GetComponent<Image>();
        return rc;
    }

    static RoboComponent Matrix()
    {
        // A 2×2 screen block with a 288-square matrix and on/off sprites taken by name.
        var rc = Block("Screen", "screen", ModuleType.LedMatrix, 2, 2);
        var go = rc.gameObject;
        var s = Kit.Obj(go, "Matrix", 288, 288).AddComponent<LedScreen>();
        s.index = Kit.Text(go, "Index");
        s.spriteOn = Kit.Named("ledOn");
        s.spriteOff = Kit.Named("ledOff");
        s.ledOnImage = Kit.Button(go, "OnOff", s.ToggleOn).GetComponent<Image>();
        Kit.Button(go, "Rotate", s.Rotate);
        Kit.Button(go, "Reset", s.Reset);
        return rc;
    }

    // Joystick and tilt drive the motors with a motor setup, which their settings popup edits.
    static RoboComponent Drive(string name, string type, ModuleType module, Settings settings)
    {
        // Requires two motors: the masks for motor indexes 0 and 1 are combined with OR.
        var rc = Block(name, type, module, 2, 2, typeof(DriveData));
        rc.requirement = Module.BitmaskForType(ModuleType.Motor, 0) | Module.BitmaskForType(ModuleType.Motor, 1);
        rc.gameObject.AddComponent<MotorSetup>();
        var icon = Kit.Image(rc.gameObject, "Settings", 60, 60);
        // The settings icon is anchored at the block's top centre and opens the given popup
        // prefab.
        icon.rectTransform.anchorMin = icon.rectTransform.anchorMax = new Vector2(0.5f, 1);
        icon.gameObject.AddComponent<SettingsPopup>().settingsPrefab = settings;
        return rc;
    }

    static RoboComponent Joystick(Settings settings)
    {
        var rc = Drive("Joystick", "joystick", ModuleType.Motor, settings);
        var jc = rc.gameObject.AddComponent<JoystickController>();
        var stick = Kit.Image(Kit.Obj(rc.gameObject, "Area", 200, 200), "Stick", 80, 80).gameObject;
        stick.AddComponent<CanvasGroup>();
        var j = stick.AddComponent<global::Joystick>();
        // The axis event is created before the controller's listener is added to it.
        j.onAxisChanged = new global::Joystick.AxisChangedEvent();
        j.onAxisChanged.AddListener(jc.AxisChanged);
        return rc;
    }

    static RoboComponent Tilt(Settings settings)
    {
        // Type name gyro, with no module of its own.
        var rc = Drive("Tilt", "gyro", ModuleType.None, settings);
        var t = rc.gameObject.AddComponent<TiltController>();
        t.handle = Kit.Image(Kit.Obj(rc.gameObject, "Area", 300, 300), "Handle", 60, 60).rectTransform;
        var toggle = Kit.Image(rc.gameObject, "Toggle", 120, 60).gameObject.AddComponent<RoboToggle>();
        toggle.onValueChanged.AddListener(t.ToggleChanged);
        return rc;
    }

    // The motor setup popup: per motor a rotation button (left, off, right marks) and a demo spin.
    static Settings SettingsPrefab()
    {
        // One row per motor, with the count taken from Module.NumberForType. Rows step 100 down
        // from y 300: row 1 at 300, row 2 at 200.
        var go = Kit.Prefab("MotorSettings", 700, 800);
        Kit.Image(go);
        go.AddComponent<CanvasGroup>();
        var popup = go.AddComponent<Popup>();
        var js = go.AddComponent<JoystickSettings>();
        int n = Module.NumberForType(ModuleType.Motor);
        js.left = new Graphic[n];
        js.minus = new Graphic[n];
        js.right = new Graphic[n];
        for (int i = 0; i < n; i++)
        {
            var row = Kit.Obj(go, "Motor" + (i + 1), 700, 100);
            row.transform.localPosition = new Vector3(0, 300 - 100 * i, 0);
            // The buttons are made with no action. Each gets a Relay holding the row index, so a
            // click calls ToggleRotation or PlayDemo for that motor.
            var rot = Kit.Button(row, "Rotation", null);
            js.left[i] = Kit.Image(rot.gameObject, "Left", 30, 30);
            js.minus[i] = Kit.Image(rot.gameObject, "Off", 30, 30);
            js.right[i] = Kit.Image(rot.gameObject, "Right", 30, 30);
            var r = rot.gameObject.AddComponent<Relay>();
            r.arg = i;
            r.withInt.AddListener(js.ToggleRotation);
            rot.onClick.AddListener(r.Call);
            var demo = Kit.Button(row, "Demo", null, "Try");
            r = demo.gameObject.AddComponent<Relay>();
            r.arg = i;
            r.withInt.AddListener(js.PlayDemo);
            demo.onClick.AddListener(r.Call);
        }
        js.reverse = Kit.Button(go, "Reverse", js.ToggleReverse, "Reverse").GetComponent<Image>();
        // Close removes the popup through DestroyThis.
        Kit.Button(go, "Close", popup.DestroyThis, "X");
        return js;
    }

    // A play-sound block, or with ir an IR block (Workspace knows one type name for both).
    static RoboComponent Sound(string name, bool ir)
    {
        // A 1×1 block of type playSound, tied to the IR module only when ir is set. It turns gray
        // on the block's own image when pressed.
        var rc = Block(name, "playSound", ir ? ModuleType.Ir : ModuleType.None, 1, 1);
        var go = rc.gameObject;
        var p = go.AddComponent<PlaySound>();
        p.target = go.GetComponent<Image>();
        p.normal = Color.white;
        p.pressed = Color.gray;
        p.ir = ir;
        p.number = Kit.Text(go, "Number");
        p.icon = Kit.Image(go, "Icon", 80, 80);
        p.icon.gameObject.SetActive(false);
        p.icons = new Sprite[0];
        return rc;
    }

    static RoboComponent Sensor<T>(string name, string type, ModuleType module, int h) where T : Component
    {
        // One cell wide and h cells high, with T added and nothing else.
        var rc = Block(name, type, module, 1, h);
        rc.gameObject.AddComponent<T>();
        return rc;
    }

    // Light, sound level and distance: an index, a filled indicator and a knob.
    static RoboComponent Level<T>(string name, string type, ModuleType module) where T : Component
    {
        var rc = Sensor<T>(name, type, module, 2);
        var s = rc.GetComponent<T>();
        // The fields are set through Kit.Set with their names, because T is known here only as
        // Component. The knob is a child of the indicator.
        Kit.Set(s, "index", Kit.Text(rc.gameObject, "Index"));
        var ind = Filled(rc.gameObject, "Indicator");
        Kit.Set(s, "indicator", ind);
        Kit.Set(s, "knob", Kit.Image(ind.gameObject, "Knob", 40, 10).rectTransform);
        if (s is Proximity)
            ((Proximity)(object)s).cmText = Kit.Text(rc.gameObject, "Cm");
        return rc;
    }

    static RoboComponent Motion()
    {
        var rc = Sensor<MotionComponent>("Motion", "motion", ModuleType.Motion, 1);
        var m = rc.GetComponent<MotionComponent>();
        m.index = Kit.Text(rc.gameObject, "Index");
        // The eye image is 80×80.
        m.image = Kit.Image(rc.gameObject, "Eye", 80, 80);
        return rc;
    }

    static RoboComponent ButtonBlock()
    {
        var rc = Sensor<ButtonController>("Button", "button", ModuleType.Button, 1);
        var b = rc.GetComponent<ButtonController>();
        b.index = Kit.Text(rc.gameObject, "Index");
        b.indicator = Kit.Image(rc.gameObject, "Indicator", 80, 80);
        // The indicator starts with the buttonOff sprite; buttonOn is kept for the pressed state.
        b.indicator.sprite = Kit.Named("buttonOff");
        b.buttonOn = Kit.Named("buttonOn");
        return rc;
    }
}

// A scene's persistent call with a constant argument (a settings row's motor), which code
// listeners cannot carry through Instantiate.
public class Relay : MonoBehaviour
{
    public int arg;
    /// <summary>
    /// Created with the component, so a listener can be added right after AddComponent.
    /// </summary>
    public UnityEvent<int> withInt = new UnityEvent<int>();

    public void Call()
    {
        // Every listener receives the stored row index.
        withInt.Invoke(arg);
    }
}
