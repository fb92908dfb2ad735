/*
 * Checks that a timed destructor destroys its object only after a 2-unit timeout, and that a child
 * survives only when detachChildren is set.
 */
using UnityEngine;
using Xunit;

public class TimedObjectDestructorTests {

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ItDestroysItsObjectAfterTimeOutAndDetachedChildrenAreLeft (bool detachChildren) {
        GameObject go = new GameObject();
        TimedObjectDestructor destructor = go.AddComponent<TimedObjectDestructor>();
        destructor.timeOut = 2;
        destructor.detachChildren = detachChildren;
        GameObject child = new GameObject();
        child.transform.parent = go.transform;
        go.SendMessage("Awake");
        Time.Advance(1.5f);
        Assert.True(go);
        Time.Advance(1);
        Assert.False(go);
        // Destroyed Unity objects convert to false, so the child's truth value must equal
        // detachChildren.
        Assert.Equal(detachChildren, (bool)child);
    }
}
