/*
 * Gives every engine test a fresh, empty scene and its own PlayerPrefs file, plus helpers that
 * build game objects and compare floats and vectors within a tolerance. The assembly attribute
 * runs tests one at a time because the engine state each constructor resets is static and shared.
 */
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The engine's state is static, as Unity's is: each test starts from an empty scene and fresh
// PlayerPrefs.
public abstract class EngineTest
{
    /// <summary>
    /// A new Guid per test instance keeps one test's saved prefs out of every other test, while a
    /// test that calls Engine.Reset(prefsPath) again rereads the same file, as a restarted game
    /// would.
    /// </summary>
    protected string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected EngineTest()
    {
        Engine.Reset(prefsPath);
        Engine.frameTime = 1f / 60f;
        Engine.sceneBuilder = null;
    }

    protected static GameObject Make(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // worldPositionStays is false, so the child keeps its default local pose instead of being
        // recomputed against the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    protected static void Near(float expected, float actual, float tolerance = 0.01f)
    {
        // The default tolerance is 0.01, so Near(30, 30.009f) passes and Near(30, 30.02f) fails.
        Xunit.Assert.True(Math.Abs(expected - actual) <= tolerance, "expected " + expected + " but was " + actual);
    }
    protected static void Near(Vector3 expected, Vector3 actual)
    {
        Xunit.Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + " but was " + actual);
    }
}

// Takes what UIButtonDragMessage and UIButtonMessage send.
public class Receiver : MonoBehaviour
{
    public GameObject received;
    public int calls;
    void OnDragged(GameObject sender) { received = sender; calls++; }
}
