// Stand-in for UnityEngine (not Unity's code): Debug, LogType, ILogHandler/ILogger/Logger; the default handler writes to Console.Out.
using System;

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

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);

        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        /// <summary>
        /// Unity's ILogger also has logEnabled, filterLogType, IsLogTypeAllowed and Log overloads;
        /// this one adds only the handler.
        /// </summary>
        ILogHandler logHandler { get; set; }
    }

    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
        }

        public ILogHandler logHandler { get; set; }

        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            logHandler?.LogFormat(logType, context, format, args);
        }

        public void LogException(Exception exception, Object context)
        {
            logHandler?.LogException(exception, context);
        }
    }

    // Writes "[Log] msg", "[Warning] msg", "[Error] msg" or "[Exception] exception" lines.
    internal sealed class ConsoleLogHandler : ILogHandler
    {
        /// <summary>
        /// Ignores the context object, which the Unity Editor uses to highlight the object behind a
        /// log entry.
        /// </summary>
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string label = logType == LogType.Log ? "Log" : logType == LogType.Warning ? "Warning" : "Error";
            Console.Out.WriteLine("[" + label + "] " + string.Format(format, args));
        }

        public void LogException(Exception exception, Object context)
        {
            Console.Out.WriteLine("[Exception] " + exception);
        }
    }

    /// <summary>
    /// Unity's Debug also has Assert, LogAssertion, DrawLine, DrawRay and Break; none exist here.
    /// </summary>
    public static class Debug
    {
        private static readonly Logger s_logger = new Logger(new ConsoleLogHandler());

        public static ILogger unityLogger
        {
            get { return s_logger; }
        }

        public static ILogger logger
        {
            get { return s_logger; }
        }

        internal static void ResetLogHandler()
        {
            s_logger.logHandler = new ConsoleLogHandler();
        }

        private static void Write(LogType logType, object message, Object context)
        {
            s_logger.LogFormat(logType, context, "{0}", message == null ? "Null" : message.ToString());
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, context);
        }

        public static void LogFormat(string format, params object[] args)
        {
            s_logger.LogFormat(LogType.Log, null, format, args);
        }

        public static void LogFormat(Object context, string format, params object[] args)
        {
            s_logger.LogFormat(LogType.Log, context, format, args);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, context);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            s_logger.LogFormat(LogType.Warning, null, format, args);
        }

        public static void LogWarningFormat(Object context, string format, params object[] args)
        {
            s_logger.LogFormat(LogType.Warning, context, format, args);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, context);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            s_logger.LogFormat(LogType.Error, null, format, args);
        }

        public static void LogErrorFormat(Object context, string format, params object[] args)
        {
            s_logger.LogFormat(LogType.Error, context, format, args);
        }

        public static void LogException(Exception exception)
        {
            s_logger.LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            s_logger.LogException(exception, context);
        }
    }
}
