/*
 * Adds helpers that run an action later through a coroutine on the given behaviour. The action
 * runs after a number of seconds, after a number of frames, or once a condition turns false.
 */
using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtend
{
    public static void WaitTime(this MonoBehaviour behaviour, Action action, float seconds)
    {
        behaviour.StartCoroutine(AfterSeconds(action, seconds));
    }

    public static void WaitFrame(this MonoBehaviour behaviour, Action action, int frames)
    {
        behaviour.StartCoroutine(AfterFrames(action, frames));
    }

    public static void WaitWhile(this MonoBehaviour behaviour, Func<bool> condition, Action action)
    {
        behaviour.StartCoroutine(AfterCondition(condition, action));
    }

    private static IEnumerator AfterSeconds(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }

    /// <summary>
    /// A coroutine runs until its first yield, so zero or negative frames run the action at once,
    /// inside the StartCoroutine call.
    /// </summary>
    private static IEnumerator AfterFrames(Action action, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            yield return null;
        }
        action();
    }

    private static IEnumerator AfterCondition(Func<bool> condition, Action action)
    {
        while (condition())
        {
            yield return null;
        }
        action();
    }
}
