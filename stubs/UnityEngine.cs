// Stand-in for the Unity engine (UnityEngine), which loads the scripts in src/ and can't be had
// here. It holds only the members src/ calls, plus the few fields through which the host (example/
// and the tests) plays Unity's part: the keys and clicks of a frame, the clock and the handhelds.
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;

namespace UnityEngine {

public class Object {
    private bool destroyed;

    public static implicit operator bool (Object o) {
        return !ReferenceEquals(o, null) && !o.destroyed;
    }

    // As in Unity, a destroyed object equals null.
    public static bool operator == (Object a, Object b) {
        if (!a || !b) return !a && !b;
        return ReferenceEquals(a, b);
    }
    public static bool operator != (Object a, Object b) {
        return !(a == b);
    }
    public override bool Equals (object o) {
        return base.Equals(o);
    }
    public override int GetHashCode () {
        return base.GetHashCode();
    }

    /// <summary>
    /// Destroys a GameObject at once, with its components and the children still attached to it.
    /// </summary>
    public static void Destroy (Object o) {
        if (!o) return;
        o.destroyed = true;
        if (o is GameObject go) {
            GameObject.all.Remove(go);
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
        }
    }

    public static void DestroyObject (Object o) {
        Destroy(o);
    }

    // There is one scene only, so nothing is unloaded.
    public static void DontDestroyOnLoad (Object o) {}

    /// <summary>
    /// Returns an array of the very type asked for, so the caller can cast it.
    /// </summary>
    public static Object[] FindObjectsOfType (Type type) {
        List<Component> found = new List<Component>();
        foreach (GameObject go in GameObject.all) {
            foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
        }
        Object[] result = (Object[])System.Array.CreateInstance(type, found.Count);
        for (int i = 0; i < found.Count; i++) result[i] = found[i];
        return result;
    }
}

public class GameObject : Object {
    internal static List<GameObject> all = new List<GameObject>();
    internal List<Component> components = new List<Component>();
    public Transform transform;

    public GameObject () {
        transform = AddComponent<Transform>();
        all.Add(this);
    }

    public T AddComponent<T> () where T : Component, new() {
        T component = new T();
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T GetComponent<T> () where T : Component {
        foreach (Component c in components) if (c is T t) return t;
        return null;
    }

    public void SendMessage (string methodName) {
        Send(methodName, new object[0]);
    }
    public void SendMessage (string methodName, object value) {
        Send(methodName, new object[] { value });
    }

    /// <summary>
    /// Calls the method of that name, public or not, on each of the object's MonoBehaviours.
    /// </summary>
    private void Send (string methodName, object[] args) {
        foreach (Component c in components.ToArray()) {
            if (c is MonoBehaviour behaviour && c) Call(behaviour, methodName, args);
        }
    }

    internal static void Call (MonoBehaviour behaviour, string methodName, object[] args) {
        foreach (MethodInfo m in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
            if (m.Name == methodName && m.GetParameters().Length == args.Length) {
                m.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
                return;
            }
        }
    }
}

public class Component : Object {
    public GameObject gameObject;

    public Transform transform {
        get { return gameObject.transform; }
    }

    public NetworkView networkView {
        get { return GetComponent<NetworkView>(); }
    }

    public T GetComponent<T> () where T : Component {
        return gameObject.GetComponent<T>();
    }

    public void SendMessage (string methodName) {
        gameObject.SendMessage(methodName);
    }
    public void SendMessage (string methodName, object value) {
        gameObject.SendMessage(methodName, value);
    }
}

public class Behaviour : Component {
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour {
    /// <summary>
    /// Runs the method once the host has moved Time on past the delay, unless the object is gone.
    /// </summary>
    public void Invoke (string methodName, float time) {
        Time.invokes.Add(new KeyValuePair<float, Action>(Time.time + time, () => {
            if (this) GameObject.Call(this, methodName, new object[0]);
        }));
    }
}

public class Transform : Component {
    internal List<Transform> children = new List<Transform>();
    private Transform parentTransform;

    public Transform parent {
        get { return parentTransform; }
        set {
            if (parentTransform) parentTransform.children.Remove(this);
            parentTransform = value;
            if (value) value.children.Add(this);
        }
    }

    public void DetachChildren () {
        foreach (Transform child in children.ToArray()) child.parent = null;
    }
}

public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public static Vector3 zero = new Vector3(0, 0, 0);

    public Vector3 (float x, float y, float z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }
}

public struct Rect {
    public float x;
    public float y;
    public float width;
    public float height;

    public Rect (float x, float y, float width, float height) {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }
}

public static class Debug {
    public static void Log (object message) {
        Console.WriteLine("[Debug.Log] " + message);
    }
}

public static class Time {
    public static float timeScale = 1;
    public static float time;
    internal static List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>>();

    /// <summary>
    /// The host moves the clock on; each Invoke that falls due runs, earliest first.
    /// </summary>
    public static void Advance (float seconds) {
        time += seconds;
        invokes.Sort((a, b) => a.Key.CompareTo(b.Key));
        while (invokes.Count > 0 && invokes[0].Key <= time) {
            Action due = invokes[0].Value;
            invokes.RemoveAt(0);
            due();
        }
    }
}

public static class Screen {
    public static int width = 800;
    public static int height = 600;
    public static bool lockCursor;
}

public enum QualityLevel { Fast = 1, Good = 3, Beautiful = 4 }

public static class QualitySettings {
    public static QualityLevel currentLevel = QualityLevel.Good;
}

public static class Application {
    // The page that hosts the player; empty outside a browser.
    public static string absoluteURL = string.Empty;
}

/// <summary>
/// Kept in memory for the run.
/// </summary>
public static class PlayerPrefs {
    private static Dictionary<string, string> values = new Dictionary<string, string>();

