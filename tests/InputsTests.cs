/*
 * Tests Inputs through its static members after Host.Start resets the scene. It covers the
 * bindings and their saved text, buttons read from up to three keys or from remote presses,
 * keyboard, mouse and handheld axes, key capture, the options and controls screens, and locks.
 * Each check reads one frame that the test arranges itself through the static Input, Event and GUI
 * fields before the call.
 */
using UnityEngine;
using Xunit;

public class InputsTests {

    [Fact]
    public void StartMakesTheDefaultsTheBindingsAndJoinsItsControl () {
        GameObject go = Host.Start(true);
        // An input record is name, primary, its code, secondary, its code, and the third key's
        // code; an axis record is its name and two input indices; a mouse axis record is its name,
        // direction, sensitivity and -1 while not inverted. Every record ends with $.
        Assert.Equal("Jump;Space;32;W;119;101$Fire;F;102;;0;0$Right;D;100;RightArrow;275;0$Left;A;97;LeftArrow;276;0$Horizontal;2;3$Look;X;10;-1$", Inputs.Save());
        Assert.Same(go.GetComponent<Inputs>(), go.GetComponent<Control>().target);
        Assert.True(Network.isServer);
        // A restart loads the bindings that the last run saved.
        Inputs.SetKey("Fire", KeyCode.S, "S");
        PlayerPrefs.SetString("Inputs", Inputs.Save());
        Object.Destroy(go);
        Host.Scene(false, "Jump");
        Assert.Equal("Fire;S;115;F;102;0", Inputs.inputs[1].Print());
        // The test expects the restart with ipod false to leave the server off.
        Assert.False(Network.isServer);
    }

    [Fact]
    public void ASecondCopyDestroysItselfAndLeavesTheFirstOnesState () {
        // The second copy is expected to destroy itself during its Start, so the first copy's Fire
        // lock, its server and Jump at index 0 stay, and Duck is never bound.
        GameObject first = Host.Start(true);
        Inputs.Lock("Fire");
        GameObject second = Host.Scene(false, "Duck");
        Input.held.Add(KeyCode.F);
        Assert.False(second);
        Assert.Same(first.GetComponent<Control>(), Inputs.control);
        Assert.True(Inputs.enableIpod && Network.isServer);
        Assert.Equal(0, Inputs.GetInputs("Jump"));
        Assert.False(Inputs.GetButton("Fire"));
    }

    [Fact]
    public void ButtonsReadAnyOfTheirThreeKeys () {
        Host.Start(false);
        Input.held.Add(KeyCode.E);
        // W is Jump's secondary and E its third key; index 0 is Jump.
        Input.down.Add(KeyCode.W);
        Input.up.Add(KeyCode.F);
        Assert.True(Inputs.GetButton("Jump"));
        Assert.True(Inputs.GetButton(0));
        Assert.False(Inputs.GetButton("Fire"));
        Assert.True(Inputs.GetButtonDown("Jump"));
        Assert.True(Inputs.GetButtonUp("Fire"));
        Assert.False(Inputs.GetButtonUp("Jump"));
    }

    [Fact]
    public void RemotePressesCountAsHeldAndAReleaseReadsAsUpOnce () {
        GameObject go = Host.Start(false);
        go.SendMessage("Pressed", "Fire");
        go.SendMessage("Pressed", "Fire");
        go.SendMessage("Released", "Fire");
        // Pressed twice needs two releases.
        Assert.True(Inputs.GetButton("Fire"));
        // Down and Up each report once, then read false.
        Assert.True(Inputs.GetButtonDown("Fire"));
        Assert.False(Inputs.GetButtonDown("Fire"));
        Assert.True(Inputs.GetButtonUp("Fire"));
        Assert.False(Inputs.GetButtonUp("Fire"));
        // ClearMe drops the remote presses, so Fire, index 1, is no longer held.
        go.SendMessage("ClearMe");
        Assert.False(Inputs.GetButton(1));
    }

