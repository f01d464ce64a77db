// Stand-in for the Unity editor's scene and prefab files: small helpers with which the builders in
// src/Scenes create the objects, names, tags and references that the game's code looks up.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class SceneKit
{
    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    public static Text Label(Transform parent, string name, string text = "")
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Button Btn(Transform parent, string name, UnityAction onClick, string label = null)
    {
        GameObject go = Obj(name, parent, typeof(Image));
        Button button = go.AddComponent<Button>();
        if (onClick != null)
            button.onClick.AddListener(onClick);
        Label(go.transform, "Text", label ?? name);
        return button;
    }

    public static InputField Field(Transform parent, string name)
    {
        GameObject go = Obj(name, parent, typeof(Image));
        InputField field = go.AddComponent<InputField>();
        field.placeholder = Label(go.transform, "Placeholder");
        field.textComponent = Label(go.transform, "Text");
        return field;
    }

    // Sets a serialised field, private ones included, as the Inspector does.
    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
