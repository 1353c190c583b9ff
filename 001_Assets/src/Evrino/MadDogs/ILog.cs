/*
 * Logging contract with Debug, Info, Warn and Error levels and a Fatal that takes only a format.
 * The Is*Enabled flags let callers skip building messages for disabled levels. The Format variants
 * take composite format arguments, and Warn and Error also accept an exception.
 */
using System;

namespace Evrino.MadDogs
{
    public interface ILog
    {
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarnEnabled { get; }
        bool IsErrorEnabled { get; }

        void Debug(object message);
        void DebugFormat(string format, params object[] args);
        void Info(object message);
        void InfoFormat(string format, params object[] args);
        void Warn(object message);
        void Warn(object message, Exception e);
        void WarnFormat(string format, params object[] args);
        void Error(object message);
        void Error(object message, Exception e);
        void ErrorFormat(string format, params object[] args);
        void FatalFormat(string format, params object[] args);
    }
}
