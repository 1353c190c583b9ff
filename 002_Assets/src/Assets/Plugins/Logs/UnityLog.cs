/*
 * Named logger that writes every message through MemoryLogs. Each level has plain, exception and
 * format overloads; they all reduce the input to one string and end in LogInternal. LogInternal
 * prefixes the logger name, and MemoryLogs then adds the timestamp and level. Formatting uses the
 * manager's DefaultFormatProvider, read on each call, so changing it on the manager also affects
 * loggers that already exist.
 */
using System;
using System.Text;
using Evrino.MadDogs;
using GameDevWare.Serialization;

namespace Assets.Plugins.Logs
{
	public class UnityLog : ILog
	{
		/// <summary>
		/// Prefixed to every message; UnityLogManager passes the name it caches this instance
		/// under.
		/// </summary>
		private readonly string logName;
		private readonly UnityLogManager manager;

		public UnityLog(UnityLogManager manager, string logName)
		{
			if (logName == null) throw new ArgumentNullException("logName");
			if (manager == null) throw new ArgumentNullException("manager");

			this.manager = manager;
			this.logName = logName;
		}

		/// <summary>
		/// Set by UnityLogManager from its defaults when the logger is created, and by its
		/// SetEnabled.
		/// </summary>
		public bool IsDebugEnabled { get; set; }
		public bool IsInfoEnabled { get; set; }
		public bool IsWarnEnabled { get; set; }
		public bool IsErrorEnabled { get; set; }
		public bool IsFatalEnabled { get; set; }

		public void Debug(object message)
		{
			// A null message converts to an empty string, so the stored line holds only the logger
			// name.
			this.LogInternal("DEBUG", Convert.ToString(message, this.manager.DefaultFormatProvider));
		}

		public void Debug(object message, Exception exception)
		{
			// The exception overloads build one string first; e.g. for logger "HttpClient",
			// Debug("Saved", ex) stores "HttpClient  Saved " followed by ex.ToString(). The double
			// space comes from both the prefix and FormatMessage.
			this.Debug(this.FormatMessage(message, null, exception));
		}

		/// <summary>
		/// Arguments are formatted with the manager's DefaultFormatProvider, which is the invariant
		/// culture unless changed.
		/// </summary>
		public void DebugFormat(string format, params object[] args)
		{
			this.Debug(string.Format(this.manager.DefaultFormatProvider, format, args));
		}

		public void DebugFormat(string format, object arg0)
		{
			this.Debug(string.Format(this.manager.DefaultFormatProvider, format, arg0));
		}

		public void DebugFormat(string format, object arg0, object arg1)
		{
			this.Debug(string.Format(this.manager.DefaultFormatProvider, format, arg0, arg1));
		}

		public void DebugFormat(string format, object arg0, object arg1, object arg2)
		{
			this.Debug(string.Format(this.manager.DefaultFormatProvider, format, arg0, arg1, arg2));
		}

		/// <summary>
		/// A null provider falls back to the manager's DefaultFormatProvider.
		/// </summary>
		public void DebugFormat(IFormatProvider provider, string format, params object[] args)
		{
			this.Debug(string.Format(provider ?? this.manager.DefaultFormatProvider, format, args));
		}

		/// <summary>
		/// Same route as Debug, tagged INFO; Warn, Error and Fatal below differ only in the level
		/// string.
		/// </summary>
		public void Info(object message)
		{
			this.LogInternal("INFO", Convert.ToString(message, this.manager.DefaultFormatProvider));
		}

		public void Info(object message, Exception exception)
		{
			this.Info(this.FormatMessage(message, null, exception));
		}

		public void InfoFormat(string format, params object[] args)
		{
			this.Info(string.Format(this.manager.DefaultFormatProvider, format, args));
		}

		public void InfoFormat(string format, object arg0)
		{
			this.Info(string.Format(this.manager.DefaultFormatProvider, format, arg0));
		}

		public void InfoFormat(string format, object arg0, object arg1)
		{
			this.Info(string.Format(this.manager.DefaultFormatProvider, format, arg0, arg1));
		}

		public void InfoFormat(string format, object arg0, object arg1, object arg2)
		{
			this.Info(string.Format(this.manager.DefaultFormatProvider, format, arg0, arg1, arg2));
		}

		public void InfoFormat(IFormatProvider provider, string format, params object[] args)
		{
			this.Info(string.Format(provider ?? this.manager.DefaultFormatProvider, format, args));
		}

