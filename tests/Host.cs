/*
 * Gives the tests a fresh scene and handhelds that join it. Start wipes what earlier tests left in
 * statics and then calls Scene, which builds the object and sends Start. Connect and Disconnect
 * first change Network.connections, then send the matching message and a FixedUpdate; that is how
 * the scene sees a handheld arrive or leave. From builds the sender info that Control's handheld
 * messages carry.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Inputs keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays Unity's part for the tests: the scene object with Inputs, Control and NetworkView, its
/// Inspector fields filled, and the handhelds that join it.
/// </summary>
static class Host {

    public static GameObject Start (bool ipod) {
        // A new scene: the last test's objects, saved bindings and frame are gone.
        foreach (Inputs old in (Inputs[])Object.FindObjectsOfType(typeof(Inputs))) Object.Destroy(old.gameObject);
        // An empty saved string makes the new Inputs start from its defaults; otherwise a binding
        // saved by an earlier test would be loaded on Start.
        PlayerPrefs.SetString("Inputs", string.Empty);
        Network.connections = new NetworkPlayer[0];
        Input.held.Clear();
        Input.down.Clear();
        Input.up.Clear();
        Input.axes.Clear();
        Input.inputString = string.Empty;
        Event.current = new Event();
        GUI.click = null;
        GUI.drawn.Clear();
        // lastInput and lastPressed are statics on Inputs, so they outlive the destroyed object
        // and are reset by hand.
        Inputs.lastInput = string.Empty;
        Inputs.lastPressed = string.Empty;
        return Scene(ipod, "Jump");
    }

    /// <summary>
    /// Scene clears nothing, so tests also use it to build a second copy next to the first or to
    /// restart after a Destroy; first replaces the name of the first binding.
    /// </summary>
    public static GameObject Scene (bool ipod, string first) {
        GameObject go = new GameObject();
        Inputs inputs = go.AddComponent<Inputs>();
        Control control = go.AddComponent<Control>();
        go.AddComponent<NetworkView>();
        // Jump's third key is E; its code, 101, is the last field of Jump's saved record.
        inputs.defaultInputs = new InputData[] {
            Key(first, KeyCode.Space, KeyCode.W, KeyCode.E), Key("Fire", KeyCode.F, KeyCode.None, KeyCode.None),
            Key("Right", KeyCode.D, KeyCode.RightArrow, KeyCode.None), Key("Left", KeyCode.A, KeyCode.LeftArrow, KeyCode.None)
        };
        inputs.defaultAxis = new Axis[] { new Axis { name = "Horizontal", positive = 2, negative = 3 } };
        // Sensitivity 10 makes a Mouse X of 0.5 read as 5 on Look.
        inputs.defaultMouseAxis = new MouseAxis[] { new MouseAxis { name = "Look", direction = "X", sensitivity = 10 } };
        // With ipod true, Start is expected to leave the handheld server running.
        inputs.ipodEnableOnStart = ipod;
        control.xaxis = "TiltX";
        // The slider's x = 2 shows up in its SetElements record.
        control.gui = new Element[] { new Element { funct = "Shoot" }, new Element { type = "Slider", funct = "Volume", x = 2 } };
        control.joysticks = new Joystick[] { new Joystick { horizontal = "Look", vertical = "Forward" } };
        go.SendMessage("Start");
        return go;
    }

    static InputData Key (string name, KeyCode primary, KeyCode secondary, KeyCode tertiary) {
        return new InputData {
            name = name, primary = primary.ToString(), primarykeycode = primary,
            secondary = secondary == KeyCode.None ? string.Empty : secondary.ToString(), secondarykeycode = secondary,
            tertiarykeycode = tertiary
        };
    }

    /// <summary>
    /// Control sees the connection only through OnPlayerConnected and the FixedUpdate after it, so
    /// a test can read Control's state as soon as this returns.
    /// </summary>
    public static Control Connect (GameObject go, int player) {
        List<NetworkPlayer> connections = new List<NetworkPlayer>(Network.connections);
        connections.Add(new NetworkPlayer(player));
        Network.connections = connections.ToArray();
        go.SendMessage("OnPlayerConnected", new NetworkPlayer(player));
        go.SendMessage("FixedUpdate");
        return go.GetComponent<Control>();
    }

    public static void Disconnect (GameObject go, int player) {
        List<NetworkPlayer> connections = new List<NetworkPlayer>(Network.connections);
        // Remove finds the player by NetworkPlayer's struct equality, which compares the index.
        connections.Remove(new NetworkPlayer(player));
        Network.connections = connections.ToArray();
        go.SendMessage("OnPlayerDisconnected", new NetworkPlayer(player));
        go.SendMessage("FixedUpdate");
    }

    /// <summary>
    /// The handheld messages use the sender to pick that handheld's slot.
    /// </summary>
    public static NetworkMessageInfo From (int player) {
        return new NetworkMessageInfo { sender = new NetworkPlayer(player) };
    }
}
