using UnityEngine;
using UnityEngine.UI;

// Pieces both my_robot and the panel editor ("test") hold: notifications and the alerts that raise
// them, reconnection, the charging screen and the main block's LED.
public static class Shared
{
    // All of them; call while the scene's main canvas is still inactive, before other canvases
    // are made (NotificationManager shows on the first canvas it finds). The managers are a root
    // object, so they stay active while the charging screen hides the main canvas.
    public static void Build(GameObject canvas)
    {
        var managers = Kit.Obj((GameObject)null, "Managers");
        Notifications(managers);
        var icons = Icons(canvas);
        var r = Reconnection(managers);
        r.disconnectIcon = icons.Find("DisconnectIcon");
        SystemAlerts(managers, icons);
        ConfigurationAlerts(managers, icons);
        MainBlock(Charging());
    }

    // NotificationManager with its notification prefab (Body > Layout, Text, AudioSource).
    public static NotificationManager Notifications(GameObject parent)
    {
        var nm = Kit.Obj(parent, "Notifications").AddComponent<NotificationManager>();
        var root = Kit.Prefab("Notification", 600, 100);
        root.AddComponent<AudioSource>().enabled = false;
        var n = root.AddComponent<Notification>();
        var body = Kit.Image(root, "Body", 600, 100);
        n.body = body.rectTransform;
        n.layout = Kit.Obj(body.gameObject, "Layout", 600, 100).GetComponent<RectTransform>();
        n.text = Kit.Text(body.gameObject, "Text");
        nm.prefab = n;
        return nm;
    }

    static readonly string[] IconNames =
    {
        "DisconnectIcon", "BatteryIcon", "UpdateIcon",
        "MotorModule", "ServoModule", "ScreenModule", "LedModule", "MeteoModule", "MotionModule",
        "UltrasonicModule", "ButtonModule", "IrModule", "CameraModule",
        "Motor1Action", "Motor2Action", "DriveAction", "TurnAction", "Servo1Action", "Servo2Action",
        "ScreenAction", "LightAction", "BlinkAction", "CameraAction",
        "SoundTrigger", "ObstacleTrigger", "TemperatureTrigger", "MotionTrigger", "IrTrigger", "ButtonTrigger"
    };

    // Icons the notifications copy in, kept under an inactive holder.
    public static Transform Icons(GameObject parent)
    {
        var holder = Kit.Obj(parent, "AlertIcons", 100, 100, false);
        foreach (var n in IconNames)
            Kit.Image(holder, n, 60, 60).sprite = Kit.Named(n);
        return holder.transform;
    }

    public static ReconnectionManager Reconnection(GameObject parent)
    {
        return Kit.Obj(parent, "Reconnection").AddComponent<ReconnectionManager>();
    }

    public static SystemAlerts SystemAlerts(GameObject parent, Transform icons)
    {
        var s = Kit.Obj(parent, "SystemAlerts").AddComponent<SystemAlerts>();
        s.batteryIcon = icons.Find("BatteryIcon");
        s.updateIcon = icons.Find("UpdateIcon");
        return s;
    }

    // Each Transform field takes the icon of the same name with a capital first letter.
    public static ConfigurationAlerts ConfigurationAlerts(GameObject parent, Transform icons)
    {
        var c = Kit.Obj(parent, "ConfigurationAlerts").AddComponent<ConfigurationAlerts>();
        foreach (var f in typeof(ConfigurationAlerts).GetFields())
            if (f.FieldType == typeof(Transform))
                f.SetValue(c, icons.Find(char.ToUpper(f.Name[0]) + f.Name.Substring(1)));
        return c;
    }

    // The charging screen: a root object holding the script, and its own canvas (not an overlay,
    // so the script does not hide it with the others). Returns the script's object.
    public static GameObject Charging()
    {
        var canvas = Kit.Canvas("ChargingCanvas");
        canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        var go = new GameObject("ChargingScreen", typeof(RectTransform));
        go.SetActive(false);
        var cs = go.AddComponent<ChargingScreen>();
        cs.canvas = canvas.GetComponent<Canvas>();
        cs.name = Kit.Input(canvas, "RobotName");
        cs.batteryLevel = Kit.Image(canvas, "Level");
        cs.batteryLevel.type = Image.Type.Filled;
        cs.batteryLabel = Kit.Text(canvas, "Label", "Charging");
        cs.oldHelpButton = Kit.Button(canvas, "OldHelp", null, "?").gameObject;
        cs.newHelpButton = Kit.Button(canvas, "NewHelp", null, "?").gameObject;
        Kit.Button(canvas, "ChargingDisconnect", cs.Disconnect, "Disconnect");
        go.SetActive(true);
        return go;
    }

    // The main block of the robot's model: a mesh with the LED in material slot 6.
    public static MainBlockLed MainBlock(GameObject parent)
    {
        var go = Kit.Obj(parent, "MainBlock");
        var materials = new Material[8];
        for (int i = 0; i < materials.Length; i++)
            materials[i] = new Material();
        go.AddComponent<MeshRenderer>().materials = materials;
        return go.AddComponent<MainBlockLed>();
    }
}
