/*
 * Runs one session against the replacements in stubs/. Main builds a GameObject carrying Inputs,
 * Control, NetworkView and a Sound receiver, fills their fields, sends Start, and then steps
 * through numbered stages. Before each stage's calls it sets the static Input sets, GUI.click and
 * Event.current to make up one frame, then prints what Inputs and Control return. Show drains
 * GUI.drawn so each printout holds only the lines drawn since the last one. Frame clears the
 * per-frame input so one stage's keys don't carry into the next. The stages depend on their order:
 * the handheld joins before its messages arrive, and the key capture on the controls page spans
 * several Display calls.
 */
using System;
using UnityEngine;

/// <summary>
/// Does Unity's part for the scripts in src/: builds the scene object, fills its Inspector fields,
/// and plays the frames, clicks, keys and handheld messages of one short session, printing what
/// comes back at each step.
/// </summary>
public class Program {

    // A function on the object that the handheld's slider reaches.
    class Sound : MonoBehaviour {
        /// <summary>
        /// Stays private because GameObject.Call looks methods up by name over public and
        /// non-public members alike; stage 5's Slider("Volume", 0.75f) is expected to land here and
        /// print 0.75.
        /// </summary>
        void Volume (float value) {
            Console.WriteLine("  Sound.Volume(" + value + ")");
        }
    }

    /// <summary>
    /// Every GUI call appends a line to GUI.drawn, so this prints the screen drawn so far and then
    /// empties the list; without the Clear, the next Show would print this screen again.
    /// </summary>
    static void Show () {
        foreach (string line in GUI.drawn) Console.WriteLine("  | " + line);
        GUI.drawn.Clear();
    }

    /// <summary>
    /// Ends a frame. The held, down and up key sets and the mouse axes are emptied, and
    /// Event.current is replaced by an empty event so that a key event is read only in the frame
    /// that set it.
    /// </summary>
    static void Frame () {
        Input.held.Clear();
        Input.down.Clear();
        Input.up.Clear();
        Input.axes.Clear();
        Event.current = new Event();
    }

    /// <summary>
    /// A binding carries each key both as text and as a KeyCode; a missing secondary becomes empty
    /// text with KeyCode.None.
    /// </summary>
    static InputData Key (string name, KeyCode primary, KeyCode secondary) {
        return new InputData {
            name = name, primary = primary.ToString(), primarykeycode = primary,
            secondary = secondary == KeyCode.None ? string.Empty : secondary.ToString(), secondarykeycode = secondary
        };
    }