    [Fact]
    public void AKeyboardAxisLetsPositiveWinAndAMouseAxisScales () {
        Host.Start(false);
        Input.held.Add(KeyCode.A);
        Assert.Equal(-1f, Inputs.GetAxis("Horizontal"));
        // With A and RightArrow both held, the positive side wins: 1, not 0.
        Input.held.Add(KeyCode.RightArrow);
        Assert.Equal(1f, Inputs.GetAxis("Horizontal"));
        Input.axes["Mouse X"] = 0.5f;
        // 0.5 times sensitivity 10 gives 5; inverting flips it to -5.
        Assert.Equal(5f, Inputs.GetAxis("Look"));
        ((MouseAxis)Inputs.axis[1]).inverted = true;
        Assert.Equal(-5f, Inputs.GetAxis("Look"));
    }

    [Fact]
    public void AnActiveHandheldsStickAndTiltDriveTheAxes () {
        GameObject go = Host.Start(true);
        Control control = Host.Connect(go, 1);
        // A resting stick and an axis no stick moves read 0, and the keys still count.
        Assert.Equal(0f, Inputs.GetAxis("Forward"));
        Assert.Equal(0f, Inputs.GetAxis("Horizontal"));
        Input.held.Add(KeyCode.D);
        Assert.Equal(1f, Inputs.GetAxis("Horizontal"));
        // The stick's horizontal name is Look, so its 5 adds to the mouse: 0.2 * 10 + 5 = 7.
        control.Joy("Joy0", 5, -1, Host.From(1));
        Input.axes["Mouse X"] = 0.2f;
        Assert.Equal(7, Inputs.GetAxis("Look"), 4);
        Assert.Equal(-1f, Inputs.GetAxis("Forward"));
        control.checkGyro = true;
        control.Gyro(new Vector3(0.25f, 0, 0), Host.From(1));
        Assert.Equal(0.25f, Inputs.GetAxis("TiltX"));
        Assert.Equal(0.25f, control.GetMotion().x);
        Host.Disconnect(go, 1);
        // Once the handheld has left, the motion reads 0.
        Assert.Equal(0f, control.GetMotion().x);
    }

    [Fact]
    public void BindingsRoundTripAsTextAndShortTextFallsBackToTheDefaults () {
        GameObject go = Host.Start(false);
        string defaults = Inputs.Save();
        // A well-formed save with fewer inputs is kept exactly as given; its 1 as the last field
        // of Look marks it inverted.
        string saved = "Jump;Space;32;;0;0$Horizontal;0;0$Look;Y;20;1$";
        go.GetComponent<Inputs>().Init(saved);
        Assert.Equal(saved, Inputs.Save());
        Assert.True(((MouseAxis)Inputs.axis[1]).inverted);
        // A record this short can't be read, so Init falls back to the defaults.
        go.GetComponent<Inputs>().Init("x;1$");
        Assert.Equal(defaults, Inputs.Save());
    }

    [Fact]
    public void ACapturedKeyBindsTheActionAndLeavesEveryOther () {
        Host.Start(false);
        Inputs.SetKey("Fire");
        // The key still typed when the capture opens is not taken.
        Input.inputString = "f";
        // While the capture is open GetKey returns true, and the f still typed when it opened is
        // not bound.
        Assert.True(Inputs.GetKey(new Rect()));
        Input.inputString = string.Empty;
        Assert.True(Inputs.GetKey(new Rect()));
        Event.current = new Event { isKey = true, keyCode = KeyCode.W };
        // The W event ends the capture; W becomes Fire's primary with F as secondary.
        Assert.False(Inputs.GetKey(new Rect()));
        Assert.Contains("Enter a key for Fire", GUI.drawn);
        Assert.Equal("Fire;W;119;F;102;0", Inputs.inputs[1].Print());
        // W was Jump's secondary, so binding it to Fire empties that slot on Jump.
        Assert.Equal("Jump;Space;32;;0;101", Inputs.inputs[0].Print());
    }

    [Fact]
    public void EscapeCancelsTheCapture () {
        Host.Start(false);
        Inputs.SetKey("Fire");
        Inputs.GetKey(new Rect());
        Event.current = new Event { isKey = true, keyCode = KeyCode.Escape };
        // Escape ends the capture without binding anything and empties keytoset.
        Assert.False(Inputs.GetKey(new Rect()));
        Assert.Equal("Fire;F;102;;0;0", Inputs.inputs[1].Print());
        Assert.Equal(string.Empty, Inputs.keytoset);
    }

