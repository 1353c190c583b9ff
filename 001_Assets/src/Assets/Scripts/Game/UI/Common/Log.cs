/*
 * Static front for a logger named "Ui" that forwards each level's messages to it. The logger is
 * fetched once, when the class is first used.
 */
namespace Assets.Scripts.Game.UI.Common
{
    using System;
    using Assets.Plugins.Logs;
    using Evrino.MadDogs;

    public static class Log
    {
        private static readonly ILog Logger = UnityLogManager.Default.GetLogger("Ui");

        /// <summary>
        /// Lets callers skip building costly Info messages when that level is off.
        /// </summary>
        public static bool IsInfoEnabled
        {
            get { return Logger.IsInfoEnabled; }
        }

        public static void Debug(object message)
        {
            Logger.Debug(message);
        }

        public static void Info(object message)
        {
            Logger.Info(message);
        }

        public static void Warn(object message)
        {
            Logger.Warn(message);
        }

        public static void Error(object message)
        {
            Logger.Error(message);
        }

        public static void Error(object message, Exception exception)
        {
            Logger.Error(message, exception);
        }
    }
}
