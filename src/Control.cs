/*
 * Runs a Unity network server that passes remote controller input to a target component.
 * StartServer sizes the per-player arrays. OnPlayerConnected assigns the player a slot, sends the
 * GUI, joystick and image layout to clients, and creates Joys records for that slot. Incoming RPCs
 * (Joy, Gyro, ButtonPress, Slider) then update those records or forward messages to target, and
 * game code reads them through GetAxis and GetMotion. StartServer must run before any connection
 * or RPC, because players, movement and checkJoysticks are only created there.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class Control : MonoBehaviour
{
	public bool activated;
	public bool checkGyro;
	public string xaxis;
	public string yaxis;
	public string zaxis;
	public Element[] gui;
	private Vector3[] movement;
	public Component target;
	public Joystick[] joysticks;
	public string imageURL;
	public Texture2D image;
	public bool multiplayer;
	public int maxPlayers;
	public string[] players;
	public object destination;
	private Array checkJoysticks;

	public Control () {
		imageURL = string.Empty;
		maxPlayers = 4;
	}

	public virtual void StartServer () {
		enabled = true;
		// Listens on port 25000 for up to maxPlayers connections.
		Network.InitializeServer(maxPlayers, 25000, Network.HavePublicAddress());
		players = new string[maxPlayers];
		movement = new Vector3 [maxPlayers];
		checkJoysticks = new Array();
		// An empty string marks a free slot; OnPlayerConnected searches for it and
		// OnPlayerDisconnected restores it.
		for (int i = 0; i < players.Length; i++)players[i] = string.Empty;
	}

	public virtual void StopServer () {
		Network.Disconnect();
		enabled = false;
		// FixedUpdate stops with the component, so it can no longer clear this.
		activated = false;
	}

	public virtual void FixedUpdate () {
		if (Network.connections.Length > 0)
			activated = true;
		else
			activated = false;
	}

	[RPC]
	public virtual void Joy (  string nam,   float x,   float y,   NetworkMessageInfo info) {
		for (int i = 0; i < checkJoysticks.length; i++) {
			// In multiplayer the sender's slot is appended, so "Joy0" sent by the player in slot 2
			// matches the record "Joy02"; only the first match is updated.
			if (((Joys)checkJoysticks[i]).name == nam + (!multiplayer ? string.Empty : string.Empty + GetID(info.sender.ToString()))) {
				((Joys)checkJoysticks[i]).Set(x, y);
				break;
			}
		}
	}

	public virtual Vector3 GetMotion () {
		// Reads slot 0 only, and resets it to zero while no client is connected.
		if (!activated)
			movement[0] = Vector3.zero;
		return movement[0];
	}

	public virtual void OnPlayerDisconnected (  NetworkPlayer player) {
		for (int i = 0; i < players.Length; i++) {
			if (players[i] == player.ToString()) {
				players[i] = string.Empty;
				break;
			}
		}
	}

	public virtual void OnPlayerConnected (  NetworkPlayer player) {
		target.SendMessage("ClearMe");
		EnableGyro(checkGyro);
		// Stays -1 when every slot is taken; the player is then not recorded, and in multiplayer
		// its Joys names get the suffix "-1".
		int index = -1;
		for (int i = 0; i < players.Length; i++) {
			if (players[i] == string.Empty) {
				index = i;
				break;
			}
		}
		Debug.Log(index + ":" + player.ToString());
		if (index != -1)
			players[index] = player.ToString();
		// These layout RPCs go to every other peer, not just the new player.
		networkView.RPC("SetElements", RPCMode.Others, PrintElements());
		networkView.RPC("SetJoysticks", RPCMode.Others, PrintJoysticks());
		if (image != null) {
			if (imageURL == string.Empty) {
				// The PNG is Base64-encoded once and cached in imageURL, so later connections
				// reuse the same string.
				byte[] bytes = image.EncodeToPNG();
				imageURL = System.Convert.ToBase64String(bytes);
				Debug.Log(imageURL.Length);
			}

			// Sends the chunk count first: 10000 characters gives 10000/4095+1 = 3 chunks of 4095,
			// 4095 and 1810. Exactly 8190 characters also gives 3, with an empty last chunk.
			networkView.RPC("SetImage", player, imageURL.Length / 4095 + 1, image.width, image.height);
			string tempImageURL = imageURL;

			for (int i = 0; i < imageURL.Length / 4095 + 1; i++) {
				if (tempImageURL.Length >= 4095) {
					networkView.RPC("SetImageData", player, i, tempImageURL.Substring(0, 4095));
					tempImageURL = tempImageURL.Substring(4095, tempImageURL.Length-4095);
				} else {
					networkView.RPC("SetImageData", player, i, tempImageURL.Substring(0, tempImageURL.Length));
					break;
				}
			}
		}
		// New Joys are added only for a slot that has none yet, up to one set per possible player.
		if (checkJoysticks.length < joysticks.Length * maxPlayers && !HasJoys(index)) {
			for (int i = 0; i < joysticks.Length; i++) {
				checkJoysticks.Push(new Joys(joysticks[i]));
				// Appending the slot to the name and axis names lets GetAxis select one player's
				// stick, e.g. an axis name followed by "2".
				if (multiplayer) {
					((Joys)checkJoysticks[checkJoysticks.length - 1]).name = ((Joys)checkJoysticks[checkJoysticks.length - 1]).name + (string.Empty + index);
					((Joys)checkJoysticks[checkJoysticks.length - 1]).horizontal = ((Joys)checkJoysticks[checkJoysticks.length - 1]).horizontal + (string.Empty + index);
					((Joys)checkJoysticks[checkJoysticks.length - 1]).vertical = ((Joys)checkJoysticks[checkJoysticks.length - 1]).vertical + (string.Empty + index);
				}
			}
		}
	}

	public virtual int Connections () {
		return Network.connections.Length;
	}

	public virtual string PrintElements () {
		string temp = string.Empty;
		for (int i = 0; i < gui.Length; i++) {
			temp = temp + gui[i].Print() + "$";
			Debug.Log(gui[i].Print());
		}
		return temp;
	}

	public virtual string PrintJoysticks () {
		string temp = string.Empty;
		for (int i = 0; i < joysticks.Length; i++)
			temp = temp + joysticks[i].Print("Joy" + i) + "$";
		return temp;
	}

	public virtual int GetID(  string player) {
		for (int i = 0; i < players.Length; i++) {
			if (players[i] == player) {
				return i;
			}
		}
		// An unknown sender maps to slot 0, so its input is treated as slot 0's.
		return 0;
	}

	/// <summary>
	/// joysticks[0].name is the "Joy0" that PrintJoysticks writes, so this depends on
	/// PrintJoysticks running earlier in OnPlayerConnected.
	/// </summary>
	private bool HasJoys (  int index) {
		for (int i = 0; i < checkJoysticks.length; i++) {
			// A slot's set is named after the first joystick, suffixed with the slot in multiplayer.
			if (((Joys)checkJoysticks[i]).name == joysticks[0].name + (!multiplayer ? string.Empty : string.Empty + index))
				return true;
		}
		return false;
	}

	public virtual void SetTarget(Component tar) {
		target = tar;
	}

	[RPC]
	public virtual void Gyro (  Vector3 pos,   NetworkMessageInfo info) {
		// Stores the sender's vector in its slot; GetAxis reads it back through CheckGyro.
		if (!multiplayer)
			movement[0] = pos;
		else
			movement[GetID(info.sender.ToString())] = pos;
	}

	public virtual void SetDestination(  object dest) {
		destination = dest;
	}

	[Boo.Lang.DuckTyped]
	public virtual object GetPlayer (  object nr) {
		// Maps a slot number to the live connection recorded there, or null when none matches.
		for (int i = 0; i < Network.connections.Length; i++) {
			if (Network.connections[i].ToString() == players[RuntimeServices.UnboxInt32(nr)])
				return Network.connections[i];
		}
		return null;
	}

	[RPC]
	public virtual void SetColor (  int r,   int g,   int b) {
		// Passes the call on to whatever SetDestination stored, with the RPC resolved at runtime
		// because destination is an object.
		UnityRuntimeServices.Invoke(networkView, "RPC", new object[] { "SetColor", destination, r, g, b }, typeof(MonoBehaviour));
	}

	[RPC]
	public virtual void SendInfo (  int x,   int y,   int width,   int height,   string message,   float timer) {
		UnityRuntimeServices.Invoke(networkView, "RPC", new object[] { "SendInfo", destination, x, y, width, height, message, timer }, typeof(MonoBehaviour));
	}

	/// <summary>
	/// These empty handlers give the RPC names sent to clients a matching definition on this view.
	/// </summary>
	[RPC]
	public virtual void AllocateID (  NetworkViewID nr) {}

	[RPC]
	public virtual void SetElements (  string elements) {}

	[RPC]
	public virtual void SetJoysticks (  string elements) {}

	[RPC]
	public virtual void SetImage (  int length,   int width,   int height) {}

	[RPC]
	public virtual void SetImageData (  int nr,   string data) {}

	[RPC]
	public virtual void ButtonPress (  string nam,   int down,   NetworkMessageInfo info) {
		if (target != null) {
			// A value of 1 means pressed; any other value is sent as a release.
			if (down == 1)
				target.SendMessage("Pressed", nam + (!multiplayer ? string.Empty : string.Empty + GetID(info.sender.ToString())));
			else
				target.SendMessage("Released", nam + (!multiplayer ? string.Empty : string.Empty + GetID(info.sender.ToString())));
		}
	}

	[RPC]
	public virtual void Slider (  string nam,   float value) {
		// Limits the forwarded message names to the funct of Slider elements in gui.
		if (target != null && IsSliderFunction(nam))
			target.SendMessage(nam, value);
	}

	private bool IsSliderFunction (  string nam) {
		if (gui == null || string.IsNullOrEmpty(nam))
			return false;
		for (int i = 0; i < gui.Length; i++) {
			if (gui[i] != null && gui[i].type != null && gui[i].type.Contains("Slider") && gui[i].funct == nam)
				return true;
		}
		return false;
	}

	[RPC]
	public virtual void EnableGyro (  bool value) {
		// Forwards the flag to every other peer; OnPlayerConnected calls this with checkGyro.
		networkView.RPC("EnableGyro", RPCMode.Others, value);
	}

	[Boo.Lang.DuckTyped]
	public virtual object GetAxis (  string nam) {
		if (checkGyro) {
			float temp = CheckGyro(nam);
			// -2 is the value CheckGyro uses for "not a gyro axis", so a real reading of -2 falls
			// through to the joysticks.
			if (temp != -2)
				return temp;
		}
		// The first Joys with a nonzero value wins, so a stick resting at exactly zero falls
		// through; the result is 0 when none matches.
		for (int i = 0; i < checkJoysticks.length; i++) {
			float temp = ((Joys)checkJoysticks[i]).Check(nam);
			if (temp != 0)
				return temp;
		}
		return 0f;
	}

	public virtual float CheckGyro (  string nam) {
		if (!multiplayer)
			return nam == xaxis ? movement[0].x : nam == yaxis ? movement[0].y : nam == zaxis ? movement[0].z : -2;
		// The last character is the player slot, so only slots 0–9 parse; a name with no slot
		// digit is not a gyro axis.
		int i;
		if (!System.Int32.TryParse(nam.Substring(nam.Length - 1, 1), out i))
			return -2;
		string temp = nam.Substring(0, nam.Length - 1);
		// For "Tilt3", temp is "Tilt" and i is 3, so movement[3] is read.
		return temp == xaxis ? movement[i].x : temp == yaxis ? movement[i].y : temp == zaxis ? movement[i].z : -2;
	}
}