    public static string GetString (string key) {
        return values.TryGetValue(key, out string value) ? value : string.Empty;
    }

    public static void SetString (string key, string value) {
        values[key] = value;
    }
}

public enum KeyCode {
    None = 0, Escape = 27, Space = 32,
    A = 97, D = 100, E = 101, F = 102, S = 115, W = 119,
    RightArrow = 275, LeftArrow = 276
}

/// <summary>
/// Reads the keys and mouse movement that the host sets for the frame.
/// </summary>
public static class Input {
    public static HashSet<KeyCode> held = new HashSet<KeyCode>();
    public static HashSet<KeyCode> down = new HashSet<KeyCode>();
    public static HashSet<KeyCode> up = new HashSet<KeyCode>();
    public static Dictionary<string, float> axes = new Dictionary<string, float>();
    public static string inputString = string.Empty;

    public static bool GetKey (KeyCode key) {
        return held.Contains(key);
    }
    public static bool GetKeyDown (KeyCode key) {
        return down.Contains(key);
    }
    public static bool GetKeyUp (KeyCode key) {
        return up.Contains(key);
    }

    public static float GetAxis (string axisName) {
        return axes.TryGetValue(axisName, out float value) ? value : 0;
    }
}

public class Event {
    public bool isKey;
    public KeyCode keyCode;

    // The host sets the event of the frame.
    public static Event current = new Event();
}

public class GUIStyle {}

public class GUISkin {
    public GUIStyle GetStyle (string styleName) {
        return new GUIStyle();
    }
}

/// <summary>
/// Immediate-mode GUI: each call adds a line to drawn, so the host can show the screen, and a
/// Button or Toggle whose text the host names in click reports that click once.
/// </summary>
public static class GUI {
    public static GUISkin skin = new GUISkin();
    public static List<string> drawn = new List<string>();
    public static string click;

    private static bool Clicked (string text) {
        if (click != text) return false;
        click = null;
        return true;
    }

    public static void Box (Rect position, string text) {
        drawn.Add("[box] " + text);
    }

    public static void Label (Rect position, string text) {
        drawn.Add(text);
    }

    public static bool Toggle (Rect position, bool value, string text) {
        if (Clicked(text)) value = !value;
        drawn.Add((value ? "[x] " : "[ ] ") + text);
        return value;
    }

    public static float HorizontalSlider (Rect position, float value, float leftValue, float rightValue) {
        value = Math.Clamp(value, leftValue, rightValue);
        drawn.Add("[slider " + leftValue + ".." + rightValue + "] " + value);
        return value;
    }

    public static bool Button (Rect position, string text) {
        if (text != string.Empty) drawn.Add("[" + text + "]");
        return Clicked(text);
    }
    public static bool Button (Rect position, string text, GUIStyle style) {
        return Button(position, text);
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class RPCAttribute : Attribute {}

public enum RPCMode { Server, Others, All }

/// <summary>
/// A handheld, or this machine as Network.player; all of them run on this machine's loopback.
/// </summary>
public struct NetworkPlayer {
    private int index;

    public NetworkPlayer (int index) {
        this.index = index;
    }

    public string ipAddress {
        get { return IPAddress.Loopback.ToString(); }
    }

    public override string ToString () {
        return index.ToString();
    }
}

public struct NetworkMessageInfo {
    public NetworkPlayer sender;
}

public struct NetworkViewID {}

/// <summary>
/// Unity's legacy networking with no socket: the host connects and drops handhelds by changing
/// connections and sending OnPlayerConnected / OnPlayerDisconnected to the object.
/// </summary>
public static class Network {
    public static NetworkPlayer[] connections = new NetworkPlayer[0];
    public static NetworkPlayer player = new NetworkPlayer(0);
    public static bool isServer;

    public static void InitializeServer (int connections, int listenPort, bool useNat) {
        isServer = true;
    }

    // Nothing here is reachable from outside this machine.
    public static bool HavePublicAddress () {
        return false;
    }

    public static void Disconnect () {
        isServer = false;
        connections = new NetworkPlayer[0];
    }
}

/// <summary>
/// Records each RPC in sent: that record is what the handhelds receive.
/// </summary>
public class NetworkView : Behaviour {
    public List<RPCCall> sent = new List<RPCCall>();

    public NetworkPlayer owner {
        get { return Network.player; }
    }

    public void RPC (string name, RPCMode mode, params object[] args) {
        sent.Add(new RPCCall { name = name, destination = mode, args = args });
    }
    public void RPC (string name, NetworkPlayer target, params object[] args) {
        sent.Add(new RPCCall { name = name, destination = target, args = args });
    }
}

public class RPCCall {
    public string name;
    public object destination;
    public object[] args;

    public override string ToString () {
        return name + " -> " + destination + ": " + string.Join(", ", args);
    }
}

/// <summary>
/// The renderer is not rebuilt: EncodeToPNG gives the bytes of a blank placeholder, one RGBA
/// pixel's worth of zeros per pixel.
/// </summary>
public class Texture2D : Object {
    public int width;
    public int height;

    public Texture2D (int width, int height) {
        this.width = width;
        this.height = height;
    }

    public byte[] EncodeToPNG () {
        return new byte[width * height * 4];
    }
}

}
