/*
 * Keeps a server-side copy of a Joystick's name, axis names and position, which Set updates and
 * Check reads.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class Joys
{
	public float x;
	public float y;
	public string name;
	public string horizontal;
	public string vertical;

	public Joys (  Joystick joy) {
		x = joy.x;
		y = joy.y;
		name = joy.name;
		horizontal = joy.horizontal;
		vertical = joy.vertical;
	}

	public virtual void Set(  float X,   float Y) {
		x = X;
		y = Y;
	}

	public virtual float Check(  object nam) {
		// Returns x when nam equals horizontal, y when it equals vertical, and otherwise 0.
		if (!Equals(nam, horizontal)) {
			if (!Equals(nam, vertical))
				return 0;
			return y;
		}
		return x;

	}
}
