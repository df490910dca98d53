// Stand-in for the game's analytics service: accepts every event the game sends and writes it to
// the log; nothing is sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AnalyticsManager
{
    public static void SendEvent(string eventName, Dictionary<string, object> parameters)
    {
        string data = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        Debug.Log("[Analytics] " + eventName + " {" + data + "}");
    }

    public static void TaskCompletes(string locationId, string taskType, string description, int amount = 0)
    {
        Debug.Log("[Analytics] task complete " + locationId + " " + taskType + ": " + description + " (" + amount + ")");
    }

    public static void TasksStart()
    {
        Debug.Log("[Analytics] tasks start");
    }

    public static void GemsSpent(string reason, string itemId, float gems)
    {
        Debug.Log("[Analytics] gems spent " + gems + " on " + itemId + ": " + reason);
    }

    public static void EconomyTransaction(string name, string description, float amount, string context)
    {
        Debug.Log("[Analytics] transaction " + name + ": " + description + " (" + amount + ") in " + context);
    }

    public static void SurvivorUnlock(string survivorId, string source)
    {
        Debug.Log("[Analytics] survivor unlock " + survivorId + " from " + source);
    }
}