    public static void Main () {
        Console.WriteLine("1. The scene object starts");
        GameObject go = new GameObject();
        Inputs inputs = go.AddComponent<Inputs>();
        Control control = go.AddComponent<Control>();
        go.AddComponent<NetworkView>();
        go.AddComponent<Sound>();
        inputs.defaultInputs = new InputData[] {
            Key("Jump", KeyCode.Space, KeyCode.W), Key("Fire", KeyCode.F, KeyCode.None),
            Key("Right", KeyCode.D, KeyCode.RightArrow), Key("Left", KeyCode.A, KeyCode.LeftArrow)
        };
        // The positive and negative values are indices into defaultInputs above: 2 is Right and 3
        // is Left, so D or RightArrow push the axis up and A or LeftArrow push it down.
        inputs.defaultAxis = new Axis[] { new Axis { name = "Horizontal", positive = 2, negative = 3 } };
        inputs.defaultMouseAxis = new MouseAxis[] { new MouseAxis { name = "Look", direction = "X" } };
        // The handheld's x tilt is read under this axis name, which is why stage 5 asks
        // GetAxis("Tilt").
        control.xaxis = "Tilt";
        control.gui = new Element[] {
            new Element { rect = new Rect(10, 10, 100, 100), funct = "Fire" },
            new Element { rect = new Rect(10, 200, 300, 40), type = "Slider", funct = "Volume", x = 0, y = 1 }
        };
        control.joysticks = new Joystick[] { new Joystick { rect = new Rect(600, 600, 300, 300), horizontal = "Horizontal", vertical = "Vertical" } };
        // A 32 by 32 texture encodes to 32 * 32 * 4 = 4096 zero bytes; these go out in
        // SetImageData chunks when the handheld connects.
        control.image = new Texture2D(32, 32);
        // Start is sent only after every field is set, since the bindings printed next come from
        // these defaults.
        go.SendMessage("Start");
        Console.WriteLine("  bindings: " + Inputs.Save());

        Console.WriteLine("2. A frame with Space and D held, Space just down, the mouse moved right");
        Input.held.Add(KeyCode.Space);
        Input.held.Add(KeyCode.D);
        Input.down.Add(KeyCode.Space);
        // The Look mouse axis has direction X, so it reads this Mouse X value.
        Input.axes["Mouse X"] = 0.2f;
        Console.WriteLine("  GetButton(Jump) " + Inputs.GetButton("Jump") + ", GetButtonDown(Jump) " + Inputs.GetButtonDown("Jump"));
        Console.WriteLine("  GetAxis(Horizontal) " + Inputs.GetAxis("Horizontal") + ", GetAxis(Look) " + Inputs.GetAxis("Look"));
        Frame();

        Console.WriteLine("3. The options screen; a click on the handheld toggle");
        // The first call with no click only draws the options screen, so Show prints its starting
        // state.
        Inputs.Display(false);
        Show();
        // The next Toggle whose text is "disabled" flips once; in InputsTests this click turns the
        // handheld server on.
        GUI.click = "disabled";
        Inputs.Display(false);
        Show();
        Console.WriteLine("  server running: " + Network.isServer);

        Console.WriteLine("4. A handheld connects");
        // Index 1 is the handheld; Network.player, this machine, is index 0.
        NetworkPlayer handheld = new NetworkPlayer(1);
        // The handheld goes into Network.connections before OnPlayerConnected is sent, the same
        // order Host.Connect keeps.
        Network.connections = new NetworkPlayer[] { handheld };
        go.SendMessage("OnPlayerConnected", handheld);
        foreach (RPCCall call in go.GetComponent<NetworkView>().sent) {
            // SetImageData carries a chunk index and a base64 string, so only the string's length
            // is printed.
            if (call.name == "SetImageData") Console.WriteLine("  SetImageData -> " + call.destination + ": chunk " + call.args[0] + ", " + ((string)call.args[1]).Length + " characters");
            else Console.WriteLine("  " + call);
        }
        // FixedUpdate follows the connect, as in Host.Connect; control.activated is read after it.
        go.SendMessage("FixedUpdate");
        Console.WriteLine("  activated: " + control.activated);

        Console.WriteLine("5. The handheld sends its stick, tilt, a button and the slider");
        // Each handheld message carries its sender, which is how a message is tied to that
        // handheld's slot.
        NetworkMessageInfo info = new NetworkMessageInfo { sender = handheld };
        control.checkGyro = true;
        control.Joy("Joy0", 0, -0.5f, info);
        control.Gyro(new Vector3(0.25f, 0, 0), info);
        Console.WriteLine("  GetAxis(Vertical) " + Inputs.GetAxis("Vertical") + ", GetAxis(Tilt) " + Inputs.GetAxis("Tilt") + ", GetMotion().x " + control.GetMotion().x);
        // A value of 1 presses Fire and 0 releases it; after the release GetButton is false and
        // GetButtonUp reports the release.
        control.ButtonPress("Fire", 1, info);
        Console.WriteLine("  pressed: GetButton(Fire) " + Inputs.GetButton("Fire"));
        control.ButtonPress("Fire", 0, info);
        Console.WriteLine("  released: GetButton(Fire) " + Inputs.GetButton("Fire") + ", GetButtonUp(Fire) " + Inputs.GetButtonUp("Fire"));
        // Volume is an Element of type Slider, so the call reaches Sound.Volume with 0.75.
        control.Slider("Volume", 0.75f);

        Console.WriteLine("6. The controls page: Fire is clicked, then E is pressed");
        // The first Display consumes the Fire click and opens the key capture; the drawn lines are
        // cleared so the second Display shows only the page as it waits for a key.
        GUI.click = "Fire";
        Inputs.Display(true);
        GUI.drawn.Clear();
        Inputs.Display(true);
        Show();
        // The open capture takes E as Fire's new primary key.
        Event.current = new Event { isKey = true, keyCode = KeyCode.E };
        Inputs.Display(true);
        Frame();
        GUI.drawn.Clear();
        // Continue leaves the page with 0 and stores the bindings in PlayerPrefs under "Inputs",
        // which is printed below.
        GUI.click = "Continue";
        Console.WriteLine("  Continue gives " + Inputs.Display(true));
        Show();
        Console.WriteLine("  saved: " + PlayerPrefs.GetString("Inputs"));

        Console.WriteLine("7. An object with TimedObjectDestructor and a child, the clock past its timeOut");
        GameObject doomed = new GameObject();
        TimedObjectDestructor destructor = doomed.AddComponent<TimedObjectDestructor>();
        destructor.timeOut = 3;
        destructor.detachChildren = true;
        GameObject child = new GameObject();
        child.transform.parent = doomed.transform;
        // AddComponent here calls no Awake, so it is sent by hand before the clock moves.
        doomed.SendMessage("Awake");
        // Moving 3.5 seconds passes the 3-second timeOut, and Time.Advance runs every Invoke that
        // has fallen due, earliest first.
        Time.Advance(3.5f);
        // The bool casts use Object's implicit operator, which reads false for a destroyed object.
        Console.WriteLine("  object there: " + (bool)doomed + ", child there: " + (bool)child);
    }
}
