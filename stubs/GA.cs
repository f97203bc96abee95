// Stand-in for the GameAnalytics plugin: records each event and prints it; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GA
{
    public static List<string> events = new List<string>();

    public static void Log(string eventName)
    {
        events.Add(eventName);
        Debug.Log("GA: " + eventName);
    }
}
