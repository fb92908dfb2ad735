/*
 * Holds a named axis with two integer values, serialized as name;positive;negative, plus a class
 * tag that subclasses overwrite.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class Axis
{
	public string name;
	public int positive;
	public int negative;
	protected string classname;

	public Axis () {
		name = string.Empty;
		classname = "Axis";
		positive = 0;
		negative = 0;
	}

	public virtual string Print () {
		return name + ";" + positive + ";" + negative;
	}

	public virtual string Class () {
		return classname;
	}
}
