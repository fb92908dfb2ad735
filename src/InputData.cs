/*
 * Holds an input binding's name, two strings and three key codes, set to empty or KeyCode.None by
 * default, and serializes them as one semicolon-separated line with the key codes as integers.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class InputData
{
	public string name;
	public string primary;
	public KeyCode primarykeycode;
	public string secondary;
	public KeyCode secondarykeycode;
	public KeyCode tertiarykeycode;

	public InputData () {
		name = string.Empty;
		primary = string.Empty;
		secondary = string.Empty;
		primarykeycode = KeyCode.None;
		secondarykeycode = KeyCode.None;
		tertiarykeycode = KeyCode.None;
	}

	public virtual string Print () {
		return name + ";" + primary + ";" + (int)primarykeycode + ";" + secondary + ";" + (int)secondarykeycode + ";" + (int)tertiarykeycode;
	}
}
