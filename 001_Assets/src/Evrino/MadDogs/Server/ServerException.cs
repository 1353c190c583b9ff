/*
 * Exception that carries a ServerErrorSeverity alongside the message and an optional inner
 * exception. Every constructor chains into the three-argument one, which alone sets Severity. The
 * overloads that take no severity use Error.
 */
using System;

namespace Evrino.MadDogs.Server
{
	public class ServerException : Exception
	{
		public ServerException(string message)
			: this(ServerErrorSeverity.Error, message, null)
		{
		}

		public ServerException(string message, Exception innerException)
			: this(ServerErrorSeverity.Error, message, innerException)
		{
		}

		public ServerException(ServerErrorSeverity severity, string message)
			: this(severity, message, null)
		{
		}

		public ServerException(ServerErrorSeverity severity, string message, Exception innerException)
			: base(message, innerException)
		{
			this.Severity = severity;
		}

		/// <summary>
		/// The private setter means the severity is fixed once the exception is built.
		/// </summary>
		public ServerErrorSeverity Severity { get; private set; }
	}
}
