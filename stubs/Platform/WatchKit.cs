// Stand-in for the WatchKit bridge: no watch is paired, so a value asked for is answered empty (nothing received) unless it was stored; one test hook stands for the watch sending a value.
using System.Collections.Generic;
using UnityEngine;

public enum WatchKitString
{
    GEMS_RECEIVED
}

public static class WatchKitUnityManager
{
    private static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();

    /// <summary>
    /// Answers the value stored under the key ("" when none) by sending it as the argument of
    /// the named method to the GameObject of the given name.
    /// </summary>
    public static void TryGetValue(string key, string gameObjectName, string methodName)
    {
        string value;
        if (!s_values.TryGetValue(key, out value))
        {
            value = "";
        }
        GameObject receiver = GameObject.Find(gameObjectName);
        if (receiver == null)
        {
            Debug.LogWarning("[WatchKit] TryGetValue " + key + ": no GameObject named " + gameObjectName);
            return;
        }
        receiver.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
    }

    public static void SetValue(string key, string value)
    {
        s_values[key] = value;
        Debug.Log("[WatchKit] SetValue " + key + " = " + value);
    }

    /// <summary>
    /// Test hook, for a test's own call only: stands for the watch app storing a value (such as
    /// gem potions sent from the watch). Nothing in the game or the Player calls it.
    /// </summary>
    public static void SimulateValueFromWatch(string key, string value)
    {
        s_values[key] = value;
    }
}
