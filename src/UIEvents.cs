/*
 * Declares a ContentType enum and a static event hub. Game code calls GroundContact, Crash or
 * LevelFinished, which each invoke the handlers subscribed to the matching static Action.
 */
using System;
using UnityEngine;

public enum ContentType
{
    Time,
    Number,
    Score
}

public class EventManager : MonoBehaviour
{
    public static Action OnGroundContact;
    public static Action OnCrash;
    public static Action OnLevelFinished;

    public static void GroundContact()
    {
        // The null check skips the call when nothing is subscribed, because invoking a null Action
        // throws.
        if (OnGroundContact != null)
        {
            OnGroundContact();
        }
    }

    public static void Crash()
    {
        if (OnCrash != null)
        {
            OnCrash();
        }
    }

    public static void LevelFinished()
    {
        if(OnLevelFinished != null)
        {
            OnLevelFinished();
        }
    }
}
