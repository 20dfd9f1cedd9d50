// The start (stands in for the Unity player): plain UI objects for the scene builders, as a scene file would hold them.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class Ui
{
    /// A scene's root canvas, inactive until the builder has set every field (Awake sees the Inspector values).
    public static GameObject Canvas(string name = "Canvas")
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        go.transform.localScale = new Vector3(0.014f, 0.014f, 1);
        ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        return go;
    }

    /// A UI object under parent at (x, y) canvas pixels with size w x h.
    public static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 40, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        if (parent != null)
            rt.SetParent(parent, false);
        rt.localPosition = new Vector3(x, y, 0);
        rt.localScale = Vector3.one;
        rt.sizeDelta = new Vector2(w, h);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 40, bool active = true) where T : Component
    {
        return Obj(name, parent, x, y, w, h, active).AddComponent<T>();
    }

    public static Text Text(string name, Transform parent, string text = "", float x = 0, float y = 0)
    {
        var t = Add<Text>(name, parent, x, y);
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 40, bool active = true)
    {
        var i = Add<Image>(name, parent, x, y, w, h, active);
        i.sprite = Sprite(name);
        return i;
    }

    /// A button with an Image and a label child "Text"; onClick as the scene wires it.
    public static Button Button(string name, Transform parent, UnityAction onClick, string label = null, float x = 0, float y = 0, bool active = true)
    {
        var go = Obj(name, parent, x, y, 160, 60, active);
        go.AddComponent<Image>().sprite = Sprite(name);
        var b = go.AddComponent<Button>();
        if (onClick != null)
            b.onClick.AddListener(onClick);
        if (label != null)
            Text("Text", go.transform, label);
        return b;
    }

    public static Slider Slider(string name, Transform parent, UnityAction<float> onChange = null, float x = 0, float y = 0)
    {
        var s = Add<Slider>(name, parent, x, y, 300, 30);
        if (onChange != null)
            s.onValueChanged.AddListener(onChange);
        return s;
    }

    public static Dropdown Dropdown(string name, Transform parent, UnityAction<int> onChange = null, float x = 0, float y = 0)
    {
        var d = Add<Dropdown>(name, parent, x, y, 300, 40);
        var caption = Text("Label", d.transform);
        d.captionText = caption;
        if (onChange != null)
            d.onValueChanged.AddListener(onChange);
        return d;
    }

    /// A blank sprite standing in for the art of that name.
    public static Sprite Sprite(string name) { return new Sprite(name); }

    /// A data file from src/Resources (path without extension).
    public static TextAsset Asset(string path)
    {
        var a = Resources.Load(path) as TextAsset;
        if (a == null)
            throw new ArgumentException("missing data file src/Resources/" + path);
        return a;
    }
}
