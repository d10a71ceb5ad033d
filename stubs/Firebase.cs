// Stand-in for Firebase: Analytics (Firebase.Analytics: events are recorded and printed) and Cloud
// Messaging (Firebase.Messaging: push messages arrive through Deliver, which the host's `push` uses).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public Parameter(string name, long value)
        {
            Name = name;
            Value = value;
        }

        public Parameter(string name, double value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }

        public override string ToString()
        {
            return Name + "=" + Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    public static class FirebaseAnalytics
    {
        private static readonly List<string> loggedEvents = new List<string>();

        // Every event logged, as "name a=1 b=x", oldest first.
        public static IReadOnlyList<string> LoggedEvents => loggedEvents;

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string line = name;
            // Any event name and any number of parameters are recorded here, without the limits on
            // names and parameter counts that Firebase Analytics checks.
            if (parameters != null && parameters.Length > 0)
            {
                line += " " + string.Join(" ", parameters.Select(parameter => parameter.ToString()));
            }
            loggedEvents.Add(line);
            Debug.Log("[analytics] " + line);
        }

        internal static void ResetState()
        {
            loggedEvents.Clear();
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public IDictionary<string, string> Data;
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message;
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        // Delivers a push message carrying this data to the game's MessageReceived handlers.
        public static void Deliver(IDictionary<string, string> data)
        {
            var copy = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
            var message = new FirebaseMessage { Data = copy };
            string text = string.Join(" ", message.Data.Select(pair => pair.Key + "=" + pair.Value));
            Debug.Log("[messaging] message received: " + text
                + (MessageReceived == null ? " (no handler)" : ""));
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs { Message = message });
        }

        internal static void ResetState()
        {
            MessageReceived = null;
        }
    }
}
