/*
 * Keeps one persistent set of named button and axis bindings, combining keyboard keys, mouse axes
 * and names reported through Pressed and Released by a Control component. Start builds a default
 * binding string, loads a saved string from PlayerPrefs if one exists, and Init passes it to Load,
 * which fills the static inputs and axis arrays. The static queries (GetButton, GetButtonDown,
 * GetButtonUp, GetAxis) read those arrays and skip anything locked in the locks list. Display
 * draws an options page and a controls page, where SetKey and GetKey(Rect) rebind a key and Save
 * writes the result back to PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Inputs : MonoBehaviour {

    /// <summary>
    /// Current bindings, replaced as a whole on every Load.
    /// </summary>
    public static InputData[] inputs;
    /// <summary>
    /// Current axes; Load puts both plain Axis and MouseAxis objects here, in record order.
    /// </summary>
    public static Axis[] axis;

    public InputData[] defaultInputs;
    public Axis[] defaultAxis;
    public MouseAxis[] defaultMouseAxis;

    public bool ipodEnableOnStart;

    public static bool enableIpod;

    /// <summary>
    /// Set when rebinding starts; GetKey(Rect) waits until it clears before taking a key.
    /// </summary>
    private static bool keydown;

    public static Control control;

    /// <summary>
    /// Names currently held through Pressed; an entry here counts as held regardless of the
    /// keyboard.
    /// </summary>
    public static List<object> currentInput;

    /// <summary>
    /// Number of MouseAxis records in the last Load; Display treats the last this many axes as
    /// mouse axes.
    /// </summary>
    private static int mouseAmount;

    private static bool setkey;

    /// <summary>
    /// Default bindings as '$'-separated records, built in Start and reused by Init and the
    /// Defaults button.
    /// </summary>
    private static string defaultcontrols = string.Empty;

    /// <summary>
    /// Name of the input being rebound; empty when no rebinding is pending.
    /// </summary>
    public static string keytoset = string.Empty;
    public static string lastInput = string.Empty;
    public static string lastPressed = string.Empty;

    /// <summary>
    /// One slot per default binding, inputs first and then axes; an empty string means unlocked,
    /// otherwise the slot holds the locked name.
    /// </summary>
    public static List<object> locks;

    /// <summary>
    /// Count of filled lock slots; the Locked methods skip the scan entirely while it is zero.
    /// </summary>
    public static int nrOfLocks;
    private static bool loadFromPrefs = true;

    // Use this for initialization
    void  Start () {
        Inputs[] ips = (Inputs[]) FindObjectsOfType(typeof(Inputs));
        // If another Inputs already exists, this object removes itself so only one set of bindings
        // stays.
        foreach (Inputs i in ips) if (i != this) { Destroy(gameObject); return; }
        DontDestroyOnLoad(gameObject);

        enableIpod = ipodEnableOnStart;

        currentInput = new List<object>();

        control = GetComponent<Control>();
        if(control) {
            control.SetTarget(this);
            if(enableIpod) control.StartServer();
            else control.StopServer();
        }

        string data = string.Empty;

        locks = new List<object>();
        // The key includes the page URL, so each URL keeps its own saved bindings.
        if(loadFromPrefs) data = PlayerPrefs.GetString("Inputs"+Application.absoluteURL);

        defaultcontrols = string.Empty;
        // Each default also gets an empty lock slot, so a lock slot's index matches the position
        // used by Lock.
        for(int i=0; i<defaultInputs.Length; i++) {
            defaultcontrols += defaultInputs[i].Print()+"$";
            locks.Add(string.Empty);
        }
        for(int i=0; i<defaultAxis.Length; i++) {
            defaultcontrols += defaultAxis[i].Print()+"$";
            locks.Add(string.Empty);
        }
        for(int i=0; i<defaultMouseAxis.Length; i++) {
            defaultcontrols += defaultMouseAxis[i].Print()+"$";
            locks.Add(string.Empty);
        }
        Init(data);
    }

    public void Init (string controls) {
        // Any string of five characters or fewer, including the empty one when nothing is saved,
        // falls back to the defaults.
        if(controls.Length>5) Load(controls);
        else Load(defaultcontrols);
    }

    public void Pressed (object name) {
        currentInput.Add(name);
        // Every press is remembered here so that GetButtonDown can report it once.
        lastPressed = (string)name;
    }

    public void ClearMe () {
        currentInput.Clear();
    }

    public void Released (object name) {
        // The loop keeps the last match, so only the most recent entry for the name is removed
        // when it was pressed twice.
        int remove = -1;
        for(int i=0; i<currentInput.Count; i++) {
            if(Equals(currentInput[i], name)) remove = i;
        }
        if(remove != -1) currentInput.RemoveAt(remove);

        // Stored so GetButtonUp can report this release once.
        lastInput = (string)name;
    }

    public static bool GetButton (string name) {
        // A held name in currentInput wins before the key lookup; an unknown name with no held
        // entry returns false.
        if(Locked(name) != -1) return false;

        if(currentInput.Count > 0) {
            for(int i=0; i<currentInput.Count; i++) {
                if(Equals(currentInput[i], name)) return true;
            }
        }

        int input = GetInputs(name);
        if(input == -1) return false;
        else if((bool)GetKey(inputs[input].primarykeycode) || (bool)GetKey(inputs[input].secondarykeycode) || (bool)GetKey(inputs[input].tertiarykeycode)) return true;

        return false;
    }

    /// <summary>
    /// Same test by index into inputs, as used by axes whose positive and negative fields hold
    /// input indices.
    /// </summary>
    public static bool GetButton (int nr) {
        if(Locked(nr) != -1) return false;

        if(currentInput.Count > 0) {
            for(int i=0; i<currentInput.Count; i++) {
                if(Equals(currentInput[i], inputs[nr].name)) return true;
            }
        }
        if((bool)GetKey(inputs[nr].primarykeycode) || (bool)GetKey(inputs[nr].secondarykeycode) || (bool)GetKey(inputs[nr].tertiarykeycode)) return true;

        return false;
    }

    public static object GetKey (object code) {
        if(Equals(code, string.Empty)) return false;
        return Input.GetKey((KeyCode)code);
    }
    public static object GetKeyDown (object code) {
        if(Equals(code, string.Empty)) return false;
        return Input.GetKeyDown((KeyCode)code);
    }
    public static object GetKeyUp (object code) {
        if(Equals(code, string.Empty)) return false;
        return Input.GetKeyUp((KeyCode)code);
    }

    /// <summary>
    /// A pending lastPressed matching the name is consumed here, so a second call in the same frame
    /// falls through to the key check.
    /// </summary>
    public static bool GetButtonDown (object name) {
        if(Locked(name) != -1) return false;
        else if(Equals(lastPressed, name)) {
            lastPressed = string.Empty;
            return true;
        }

        int input = GetInputs(name);
        if(input == -1) return false;
        else if((bool)GetKeyDown(inputs[input].primarykeycode) || (bool)GetKeyDown(inputs[input].secondarykeycode) || (bool)GetKeyDown(inputs[input].tertiarykeycode)) return true;

        return false;
    }

    public static bool GetButtonUp (object name) {
        if(Locked(name) != -1) return false;
        else if(Equals(lastInput, name)) {
            Debug.Log("in");
            lastInput = string.Empty;
            return true;
        }
        int input = GetInputs(name);
        if(input == -1) return false;
        else if((bool)GetKeyUp(inputs[input].primarykeycode) || (bool)GetKeyUp(inputs[input].secondarykeycode) || (bool)GetKeyUp(inputs[input].tertiarykeycode)) return true;

        return false;
    }

    /// <summary>
    /// Starts from the Control value when one is active. For a mouse axis that value is divided by
    /// 10, the mouse reading is added and the sum is scaled by sensitivity: control 2, reading 0.5
    /// and sensitivity 5 give (0.2 + 0.5) × 5 = 3.5. For a plain axis a held positive button sets
    /// 1, otherwise a held negative button sets -1, otherwise the Control value stays.
    /// </summary>
    public static float GetAxis (object name) {
        if(Locked(name) != -1) return 0;

        float value = 0;
        if (control && control.activated) value = (float)control.GetAxis((string)name);

        int axisnr = FindAxis(name);

        if(axisnr != -1) {
            if(axis[axisnr].Class() == "MouseAxis") {
                value /= 10;
                MouseAxis mouse = (MouseAxis)axis[axisnr];
                value += mouse.Get();
                value *= mouse.sensitivity;
            } else {
                if(GetButton(axis[axisnr].positive)) value = 1;
                else if(GetButton(axis[axisnr].negative)) value = -1;
            }
        }

        return value;
    }

    public static int GetInputs (object name) {
        for(int i=0; i<inputs.Length; i++) {
            if(Equals(inputs[i].name, name)) return i;
        }
        return -1;
    }

    public static int FindAxis (object name) {
        for(int i=0; i<axis.Length; i++) {
            if(Equals(axis[i].name, name)) return i;
        }
        return -1;
    }

    /// <summary>
    /// Produces the same '$'-separated record format that Load reads, inputs before axes.
    /// </summary>
    public static string Save () {
        string data = string.Empty;
        foreach(InputData i in inputs) data += i.Print()+"$";
        foreach(Axis i in axis) data += i.Print()+"$";
        return data;
    }

    /// <summary>
    /// Splits records on '$' and fields on ';', choosing the type by field count: five or more make
    /// an InputData, exactly four a MouseAxis, two or three a plain Axis whose positive and
    /// negative are input indices. The empty record after the trailing '$' has one field and is
    /// skipped.
    /// </summary>
    public static void Load (string data) {
        string[] input = data.Split('$');
        List<InputData> dataInputs = new List<InputData>();
        List<Axis> dataAxis = new List<Axis>();

        // Reset so mouseAmount counts only the records in this string.
        mouseAmount = 0;
        foreach(string s in input) {
            string[] fields = s.Split(';');
            if(fields.Length >= 5) {
                InputData inp = new InputData();
                inp.name = fields[0];
                inp.primary = fields[1];
                inp.primarykeycode = (KeyCode)int.Parse(fields[2]);
                inp.secondary = fields[3];
                inp.secondarykeycode = (KeyCode)int.Parse(fields[4]);
                inp.tertiarykeycode = (KeyCode)int.Parse(fields[5]);
                dataInputs.Add(inp);
            } else if(fields.Length >= 4) {
                mouseAmount++;
                MouseAxis a = new MouseAxis();
                Debug.Log(a.Class());
                a.name = fields[0];
                a.direction = fields[1];
                a.sensitivity = float.Parse(fields[2]);
                a.inverted = fields[3] == "1";
                dataAxis.Add(a);
            } else if(fields.Length >= 2) {
                Axis a = new Axis();
                a.name = fields[0];
                a.positive = int.Parse(fields[1]);
                a.negative = int.Parse(fields[2]);
                dataAxis.Add(a);
            }
        }
        inputs = new InputData[dataInputs.Count];
        for(int i=0; i<dataInputs.Count; i++) inputs[i] = dataInputs[i];
        axis = new Axis[dataAxis.Count];
        for(int i=0; i<dataAxis.Count; i++) axis[i] = dataAxis[i];
    }

    /// <summary>
    /// Starts rebinding for a name unless one is already pending; Display then polls GetKey(Rect)
    /// to take the key.
    /// </summary>
    public static void SetKey (object name) {
        if(keytoset != string.Empty) return;
        keytoset = (string)name;
        keydown = true;
    }
    /// <summary>
    /// Removes the key from every binding first, then pushes the old primary to secondary, drops
    /// the tertiary and makes the new key primary. Binding W to an input held on Space gives W /
    /// Space.
    /// </summary>
    public static void SetKey (object name, object value, object valuename) {
        int nr = GetInputs(name);
        if(nr != -1) {
            CheckKey((KeyCode)value);
            inputs[nr].tertiarykeycode = KeyCode.None;
            inputs[nr].secondarykeycode = inputs[nr].primarykeycode;
            inputs[nr].secondary = inputs[nr].primary;
            inputs[nr].primary = string.Empty+valuename;
            inputs[nr].primarykeycode = (KeyCode)value;
        }
    }

    /// <summary>
    /// Clears every slot holding this key, so after SetKey one key drives only one input.
    /// </summary>
    public static void CheckKey (KeyCode value) {
        foreach(InputData i in inputs) {
            if(i.primarykeycode == value) {
                i.primary = string.Empty;
                i.primarykeycode = KeyCode.None;
            }
            if(i.secondarykeycode == value) {
                i.secondary = string.Empty;
                i.secondarykeycode = KeyCode.None;
            }
            if(i.tertiarykeycode == value) i.tertiarykeycode = KeyCode.None;
        }
    }

    /// <summary>
    /// Returns true while rebinding should continue and false once a key was set or Escape
    /// cancelled it. While keydown is set it only waits for a frame with no typed characters, so a
    /// key still held from earlier is not taken as the new binding.
    /// </summary>
    public static bool GetKey (Rect rect) {
        if(!keydown) {
            GUI.Box(rect, string.Empty);
            GUI.Label(new Rect(rect.x+10, rect.y+10, rect.width, rect.height), "Enter a key for "+keytoset);
            GUI.Label(new Rect(rect.x+10, rect.y+30, rect.width, rect.height), "Or press escape to cancel");
            if(Event.current.isKey) {
                if(Event.current.keyCode == KeyCode.Escape) {
                    keytoset = string.Empty;
                    return false;
                }
                Inputs.SetKey(keytoset, Event.current.keyCode, string.Empty+Event.current.keyCode);
                keytoset = string.Empty;
                return false;
            }   
        } else if(Input.inputString.Length == 0) keydown = false;
        return true;
    }

    /// <summary>
    /// Returns 1 while the menu stays open, 3 when the Controls button is pressed, 2 when leaving
    /// the controls page for options, and 0 on Continue, which also restores time scale and locks
    /// the cursor.
    /// </summary>
    public static int Display (object showControls) {
        if(!(bool)showControls)
        {
            GUI.Label( new Rect(10, 10, 200, 30), "Quality Settings" );

            if(GUI.Toggle( new Rect(10, 30, 70, 18), QualitySettings.currentLevel == QualityLevel.Fast, "Low")) QualitySettings.currentLevel = QualityLevel.Fast;
            if(GUI.Toggle( new Rect(90, 30, 70, 18), QualitySettings.currentLevel == QualityLevel.Good, "Medium")) QualitySettings.currentLevel = QualityLevel.Good;
            if(GUI.Toggle( new Rect(170, 30, 70, 18), QualitySettings.currentLevel == QualityLevel.Beautiful, "High")) QualitySettings.currentLevel = QualityLevel.Beautiful;

            // Relies on the mouse axes being the last mouseAmount entries of axis, as the default
            // string orders them.
            if(mouseAmount > 0) {
                for(int i=axis.Length-mouseAmount; i<axis.Length; i++) {
                    MouseAxis ax = (MouseAxis)axis[i];
                    // Rows count up from the end of the array: with three axes, index 2 is drawn
                    // at y 65 and index 1 at y 95.
                    GUI.Label( new Rect(10, 65 + (axis.Length - 1 - i) * 30, 200, 30), ax.name + " Sensitivity");
                    ax.inverted = GUI.Toggle(new Rect(180, 63 + (axis.Length - 1 - i) * 30, 50, 18), ax.inverted, "Invert");
                    ax.sensitivity = GUI.HorizontalSlider(new Rect(20, 81 + (axis.Length - 1 - i) * 30, 210, 5), ax.sensitivity, 1, 30);
                }
            }

            GUI.Label( new Rect(10, 165, 200, 30), "Ipod Controls");
            bool enab = GUI.Toggle( new Rect(160, 165, 80, 18), enableIpod, enableIpod == false ? "disabled" : "enabled");
            if(enab != enableIpod) {
                enableIpod = enab;

                if(control) {
                    if(enableIpod) control.StartServer();
                    else control.StopServer();
                }
            }
            if(enableIpod) GUI.Label( new Rect(10, 185, 200, 30), "Address: "+ConnectionCode());

            if(GUI.Button(new Rect(15, 255, 100, 20), "Controls")) {
                showControls = true;
                return 3;
            }

            if(GUI.Button(new Rect(135, 255, 100, 20), "Continue")) {
                Time.timeScale = 1;
                Screen.lockCursor = true;
                showControls = false;
                return 0;
            }
        }
        else
        {
            int y = 0;
            for( int i = 0; i < inputs.Length; i++ )
            {
                // Locked inputs are hidden and take no row, since y only advances for shown
                // inputs.
                if( Locked( i ) != -1 ) continue;

                if( GUI.Button( new Rect( 10, 20 + y * 20, 150, 20 ), inputs[ i ].name ) )
                {
                    SetKey( inputs[ i ].name );
                    setkey = true;
                }

                string set = inputs[ i ].primary;
                if( inputs[ i ].secondary != string.Empty ) set += " / " + inputs[ i ].secondary;
                GUI.Label( new Rect(160, 20 + y * 20, 150, 20 ), set );
                y++;
            }

            // Options, Defaults and Continue are ignored while a key is being set.
            if(GUI.Button(new Rect(22, 295, 80, 20), "Options") && !setkey) {
                showControls = false;
                PlayerPrefs.SetString("Inputs"+Application.absoluteURL, Inputs.Save());
                return 2;
            }

            if(GUI.Button(new Rect(126, 295, 80, 20), "Defaults") && !setkey) Load(defaultcontrols);

            if(GUI.Button(new Rect(238, 295, 80, 20), "Continue") && !setkey) {
                PlayerPrefs.SetString("Inputs"+Application.absoluteURL, Inputs.Save());
                Time.timeScale = 1;
                Screen.lockCursor = true;
                showControls = false;
                return 0;
            }

            if(setkey) {
                // A borderless button covering the screen takes clicks, so other buttons cannot be
                // pressed while rebinding.
                GUI.Button(new Rect(0, 0, Screen.width, Screen.height), string.Empty, GUI.skin.GetStyle("label"));
                setkey = GetKey(new Rect(40, 120, 250, 80));
            }
        }
        return 1;
    }

    /// <summary>
    /// Turns each dot-separated decimal part into two hex digits: 255 gives "FF" and 10 gives "0A".
    /// </summary>
    public static string ToHex (object value) {
        string[] split = ((string)value).Split('.');
        string[] hexadecimal = new string[] {"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F"};
        string code = string.Empty;

        for(int i=0; i<split.Length; i++) {
            code += hexadecimal[int.Parse(split[i])/16] + hexadecimal[int.Parse(split[i])%16];
        }

        return code;
    }

    /// <summary>
    /// Input names map to their own index; axis names map to their index plus inputs.Length, the
    /// same slot layout Start gives locks.
    /// </summary>
    public static void Lock (string name) {
        int nr = GetInputs(name);
        if(nr == -1) {
            nr = FindAxis(name);
            if(nr != -1) nr = nr+inputs.Length;
        }
        if(nr != -1) {
            locks[nr] = name;
            nrOfLocks++;
        }
    }

    /// <summary>
    /// Does nothing when no locks are set or the name is not locked.
    /// </summary>
    public static void Unlock (string name) {
        if(nrOfLocks > 0) {
            int nr = Locked(name);
            if(nr != -1) {
                locks[nr] = string.Empty;
                nrOfLocks--;
            }
        }
    }

    /// <summary>
    /// Empty slots are skipped, so an empty name never matches an unlocked slot.
    /// </summary>
    public static int Locked (string name) {
        if(nrOfLocks > 0) {
            for(int i=0; i<locks.Count; i++) {
                if(((string)locks[i]).Length > 0) {
                    if(Equals(locks[i], name)) return i;
                }
            }
        }
        return -1;
    }

    public static int Locked (int nr) {
        // Checks the slot at the same index as inputs[nr].
        return (nrOfLocks > 0 && (string)locks[nr] != string.Empty) ? nr : -1;
    }

    /// <summary>
    /// Lets object-typed callers pass either an input index or a name.
    /// </summary>
    private static int Locked (object name) {
        if(name is int) return Locked((int)name);
        return Locked(name as string);
    }

    public static bool ControlActive () {
        return control && control.activated;
    }
    public static string ConnectionCode () {
        // Empty unless remote controls are enabled and a Control exists; otherwise the hex form of
        // the owner's IP address.
        return enableIpod && control ? ToHex(control.GetComponent<NetworkView>().owner.ipAddress) : string.Empty;
    }
}
