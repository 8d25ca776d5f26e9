// Stand-in for the Firebase Analytics SDK (Firebase.Analytics): nothing is sent anywhere; each event
// is kept, with its parameters, in order in FirebaseAnalytics.Logged for the host to print and read.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string name;
        public readonly object value;

        public Parameter(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public Parameter(string name, double value)
        {
            this.name = name;
            this.value = value;
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventAppOpen = "app_open";

        /// <summary>
        /// Every event logged so far, in order; a screen change is kept as "screen_view".
        /// </summary>
        public static readonly List<KeyValuePair<string, Parameter[]>> Logged = new List<KeyValuePair<string, Parameter[]>>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Logged.Add(new KeyValuePair<string, Parameter[]>(name, parameters));
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            LogEvent("screen_view", new Parameter("screen_name", screenName), new Parameter("screen_class", screenClass));
        }
    }
}
