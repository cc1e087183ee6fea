// Stand-in for UnityEngine.Time, UnityEngine.Debug and UnityEngine.LogType, written for this project.
// Time is advanced by UnityStandIn.Host.Step; Debug writes to the console (unless Host.EchoLog is false)
// and records every message in Host.LogMessages / raises Host.Logged.
using System;
using UnityStandIn;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public sealed class Time
    {
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_Realtime;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float realtimeSinceStartup => (float)s_Realtime;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }

        internal static void ResetClock()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_Realtime = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            fixedTime = 0f;
        }

        internal static void Advance(float dt)
        {
            float scale = timeScale < 0f ? 0f : timeScale;
            deltaTime = dt * scale;
            unscaledDeltaTime = dt;
            s_Time += deltaTime;
            s_UnscaledTime += dt;
            // realtimeSinceStartup advances only by the stepped dt in this stub, unlike Unity,
            // where it follows wall-clock time.
            s_Realtime += dt;
            // fixedTime here just follows the scaled time of each frame, unlike Unity, where it
            // advances in steps of fixedDeltaTime as FixedUpdate runs.
            fixedTime = (float)s_Time;
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Host.WriteLog(LogType.Log, message);

        /// <summary>
        /// The context argument is ignored in this stub; Unity uses it to link the message to an
        /// object in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Host.WriteLog(LogType.Log, message);

        public static void LogWarning(object message) => Host.WriteLog(LogType.Warning, message);

        public static void LogWarning(object message, Object context) => Host.WriteLog(LogType.Warning, message);

        public static void LogError(object message) => Host.WriteLog(LogType.Error, message);

        public static void LogError(object message, Object context) => Host.WriteLog(LogType.Error, message);

        public static void LogException(Exception exception) => Host.WriteLog(LogType.Exception, exception);

        public static void LogException(Exception exception, Object context) => Host.WriteLog(LogType.Exception, exception);
    }
}

namespace UnityStandIn
{
    public static partial class Host
    {
        /// <summary>One logged message.</summary>
        public struct LogEntry
        {
            public UnityEngine.LogType type;
            public string message;

            public override string ToString() => type + ": " + message;
        }

        /// <summary>Every message logged since the last Reset (or ClearLog).</summary>
        public static readonly System.Collections.Generic.List<LogEntry> LogMessages = new System.Collections.Generic.List<LogEntry>();

        /// <summary>Raised for every message logged through UnityEngine.Debug.</summary>
        public static event Action<UnityEngine.LogType, string> Logged;

        /// <summary>When false, Debug output is not written to the console.</summary>
        public static bool EchoLog = true;

        public static void ClearLog() => LogMessages.Clear();

        internal static void WriteLog(UnityEngine.LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            LogMessages.Add(new LogEntry { type = type, message = text });
            if (EchoLog)
            {
                string prefix = type == UnityEngine.LogType.Log ? "" : "[" + type + "] ";
                Console.WriteLine(prefix + text);
            }
            Logged?.Invoke(type, text);
        }
    }
}
