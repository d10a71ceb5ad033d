// Stand-in for the OneSignal push service: the player's consent and local notifications scheduled
// some seconds ahead (recorded and printed).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class OneSignal
{
    private static readonly List<string> scheduledNotifications = new List<string>();

    public static bool UserProvidedConsent { get; private set; }

    // Every notification scheduled, as "in <n>s: <message>", oldest first.
    public static IReadOnlyList<string> ScheduledNotifications => scheduledNotifications;

    public static void UserDidProvideConsent(bool consent)
    {
        UserProvidedConsent = consent;
        Debug.Log("[push] consent " + (consent ? "given" : "withdrawn"));
    }

    public static void ScheduleNotification(string message, double delaySeconds)
    {
        string line = "in " + delaySeconds.ToString(CultureInfo.InvariantCulture) + "s: " + message;
        scheduledNotifications.Add(line);
        Debug.Log("[push] " + line);
    }

    internal static void ResetState()
    {
        scheduledNotifications.Clear();
        UserProvidedConsent = false;
    }
}
