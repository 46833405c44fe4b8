// A plain stand-in for the Unity engine, which can't run here: only the members that src/ calls,
// and the player loop (Player) that calls the scripts' messages frame by frame, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public virtual string name { get; set; }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject clone = original.Clone(null);
        clone.name += "(Clone)";
        clone.transform.position = position;
        return clone;
    }

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

    // Active objects only, in the order they were made.
    public static T[] FindObjectsOfType<T>() where T : Object =>
        GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
}

public class GameObject : Object
{
    // Every object of the loaded scene, children included.
    internal static List<GameObject> scene = new();
    internal List<Component> components = new();
    public bool isStatic;
    public bool activeSelf { get; private set; } = true;
    public Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        scene.Add(this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    internal GameObject Clone(Transform parent)
    {
        var clone = new GameObject(name) { isStatic = isStatic, activeSelf = activeSelf };
        clone.transform.parent = parent;
        clone.transform.localScale = transform.localScale;
        foreach (Component component in components.Skip(1)) clone.components.Add(component.CopyTo(clone));
        foreach (Transform child in transform) child.gameObject.Clone(clone.transform);
        return clone;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal Component CopyTo(GameObject owner)
    {
        var copy = (Component)MemberwiseClone();
        copy.gameObject = owner;
        return copy;
    }
}

public class Transform : Component, IEnumerable
{
    public Vector3 position, localScale = new(1, 1, 1);
    Transform parentTransform;
    readonly List<Transform> children = new();

    public Transform parent
    {
        get => parentTransform;
        set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
    }

    public IEnumerator GetEnumerator() => children.GetEnumerator();
}

public class MonoBehaviour : Component
{
    public static void print(object message) => Debug.Log(message);

    // Runs the routine to its first yield at once; the player loop steps it once a frame.
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext()) Player.coroutines.Add(routine);
    }
}

public static class Player
{
    internal static List<IEnumerator> coroutines = new();
    internal static List<AsyncOperation> loads = new();
    internal static int frame;
    static readonly HashSet<MonoBehaviour> awoken = new(), started = new();

    // Starts the player on its first scene, dropping whatever ran before.
    public static void Boot(string scene)
    {
        loads.Clear();
        Application.hasQuit = false;
        Load(scene);
    }

    static void Load(string scene)
    {
        GameObject.scene.Clear();
        coroutines.Clear();
        awoken.Clear();
        started.Clear();
        SceneManagement.SceneManager.scenes[scene]();
    }

    // One frame: Awake and Start where not yet had, Update, one step of each coroutine, then the
    // scene loads asked for in an earlier frame: each reaches progress 0.9 and activates if it may.
    public static void RunFrame()
    {
        var running = coroutines.ToList();
        var scripts = Object.FindObjectsOfType<MonoBehaviour>();
        foreach (var script in scripts.Where(awoken.Add).ToList()) Send(script, "Awake");
        foreach (var script in scripts.Where(started.Add).ToList()) Send(script, "Start");
        foreach (var script in scripts) Send(script, "Update");
        foreach (var routine in running.Where(coroutines.Contains))
        {
            try { if (!routine.MoveNext()) coroutines.Remove(routine); }
            catch (Exception e) { coroutines.Remove(routine); Debug.Log(e); }
        }
        foreach (var load in loads.Where(l => l.frame < frame).ToList())
        {
            load.progress = 0.9f;
            if (!load.allowSceneActivation) continue;
            loads.Remove(load);
            Load(load.scene);
            load.isDone = true;
        }
        frame++;
    }

    // Calls a message, private ones included; what it throws is logged and the loop goes on.
    static void Send(MonoBehaviour script, string message)
    {
        try { script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null); }
        catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
    }
}

public class AsyncOperation
{
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
    public bool allowSceneActivation = true;
    internal string scene;
    internal int frame;
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
}

public struct Vector2 { public float x, y; }

public struct Quaternion { public static Quaternion identity => new(); }

public struct Color(float r, float g, float b, float a)
{
    public float r = r, g = g, b = b, a = a;
    public static Color black => new(0, 0, 0, 1);
}

public static class ColorUtility
{
    // #RGB, #RRGGBB, #RGBA or #RRGGBBAA; anything else is refused.
    public static bool TryParseHtmlString(string htmlString, out Color color)
    {
        color = default;
        string hex = htmlString?.StartsWith('#') == true ? htmlString[1..] : "";
        if (!new[] { 3, 4, 6, 8 }.Contains(hex.Length) || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, null, out _)) return false;
        int width = hex.Length > 4 ? 2 : 1;
        float Channel(int i) => i * width < hex.Length ? Convert.ToInt32(hex.Substring(i * width, width), 16) / (width == 1 ? 15f : 255f) : 1;
        color = new Color(Channel(0), Channel(1), Channel(2), Channel(3));
        return true;
    }
}

public class SpriteRenderer : Component { public Color color; }

public class Camera : Component
{
    public float orthographicSize = 5;

    // An orthographic camera on a 1920x1080 screen whose origin is the bottom left corner.
    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
        float unit = 2 * orthographicSize / 1080;
        return transform.position + new Vector3((position.x - 960) * unit, (position.y - 540) * unit, position.z);
    }
}

public enum KeyCode { None = 0, Escape = 27 }

// The player's mouse and keys, set by the start before each frame.
public static class Input
{
    public static Vector2 mouseScrollDelta;
    public static Vector3 mousePosition;
    public static bool leftButtonDown, leftButton;
    public static KeyCode keyUp;
    public static bool GetMouseButtonDown(int button) => button == 0 && leftButtonDown;
    public static bool GetMouseButton(int button) => button == 0 && leftButton;
    public static bool GetKeyUp(KeyCode key) => key != KeyCode.None && key == keyUp;
}

public static class Application
{
    public static bool hasQuit;
    public static void Quit() => hasQuit = true;
    // No browser is run.
    public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
}

// The player log goes to standard error, so that standard output shows the screen.
public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);
    public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
}

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute { }
