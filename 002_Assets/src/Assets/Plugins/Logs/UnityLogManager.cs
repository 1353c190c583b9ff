/*
 * Creates and caches UnityLog instances by name and holds the settings they share. GetLogger
 * returns the same instance for a name on every call, creating it under a lock with the current
 * default level flags. SetEnabled goes through GetLogger, so it creates the logger if it does not
 * exist yet. Default is the shared instance that the HTTP classes get their loggers from.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Evrino.MadDogs;

namespace Assets.Plugins.Logs
{
	public class UnityLogManager : ILogManager
	{
		public static readonly UnityLogManager Default = new UnityLogManager();
		private readonly Dictionary<string, ILog> logsByName = new Dictionary<string, ILog>();
		private IFormatProvider defaultFormatProvider;

		public UnityLogManager()
		{
			// Invariant culture unless replaced; loggers read it on each call.
			this.defaultFormatProvider = CultureInfo.InvariantCulture;
			this.IsFatalEnabledByDefault =
				this.IsErrorEnabledByDefault =
					this.IsWarnEnabledByDefault =
						this.IsInfoEnabledByDefault =
							this.IsDebugEnabledByDefault = true;
		}

		public IFormatProvider DefaultFormatProvider
		{
			get { return this.defaultFormatProvider; }
			set
			{
				// Null is rejected, so loggers always have a provider to format with.
				if (value == null) throw new ArgumentNullException("value");
				this.defaultFormatProvider = value;
			}
		}

		public bool IsDebugEnabledByDefault { get; set; }
		public bool IsInfoEnabledByDefault { get; set; }
		public bool IsWarnEnabledByDefault { get; set; }
		public bool IsErrorEnabledByDefault { get; set; }
		public bool IsFatalEnabledByDefault { get; set; }

		public ILog GetLogger(Type loggerType)
		{
			if (loggerType == null) throw new ArgumentNullException("loggerType");
			// Keys by the short type name, so types with the same name in different namespaces
			// share one logger.
			return this.GetLogger(loggerType.Name);
		}

		public ILog GetLogger(string loggerName)
		{
			if (loggerName == null) throw new ArgumentNullException("loggerName");

			ILog log = null;
			lock (this.logsByName)
			{
				if (!this.logsByName.TryGetValue(loggerName, out log))
				{
					// The defaults are copied once, so changing them later does not affect loggers
					// already created.
					this.logsByName.Add(loggerName, log = new UnityLog(this, loggerName)
					{
						IsDebugEnabled = this.IsDebugEnabledByDefault,
						IsInfoEnabled = this.IsInfoEnabledByDefault,
						IsWarnEnabled = this.IsWarnEnabledByDefault,
						IsErrorEnabled = this.IsErrorEnabledByDefault,
						IsFatalEnabled = this.IsFatalEnabledByDefault
					});
				}
			}
			return log;
		}

		public void SetEnabled(Type loggerType, bool enabled)
		{
			if (loggerType == null) throw new ArgumentNullException("loggerType");
			this.SetEnabled(loggerType.Name, enabled);
		}

		public void SetEnabled(string loggerName, bool enabled)
		{
			if (loggerName == null) throw new ArgumentNullException("loggerName");

			// The cast holds because this manager only stores UnityLog instances.
			var unityLog = (UnityLog) this.GetLogger(loggerName);
			unityLog.IsDebugEnabled = unityLog.IsInfoEnabled = unityLog.IsWarnEnabled = unityLog.IsErrorEnabled = unityLog.IsFatalEnabled = enabled;
		}
		
	}
}
