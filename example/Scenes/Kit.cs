/*
 * Builds the UI objects the scene builders use. Every object gets a RectTransform, and Obj is the
 * base that sizes it and parents it, which the Fill, Text, Image, Button, Slider, Toggle and Input
 * helpers then extend. Images share one lazily made blank sprite. Prefabs share one lazily made
 * inactive holder. Set writes fields by reflection, so builders can fill private serialized fields
 * the way a loaded scene would.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Small builders for scene objects; art is blank, layout is plain.
public static class Kit
{
    /// <summary>
    /// Shared sprite, made on the first read of Blank and then reused by every Image that Kit
    /// creates.
    /// </summary>
    static Sprite blank;
    /// <summary>
    /// Holder for all prefabs, created by the first Prefab call.
    /// </summary>
    static Transform prefabs;

    /// <summary>
    /// Returns a new 4x4 sprite with a centred pivot on each call. Only its name sets it apart, so
    /// code can tell sprites apart by name.
    /// </summary>
    public static Sprite Named(string name)
    {
        var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    public static Sprite Blank
    {
        get
        {
            // Unity's == also treats a destroyed sprite as null, so a destroyed blank sprite is
            // rebuilt here instead of being returned.
            if (blank == null)
            {
                blank = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            }
            return blank;
        }
    }

    // Canvas root the size of the screen. It starts inactive: set the fields, then SetActive(true),
    // so Awake and OnEnable see a built scene, as after a scene load.
    public static GameObject Canvas(string name = "Canvas")
    {
        var go = new GameObject(name, typeof(RectTransform));
        // Deactivated before any component is added, so Canvas and CanvasScaler (and whatever the
        // caller adds) do not run Awake or OnEnable yet.
        go.SetActive(false);
        go.AddComponent<Canvas>();
        go.AddComponent<CanvasScaler>();
        var rt = go.GetComponent<RectTransform>();
        // A 1920x1080 screen gives a size of 1920x1080 and a position of (960, 540), the screen
        // centre.
        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        return go;
    }

    // Child with a RectTransform, centred in its parent, given size.
    public static GameObject Obj(Transform parent, string name, float w = 100, float h = 100, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        // A null parent leaves the object at the scene root. Passing false keeps local values, so
        // the default centred anchors place it in the parent's middle.
        if (parent != null)
            go.transform.SetParent(parent, false);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        if (!active)
            go.SetActive(false);
        return go;
    }

    public static GameObject Obj(GameObject parent, string name, float w = 100, float h = 100, bool active = true)
    {
        // Same as the Transform overload, with a null GameObject mapped to a null parent.
        return Obj(parent == null ? null : parent.transform, name, w, h, active);
    }

    // Child stretched over its parent.
    public static GameObject Fill(GameObject parent, string name)
    {
        var go = Obj(parent, name);
        var rt = go.GetComponent<RectTransform>();
        // Anchors at 0..1 with sizeDelta zero make the rect match its parent exactly, replacing
        // the 100x100 size that Obj gave it.
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        return go;
    }

    public static T Add<T>(GameObject parent, string name, float w = 100, float h = 100) where T : Component
    {
        return Obj(parent, name, w, h).AddComponent<T>();
    }

    public static Text Text(GameObject parent, string name = "Text", string text = "")
    {
        var t = Obj(parent, name).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(GameObject parent, string name, float w = 100, float h = 100)
    {
        var img = Obj(parent, name, w, h).AddComponent<Image>();
        img.sprite = Blank;
        return img;
    }

    /// <summary>
    /// Reuses an Image already on the object or adds one. Either way the sprite is replaced with
    /// Blank. Slider uses this on its Fill child.
    /// </summary>
    public static Image Image(GameObject go)
    {
        var img = go.GetComponent<Image>();
        if (img == null)
            img = go.AddComponent<Image>();
        img.sprite = Blank;
        return img;
    }

    // Button with an Image and a "Text" child; action may be null.
    public static Button Button(GameObject parent, string name, UnityAction action = null, string label = null)
    {
        // Buttons are 160x60. A "Text" child is made only when label is non-null, so code that
        // looks up the button's Text needs a label.
        var img = Image(parent, name, 160, 60);
        var b = img.gameObject.AddComponent<Button>();
        b.targetGraphic = img;
        if (label != null)
            Text(img.gameObject, "Text", label);
        if (action != null)
            b.onClick.AddListener(action);
        return b;
    }

    public static Slider Slider(GameObject parent, string name, float min = 0, float max = 1, float value = 0, float w = 300, float h = 40)
    {
        var go = Obj(parent, name, w, h);
        // The fill image stretches over the slider. The handle is a separate 40x40 image that
        // becomes the target graphic.
        Image(Fill(go, "Fill"));
        var handle = Image(go, "Handle", 40, 40);
        var s = go.AddComponent<Slider>();
        s.targetGraphic = handle;
        s.minValue = min;
        s.maxValue = max;
        // Set after min and max, so Slider clamps it into the new range, for example 0..10, rather
        // than the default 0..1.
        s.value = value;
        return s;
    }

    public static Toggle Toggle(GameObject parent, string name, bool on = false, UnityAction<bool> changed = null)
    {
        var bg = Image(parent, name, 60, 60);
        var check = Image(bg.gameObject, "Checkmark", 40, 40);
        var t = bg.gameObject.AddComponent<Toggle>();
        t.targetGraphic = bg;
        // The checkmark is the graphic that the toggle shows or hides with isOn.
        t.graphic = check;
        t.isOn = on;
        if (changed != null)
            t.onValueChanged.AddListener(changed);
        return t;
    }

    public static InputField Input(GameObject parent, string name, string text = "")
    {
        var bg = Image(parent, name, 300, 60);
        var f = bg.gameObject.AddComponent<InputField>();
        f.targetGraphic = bg;
        f.text = text;
        return f;
    }

    // A prefab: kept under an inactive holder so it never wakes.
    public static GameObject Prefab(string name, float w = 100, float h = 100)
    {
        // Created once. Every prefab is a child of this one inactive holder, while each prefab
        // itself stays activeSelf true, so copies made from it are active once they sit under an
        // active parent.
        if (prefabs == null)
        {
            var holder = new GameObject("Prefabs", typeof(RectTransform));
            holder.SetActive(false);
            prefabs = holder.transform;
        }
        return Obj(prefabs, name, w, h);
    }

    // Sets a field (public or serialized private) as a scene would.
    public static void Set(object target, string field, object value)
    {
        // Walks from the runtime type up through its base types, because DeclaredOnly lookups see
        // only each type's own fields. This is how a private field declared on a base class is
        // still found.
        var t = target.GetType();
        while (t != null)
        {
            var f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                // FieldInfo.SetValue throws if the value's type does not fit the field.
                f.SetValue(target, value);
                return;
            }
            t = t.BaseType;
        }
        // Reached only when no type in the chain declares the field. A null target fails earlier,
        // at GetType.
        throw new ArgumentException(target.GetType().Name + " has no field " + field);
    }
}
