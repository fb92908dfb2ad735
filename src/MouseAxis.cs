/*
 * Reads a Unity "Mouse " + direction input axis and negates the value when inverted is set.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class MouseAxis : Axis
{
	public string direction;
	public float sensitivity;
	public bool inverted;

	public MouseAxis () {
		direction = string.Empty;
		sensitivity = 15.0f;
		classname = "MouseAxis";
	}

	public virtual float Get () {
		return Input.GetAxis("Mouse " + direction) * (!inverted ? 1 : -1);
	}

	public override string Print () {
		// Writes -1 when not inverted and 1 when inverted, and leaves out the base class's
		// positive and negative fields.
		return name + ";" + direction + ";" + sensitivity + ";" + (!inverted ? -1 : 1);
	}
}
