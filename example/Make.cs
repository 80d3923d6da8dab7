using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of a scene file: objects with their components, names and inspector values.
/// </summary>
public static class Make
{
    /// <summary>
    /// A new object under parent (a root when null) with the components. A root starts inactive, so
    /// that its fields can be set before Awake; Activate it then.
    /// </summary>
    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent == null) go.SetActive(false);
        else go.transform.SetParent(parent, false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>A child object with one component, returned.</summary>
    public static T Child<T>(Transform parent, string name) where T : Component =>
        Node(name, parent, typeof(T)).GetComponent<T>();

    /// <summary>Sets a field as the inspector would.</summary>
    public static T Set<T>(this T target, string field, object value)
    {
        EngineHost.SetField(target, field, value);
        return target;
    }

    public static GameObject Activate(this GameObject go)
    {
        go.SetActive(true);
        return go;
    }

    /// <summary>A button with a text child, as the box prefabs hold them.</summary>
    public static Button LabelledButton(Transform parent, string name, out Text label)
    {
        var button = Child<Button>(parent, name);
        label = Child<Text>(button.transform, "Text");
        return button;
    }
}