		public void Warn(object message)
		{
			this.LogInternal("WARN", Convert.ToString(message, this.manager.DefaultFormatProvider));
		}

		/// <summary>
		/// The exception is appended in full through its ToString, stack trace included.
		/// </summary>
		public void Warn(object message, Exception e)
		{
			this.Warn(this.FormatMessage(message, null, e));
		}

		public void WarnFormat(string format, params object[] args)
		{
			this.Warn(string.Format(this.manager.DefaultFormatProvider, format, args));
		}

		public void WarnFormat(string format, object arg0)
		{
			this.Warn(string.Format(this.manager.DefaultFormatProvider, format, arg0));
		}

		public void WarnFormat(string format, object arg0, object arg1)
		{
			this.Warn(string.Format(this.manager.DefaultFormatProvider, format, arg0, arg1));
		}

		public void WarnFormat(string format, object arg0, object arg1, object arg2)
		{
			this.Warn(string.Format(this.manager.DefaultFormatProvider, format, arg0, arg1, arg2));
		}

		public void WarnFormat(IFormatProvider provider, string format, params object[] args)
		{
			this.Warn(string.Format(provider ?? this.manager.DefaultFormatProvider, format, args));
		}

		public void Error(object message)
		{
			this.LogInternal("ERROR", Convert.ToString(message, this.manager.DefaultFormatProvider));
		}

		public void Error(object message, Exception e)
		{
			this.Error(this.FormatMessage(message, null, e));
		}

		public void ErrorFormat(string format, params object[] args)
		{
			this.Error(string.Format(this.manager.DefaultFormatProvider, format, args));
		}

		public void ErrorFormat(string format, object arg0)
		{
			this.Error(string.Format(format, arg0));
		}

		public void ErrorFormat(string format, object arg0, object arg1)
		{
			this.Error(string.Format(this.manager.DefaultFormatProvider, format, arg0, arg1));
		}

		public void ErrorFormat(string format, object arg0, object arg1, object arg2)
		{
			this.Error(string.Format(this.manager.DefaultFormatProvider, format, arg0, arg1, arg2));
		}

		public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
		{
			this.Error(string.Format(provider ?? this.manager.DefaultFormatProvider, format, args));
		}

		public void Fatal(object message)
		{
			this.LogInternal("FATAL", Convert.ToString(message, this.manager.DefaultFormatProvider));
		}

		public void Fatal(object message, Exception e)
		{
			this.Fatal(this.FormatMessage(message, null, e));
		}

		public void FatalFormat(string format, params object[] args)
		{
			this.Fatal(string.Format(this.manager.DefaultFormatProvider, format, args));
		}

		public void FatalFormat(string format, object arg0)
		{
			this.Fatal(string.Format(this.manager.DefaultFormatProvider, format, arg0));
		}

		public void FatalFormat(string format, object arg0, object arg1)
		{
			this.Fatal(string.Format(this.manager.DefaultFormatProvider, format, arg0, arg1));
		}

		public void FatalFormat(string format, object arg0, object arg1, object arg2)
		{
			this.Fatal(string.Format(this.manager.DefaultFormatProvider, format, arg0, arg1, arg2));
		}

		public void FatalFormat(IFormatProvider provider, string format, params object[] args)
		{
			this.Fatal(string.Format(provider ?? this.manager.DefaultFormatProvider, format, args));
		}

		private void LogInternal(string level, string message)
		{
			if (level == null) level = "DEBUG";
			// The name is always prefixed; e.g. name "HttpClient" and message "done" give
			// "HttpClient done", and MemoryLogs adds the time and level to that.
			message = string.Format("{0} {1}", this.logName, message ?? "<no message>");
			MemoryLogs.Log(level, message);
		}

		/// <summary>
		/// Builds " message context exception", with a leading space before each part that is
		/// present; every caller here passes a null context.
		/// </summary>
		private string FormatMessage(object message, object context, Exception e)
		{
			// An exception passed as the context is used as the exception when none was given.
			if (context is Exception && e == null)
			{
				e = (Exception) context;
				context = null;
			}

			var builder = new StringBuilder();
			if (message != null)
				builder.Append(" ").Append(Convert.ToString(message, this.manager.DefaultFormatProvider));

			if (context != null)
				builder.Append(" ").Append(Json.SerializeToString(context));

			if (e != null)
				builder.Append(" ").Append(e);

			return builder.ToString();
		}
	}
}
