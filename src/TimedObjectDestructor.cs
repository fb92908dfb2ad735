/*
 * Destroys its game object timeOut seconds after Awake, optionally detaching children first so
 * they survive the destruction.
 */
using UnityEngine;

[System.Serializable]
public class TimedObjectDestructor : MonoBehaviour {

    public float timeOut = 1;

    public bool detachChildren = false;

    // Use this for initialization
    void Awake () {
        Invoke ("DestroyNow", timeOut);
    }

    void DestroyNow () {
        if (detachChildren) {
            transform.DetachChildren ();
        }
        DestroyObject (gameObject);
    }
}
