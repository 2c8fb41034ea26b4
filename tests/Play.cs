/*
 * Resets static engine state, loads a scene and steps it frame by frame for the tests, which call
 * Load from their constructors, so tests run one at a time. The other helpers query or drive the
 * loaded scene.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test from a freshly loaded scene and plays it as the console does.
/// </summary>
static class Play
{
    public static void Load(string scene)
    {
        // Clearing events and errors first keeps the previous test from leaking in; the fixed seed
        // makes random choices repeat.
        UIInterface.ClearAllEvents();
        Engine.Errors.Clear();
        UnityEngine.Random.InitState(7);
        Scenes.Register();
        Engine.LoadScene(scene);
        Engine.Frame();
    }

    public static bool Active(string name) => GameObject.Find(name) != null;

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    public static string Text(string name) => Find<TMP_Text>(name).text;

    /// <summary>
    /// The sprite an active object shows, or null.
    /// </summary>
    public static string Sprite(string name) => Active(name) ? Find<Image>(name).sprite?.name : null;

    public static void Until(Func<bool> condition, float seconds = 30)
    {
        // Time grows by each frame's delta; a condition that is already true steps no frames.
        for (float time = 0; !condition(); time += Time.deltaTime)
        {
            Assert.True(time < seconds, "timed out");
            Engine.Frame();
        }
    }

    public static object Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    public static void Drag(string from, string to)
    {
        Assert.True(Engine.Down(from));
        Assert.True(Engine.Up(to));
        Engine.Frame();
    }
}
