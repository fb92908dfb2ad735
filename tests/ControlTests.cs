/*
 * Tests Control, the handheld side, through Host. Each test starts a fresh scene, connects
 * handhelds by number, and sends Joy, Gyro, ButtonPress and Slider with a sender built by
 * Host.From. It then checks what Inputs reads and the RPCs recorded in NetworkView.sent. The order
 * in which handhelds connect matters: in multiplayer the slot a handheld gets becomes the digit
 * that ends its axis and button names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ControlTests {

    [Fact]
    public void AConnectingHandheldGetsASlotItsLayoutAndTheImageInChunks () {
        GameObject go = Host.Start(true);
        Control control = go.GetComponent<Control>();
        // 4096 bytes make 5464 base64 characters: two chunks.
        control.image = new Texture2D(32, 32);
        // The remote press comes before any handheld connects; the test expects connecting to
        // leave Fire unheld.
        go.SendMessage("Pressed", "Fire");
        Host.Connect(go, 7);
        Assert.True(control.activated);
        Assert.False(Inputs.GetButton("Fire"));
        List<RPCCall> sent = go.GetComponent<NetworkView>().sent;
        // On a connect the calls go out in this order: the gyro switch, the layout, the joysticks,
        // the image size and two image chunks.
        Assert.Equal(new[] { "EnableGyro", "SetElements", "SetJoysticks", "SetImage", "SetImageData", "SetImageData" }, sent.ConvertAll(c => c.name));
        // Each Element is one $-ended record; the Shoot element has no type and goes out as
        // Button, and the slider adds its x and y, here 2 and 0.
        Assert.Equal("0;0;0;0;Button;Shoot$0;0;0;0;Slider;Volume;2;0$", sent[1].args[0]);
        Assert.Equal("0;1000;0;0;Joy0;0$", sent[2].args[0]);
        // SetImage goes only to the new handheld, with the chunk count 2 and the 32 by 32 size.
        Assert.Equal(new object[] { 2, 32, 32 }, sent[3].args);
        Assert.Equal(new NetworkPlayer(7), sent[3].destination);
        // 4096 bytes make ceil(4096 / 3) * 4 = 5464 base64 characters; a first chunk of 4095
        // leaves 1369 for the second.
        Assert.Equal(new object[] { 0, Convert.ToBase64String(new byte[4096]).Substring(0, 4095) }, sent[4].args);
        Assert.Equal(new object[] { 1, Convert.ToBase64String(new byte[4096]).Substring(4095) }, sent[5].args);
        Assert.Equal(1, control.Connections());
        Assert.Equal(new NetworkPlayer(7), control.GetPlayer(0));
        // Disconnecting deactivates Control and empties the player's slot to an empty string.
        Host.Disconnect(go, 7);
        Assert.False(control.activated);
        Assert.Equal(string.Empty, control.players[0]);
        // A stopped server no longer runs FixedUpdate, yet its handheld reads as gone.
        Host.Connect(go, 7);
        // The handheld is still connected here, so it is StopServer alone that is expected to make
        // ControlActive false.
        control.StopServer();
        Assert.False(Inputs.ControlActive());
    }

    [Fact]
    public void InMultiplayerEachHandheldDrivesItsOwnSuffixedStickTiltAndButtons () {
        GameObject go = Host.Start(true);
        Control control = go.GetComponent<Control>();
        control.multiplayer = true;
        control.checkGyro = true;
        Host.Connect(go, 5);
        Host.Connect(go, 6);
        // Handheld 6 joined second, so it holds slot 1 and its names end in 1.
        Assert.Equal(1, control.GetID("6"));
        // The joystick's vertical name is Forward, so Joy's second value, 1, goes to Forward1 and
        // Forward0 stays at 0.
        control.Joy("Joy0", 0, 1, Host.From(6));
        Assert.Equal(0f, Inputs.GetAxis("Forward0"));
        Assert.Equal(1f, Inputs.GetAxis("Forward1"));
        // The tilt is read through xaxis TiltX with the slot digit appended.
        control.Gyro(new Vector3(0.25f, 0, 0), Host.From(6));
        Assert.Equal(0.25f, control.CheckGyro("TiltX1"));
        Assert.Equal(0f, control.CheckGyro("TiltX0"));
        control.ButtonPress("Fire", 1, Host.From(6));
        Assert.True(Inputs.GetButton("Fire1"));
        Assert.False(Inputs.GetButton("Fire0"));
        // A name with no slot digit is no tilt axis.
        Assert.Equal(0f, Inputs.GetAxis("Horizontal"));
        // A reconnect keeps its slot's Joys, so a later slot still gets its own.
        for (int i = 0; i < 2; i++) { Host.Disconnect(go, 6); Host.Connect(go, 6); }
        // After the reconnects of 6, handheld 8 still gets slot 2 and reads as Forward2.
        Host.Connect(go, 8);
        control.Joy("Joy0", 0, 1, Host.From(8));
        Assert.Equal(1f, Inputs.GetAxis("Forward2"));
    }

    /// <summary>
    /// Records which of its functions Slider reaches; both are private and are found by name.
    /// </summary>
    class Receiver : MonoBehaviour {
        public List<string> calls = new List<string>();
        void Volume (float value) { calls.Add("Volume " + value); }
        void Shoot (float value) { calls.Add("Shoot " + value); }
    }

    [Fact]
    public void HandheldButtonsReachInputsAndSlidersOnlyTheirFunction () {
        GameObject go = Host.Start(true);
        Receiver receiver = go.AddComponent<Receiver>();
        Control control = Host.Connect(go, 1);
        control.ButtonPress("Fire", 1, Host.From(1));
        Assert.True(Inputs.GetButton("Fire"));
        control.ButtonPress("Fire", 0, Host.From(1));
        Assert.False(Inputs.GetButton("Fire"));
        Assert.True(Inputs.GetButtonUp("Fire"));
        // Volume is laid out as a slider and Shoot as a button, so only Volume is expected to be
        // called.
        control.Slider("Volume", 3);
        control.Slider("Shoot", 3);
        Assert.Equal(new[] { "Volume 3" }, receiver.calls);
    }

    [Fact]
    public void SetColorAndSendInfoGoToTheSetDestination () {
        GameObject go = Host.Start(true);
        Control control = Host.Connect(go, 3);
        List<RPCCall> sent = go.GetComponent<NetworkView>().sent;
        sent.Clear();
        // SetDestination takes an RPCMode or a single player, and later SetColor and SendInfo go
        // there.
        control.SetDestination(RPCMode.Others);
        control.SetColor(1, 2, 3);
        control.SetDestination(control.GetPlayer(0));
        control.SendInfo(10, 20, 30, 40, "hi", 2);
        Assert.Equal("SetColor", sent[0].name);
        Assert.Equal(RPCMode.Others, sent[0].destination);
        Assert.Equal(new object[] { 1, 2, 3 }, sent[0].args);
        Assert.Equal("SendInfo", sent[1].name);
        Assert.Equal(new NetworkPlayer(3), sent[1].destination);
        // The int 2 passed as SendInfo's last argument is expected back as the float 2f.
        Assert.Equal(new object[] { 10, 20, 30, 40, "hi", 2f }, sent[1].args);
    }
}
