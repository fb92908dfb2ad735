/*
 * Defines an on-screen joystick whose layout is serialized for clients and whose axes are read by
 * name.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class Joystick
{
	public Rect rect;
	public float x;
	public float y;
	public string name;
	public int type;
	public string horizontal;
	public string vertical;

	public virtual void Set(  float X,   float Y) {
		x = X;
		y = Y;
	}

	public virtual string Print(  object k) {
		// Overwrites name with k, so any Joys created afterwards copies this name.
		name = (string)RuntimeServices.Coerce(k, typeof(string));
		// y is flipped against a height of 1000: y 100 with height 200 gives 700.
		return rect.x + ";" + (1000 - (rect.y + rect.height)) + ";" + rect.width + ";" + rect.height + ";" + name + ";" + type;
	}

	public virtual float Check(  object nam) {
		if (!Equals(nam, horizontal)) {
			if (!Equals(nam, vertical))
				return 0;
			return y;
		}
		return x;

	}
}
