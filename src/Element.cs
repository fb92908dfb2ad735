/*
 * Describes one GUI control and serializes its rect, type and funct separated by semicolons,
 * appending x and y only for slider types.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class Element
{
	public Rect rect;
	public string type;
	public string funct;
	public float x;
	public float y;

	public Element () {
		type = "Button";
	}

	public virtual string Print() {
		return rect.x + ";" + rect.y + ";" + rect.width + ";" + rect.height + ";" + type + ";" + funct + (type.Contains("Slider") ? ";" + x + ";" + y : string.Empty);
	}
}
