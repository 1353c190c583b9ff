namespace Assets.Scripts.Game.Net
{
	using System;

	/// <summary>
	///   Represents arguments for connection event.
	/// </summary>
	public sealed class ConnectionEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionEventArgs"/> class.
		/// </summary>
		/// <param name="transport">Transport type.</param>
		public ConnectionEventArgs( ConnectionTransport transport )
		{
			this.Transport = transport;
		}

		/// <summary>
		/// Gets description of transport which was used for connection.
		/// </summary>
		public ConnectionTransport Transport
		{
			get;
			private set;
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			// This gives text such as "Established via " followed by the transport value's name.
			return "Established via " + this.Transport;
		}
	}
}