    [Fact]
    public void TheOptionsScreenSetsQualityAndSensitivityStartsTheHandheldAndLeaves () {
        Host.Start(false);
        // The High click stays on the options screen, returning 1, and sets quality to Beautiful.
        GUI.click = "High";
        Assert.Equal(1, Inputs.Display(false));
        Assert.Equal(QualityLevel.Beautiful, QualitySettings.currentLevel);
        Assert.Contains("Look Sensitivity", GUI.drawn);
        GUI.click = "Invert";
        Inputs.Display(false);
        Assert.True(((MouseAxis)Inputs.axis[1]).inverted);
        GUI.click = "disabled";
        Inputs.Display(false);
        Assert.True(Inputs.enableIpod && Network.isServer);
        Assert.Contains("Address: 7F000001", GUI.drawn);
        GUI.click = "enabled";
        Inputs.Display(false);
        Assert.False(Inputs.enableIpod || Network.isServer);
        GUI.click = "Controls";
        // Controls switches to the controls page, returned as 3.
        Assert.Equal(3, Inputs.Display(false));
        // Continue returns 0, sets timeScale back to 1 and locks the cursor; both are set the
        // other way first so the change shows.
        Time.timeScale = 0;
        Screen.lockCursor = false;
        GUI.click = "Continue";
        Assert.Equal(0, Inputs.Display(false));
        Assert.True(Time.timeScale == 1 && Screen.lockCursor);
    }

    [Fact]
    public void TheControlsPageRebindsSavesAndReloadsTheDefaults () {
        Host.Start(false);
        // The Fire click opens the capture and keeps the page at 1; the page lists Jump's keys as
        // "Space / W".
        GUI.click = "Fire";
        Assert.Equal(1, Inputs.Display(true));
        Assert.Contains("Space / W", GUI.drawn);
        // The page's buttons do nothing while a key is being captured.
        GUI.click = "Options";
        Assert.Equal(1, Inputs.Display(true));
        Event.current = new Event { isKey = true, keyCode = KeyCode.S };
        Inputs.Display(true);
        Assert.Equal("Fire;S;115;F;102;0", Inputs.inputs[1].Print());
        GUI.click = "Options";
        // Options leaves for the options screen with 2 and saves the new binding.
        Assert.Equal(2, Inputs.Display(true));
        Assert.Equal(Inputs.Save(), PlayerPrefs.GetString("Inputs"));
        GUI.click = "Defaults";
        // Defaults puts Fire back on F alone.
        Inputs.Display(true);
        Assert.Equal("Fire;F;102;;0;0", Inputs.inputs[1].Print());
        GUI.click = "Continue";
        Assert.Equal(0, Inputs.Display(true));
        Assert.Equal(Inputs.Save(), PlayerPrefs.GetString("Inputs"));
    }

    [Fact]
    public void ALockedNameReadsAsIdleAndIsHiddenUntilUnlocked () {
        Host.Start(false);
        Input.held.Add(KeyCode.Space);
        Input.held.Add(KeyCode.D);
        // Jump is locked by name, and GetButton(0), Jump's index, reads idle too.
        Inputs.Lock("Jump");
        Inputs.Lock("Horizontal");
        Assert.False(Inputs.GetButton("Jump"));
        Assert.False(Inputs.GetButton(0));
        Assert.Equal(0f, Inputs.GetAxis("Horizontal"));
        // Axis locks sit after the inputs.
        Assert.Equal(4, Inputs.Locked("Horizontal"));
        // The controls page draws no button for a locked input.
        Inputs.Display(true);
        Assert.DoesNotContain("[Jump]", GUI.drawn);
        Inputs.Unlock("Jump");
        Inputs.Unlock("Horizontal");
        Assert.True(Inputs.GetButton("Jump"));
        Assert.Equal(1f, Inputs.GetAxis("Horizontal"));
    }
}
