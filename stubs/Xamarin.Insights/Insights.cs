// Stand-in for the Xamarin.Insights analytics SDK (discontinued, not to be had): it keeps what it is given and sends nothing.
using System;
using System.Collections.Generic;

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity
        {
            Warning,
            Error,
        }

        public static bool IsInitialized { get; private set; }

        public static List<string> Calls { get; } = new List<string>();

        public static void Initialize(string apiKey, object context, bool startNewSession)
        {
            IsInitialized = true;
            Calls.Add("Initialize");
        }

        /// <summary>
        /// Traits, like Track's data, are dropped here rather than sent to the service as the real
        /// SDK does; only the user id is recorded.
        /// </summary>
        public static void Identify(string userId, Dictionary<string, string> traits)
        {
            Calls.Add("Identify " + userId);
        }

        public static void Track(string eventName, Dictionary<string, string> data)
        {
            Calls.Add("Track " + eventName);
        }

        public static void Report(Exception exception, Severity severity)
        {
            Calls.Add("Report " + severity + " " + exception.Message);
        }
    }
}
