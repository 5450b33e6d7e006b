/*
 * Creates GameObjects in code, each with an optional parent, a local position and the components a
 * scene builder needs. Node makes a plain object, Ui makes one with a RectTransform, and Label,
 * Picture and Button add components on top of a Ui object; Hidden and Tagged return what they
 * receive, so they can be chained inside one expression.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Builds scene objects in code: the host's part of what a Unity scene or prefab file holds.
public static class Build
{
    public static GameObject Node(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // With worldPositionStays false the object is placed in the parent's space, so the
            // position set next is an offset from the parent, not a world point.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    public static GameObject Ui(string name, Transform parent = null, float x = 0, float y = 0)
    {
        // Giving typeof(RectTransform) makes the transform a RectTransform from the start, which
        // scene code relies on when it casts transform to RectTransform.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "", float x = 0, float y = 0)
    {
        Text label = Ui(name, parent, x, y).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static Image Picture(string name, Transform parent, float x = 0, float y = 0)
    {
        return Ui(name, parent, x, y).AddComponent<Image>();
    }

    public static Button Button(string name, Transform parent, string label = null, float x = 0, float y = 0)
    {
        GameObject go = Ui(name, parent, x, y);
        go.AddComponent<Image>();
        // An empty string still creates the "Text" child, but null creates none; GameScene's Rank
        // button passes "" so that GetComponentInChildren<Text> finds a label.
        if (label != null)
        {
            Label("Text", go.transform, label);
        }
        return go.AddComponent<Button>();
    }

    // A button wired as a scene wires it: the call's target is remapped when the button is instantiated.
    public static Button Button<T>(string name, Transform parent, T target, Action<T> onClick, string label = null, float x = 0, float y = 0) where T : UnityEngine.Object
    {
        Button button = Button(name, parent, label, x, y);
        button.onClick.AddPersistentListener(target, onClick);
        return button;
    }

    public static GameObject Hidden(this GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Being generic over the component keeps the chain typed, so callers can set BoxCollider
    /// members right after tagging; Unity throws if the tag is not defined in the project.
    /// </summary>
    public static T Tagged<T>(this T component, string tag) where T : Component
    {
        component.gameObject.tag = tag;
        return component;
    }

    public static Texture2D Blank() { return new Texture2D(2, 2); }

    public static Sprite BlankSprite(string name)
    {
        Texture2D texture = Blank();
        texture.name = name;
        return Sprite.Create(texture, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
    }
}
