namespace Assets.Scripts.Game.Net
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	///   Represents an exception that is thrown if only complete frames sent to the server or connection has been closed.
	/// </summary>
	[Serializable]
	public sealed class ConnectionClosedException : InvalidOperationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionClosedException"/> class.
		/// </summary>
		public ConnectionClosedException()
			: base( "Connection has been closed from server." )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionClosedException"/> class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		private ConnectionClosedException(
			SerializationInfo info,
			StreamingContext context )
			: base( info, context )
		{
		}
	}
}
