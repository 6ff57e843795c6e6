/*
 * Loads a robot control-panel layout from streaming assets, either the current project or a
 * numbered workshop file, and places each control on the grid, offsetting its stored coordinates
 * by its horizontal and vertical alignment. Loading runs as a coroutine so that paths with a URL
 * scheme can be fetched with a web request, while plain paths are read directly. On exit, a
 * changed workshop opens the save window first; otherwise a changed project is saved, the grid is
 * rendered through the preview camera into a PNG beside the saved file, and the robot menu scene
 * loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class Workspace : MonoBehaviour {
    public RoboComponent motorPrefab;
    public RoboComponent servoPrefab;
    public RoboComponent gyroPrefab;
    public RoboComponent joystickPrefab;
    public RoboComponent playSoundPrefab;
    public RoboComponent ledPrefab;
    public RoboComponent screenPrefab;
    public RoboComponent temperaturePrefab;
    public RoboComponent motionPrefab;
    public RoboComponent lightPrefab;
    public RoboComponent soundPrefab;
    public RoboComponent proximityPrefab;
    public RoboComponent buttonPrefab;
    public Camera preview;
    public GameObject[] hideOnPreview;

    private Grid grid;
    private Controller controller;
    public GameObject saveWindow;
    static private Dictionary<string, int> bs;

    /// <summary>
    /// Static flag that Start resets to false; while it is true, Exit offers the save window for
    /// workshops and SaveAndExit writes the project and its picture.
    /// </summary>
    public static bool projectChanged = false;

    bool firstProjectLoad = true;

    void Start() {
        grid = FindObjectOfType<Grid>();
        controller = FindObjectOfType<Controller>();
        projectChanged = false;

        // Both checks are independent, so if a project is current and a workshop number is also
        // set, both layouts are placed on the same grid.
        if (Project.current != null) {
            LoadProject(Project.current);
        }
        
        if (WorkshopSelector.current >= 0) {
            // Workshop number 3, for example, resolves to "Workshop3.xml" in the streaming assets
            // folder.
            LoadProject("Workshop" + WorkshopSelector.current + ".xml");
        }
    }

    public void LoadProject(string name) {
        StartCoroutine(LoadXML(name));
    }
    
    IEnumerator LoadXML(string name) {
        string path = Path.Combine(Application.streamingAssetsPath, name);
        string contents = null;
        // Paths with a scheme, such as jar: or http URLs, cannot be read with File and need the
        // web request.
        if (path.Contains("://")) {
            var www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            contents = www.downloadHandler.text;
            www.Dispose();
        } else {
            contents = File.ReadAllText(path);
        }
        
        // DTDs are refused and no resolver is set, so the XML cannot pull in external entities;
        // any exception here ends the load without an error, leaving whatever controls were
        // already placed.
        try {
            var serializer = new XmlSerializer(typeof(ProjectXml));
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            var xml = (ProjectXml)serializer.Deserialize(XmlReader.Create(new StringReader(contents), settings));
            LoadProject(xml);
        } catch (Exception) {
            
        }
    }

    /// <summary>
    /// Stored coordinates are offsets from the control's anchor: Center adds half the grid size and
    /// Right or Top adds the full size. For example, with grid width 12, x = -3 aligned Right gives
    /// 9, and x = 1 aligned Center gives 7.
    /// </summary>
    public void LoadProject(ProjectXml xml) {
        foreach (var componentXml in xml.controls) {
            var component = CreateComponent(componentXml);
            var x = componentXml.x;
            var y = componentXml.y;
            if (componentXml.alignx == ControlXml.HorizontalAlign.Center) {
                x += grid.width / 2;
            } else if (componentXml.alignx == ControlXml.HorizontalAlign.Right) {
                x += grid.width;
            }
            if (componentXml.aligny == ControlXml.VerticalAlign.Center) {
                y += grid.height / 2;  
            } else if (componentXml.aligny == ControlXml.VerticalAlign.Top) {
                y += grid.height;
            }
            // Parenting with worldPositionStays false puts the control in the grid's local space
            // before Set positions it and TakeCells is called.
            component.transform.SetParent(grid.transform, false);
            component.Set(x, y, false);
            grid.TakeCells(component);
        }
        // The play button is enabled only when at least one control was loaded; an empty layout
        // leaves it as it was.
        if (xml.controls.Count > 0) {
            controller.playButton.GetComponent<UnityEngine.UI.Button>().interactable = true;
        }
    }
    
    /// <summary>
    /// The index is written onto the prefab before Instantiate so that the copy carries it. The new
    /// control is then linked both ways to the first ComponentCreator that has the same prefab and
    /// componentIndex.
    /// </summary>
    RoboComponent CreateComponent(ControlXml xml) {
        RoboComponent prefab = null;
        switch (xml.type) {
            case "motor": prefab = motorPrefab; break;
            case "servo": prefab = servoPrefab; break;
            case "gyro": prefab = gyroPrefab; break;
            case "joystick": prefab = joystickPrefab; break;
            case "playSound": prefab = playSoundPrefab; break;
            case "led": prefab = ledPrefab; break;
            case "screen": prefab = screenPrefab; break;
            case "temperature": prefab = temperaturePrefab; break;
            case "motion": prefab = motionPrefab; break;
            case "light": prefab = lightPrefab; break;
            case "sound": prefab = soundPrefab; break;
            case "proximity": prefab = proximityPrefab; break;
            case "button": prefab = buttonPrefab; break;
        }
        prefab.componentIndex = xml.index;
        prefab.index = xml.index;
        var component = Instantiate(prefab);
        component.GetComponent<ControlData>().ReadControlXml(xml);
        var componentCreators = FindObjectsOfType<ComponentCreator>();
        foreach (var componentCreator in componentCreators) {
            if (componentCreator.prefab == prefab && xml.index == componentCreator.componentIndex)
            {
                component.creator = componentCreator;
                componentCreator.component = component;
                break;
            }
        }
        return component;
    }

    public void Exit() {
        // Only a changed workshop asks first; unchanged workshops and all projects go straight to
        // SaveAndExit, which itself saves only when something changed.
        if (WorkshopSelector.current >= 0 && projectChanged) {
            saveWindow.SetActive(true);
        } else {
            SaveAndExit();
        }
    }

    public void SaveAndExit() {

        if (projectChanged) {
            string path = null;
            if (Project.current != null) {
                path = Project.current.path;
            }
            // A new project passes a null path; the returned path is the base name for the
            // picture, so path P produces P.png.
            var xml = Project.Save(Project.current != null ? Project.current.name : "Project", path);
            Debug.Log(xml.path);
            var gridRectTransform = GetComponentInChildren<Grid>().GetComponent<RectTransform>();
            var rectWidth = gridRectTransform.rect.width;
            var rectHeight = gridRectTransform.rect.height;
            var canvas = FindObjectOfType<Canvas>();
            var mode = canvas.renderMode;
            // The canvas is switched to world space so that the preview camera can render it.
            canvas.renderMode = RenderMode.WorldSpace;
            var scale = (canvas.transform.localScale.x + canvas.transform.localScale.y) * 0.5f;
            var hideOnPreview = new List<GameObject>();
            // Only objects that are currently active are hidden and recorded, so the loop at the
            // end re-enables exactly those.
            foreach (var go in this.hideOnPreview) {
                if (go != null && go.activeSelf) {
                    hideOnPreview.Add(go);
                    go.SetActive(false);
                }
            }
            canvas.worldCamera = preview;
            preview.transform.position = gridRectTransform.position;
            // Orthographic size is half the view height, so half the grid's longer side times the
            // canvas scale fits it; an 800 by 600 rect at scale 0.01 gives 4.
            preview.orthographicSize = Mathf.Max(rectWidth, rectHeight) * 0.5f * scale;
            preview.Render();
            // ReadPixels copies from the active RenderTexture, so it must be set first and cleared
            // afterwards.
            RenderTexture.active = preview.targetTexture;
            var tex2d = new Texture2D(preview.targetTexture.width, preview.targetTexture.height, TextureFormat.ARGB32, false);
            tex2d.ReadPixels(new Rect(0, 0, preview.targetTexture.width, preview.targetTexture.height), 0, 0);
            RenderTexture.active = null;
            var data = tex2d.EncodeToPNG();
            File.WriteAllBytes(xml.path + ".png", data);
            foreach (var go in hideOnPreview) {
                go.SetActive(true);
            }
        }
        JustExit();

    }

    public void JustExit() {
        // The my_robot scene gets 1 after a workshop and 2 otherwise.
        MyRobot.ScreenOnStartup = WorkshopSelector.current >= 0 ? 1 : 2;
        SceneManager.LoadScene("my_robot");
    }
}
