/*
 * Envelope for every channel message: a sequence number, the number it answers, a type, a
 * destination and untyped content.
 */
namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class MessageEnvelope
	{
		public int Number { get; set; }
		public int ResponseToNumber { get; set; }
		public MessageType Type { get; set; }
		public string Destination { get; set; }
		public object Content { get; set; }

		/// <summary>
		/// Copies this Number into ResponseToNumber and keeps Destination so the reply can be
		/// paired with its request; the reply's own Number stays 0.
		/// </summary>
		public MessageEnvelope CreateResponse(object content)
		{
			return new MessageEnvelope
			{
				Type = MessageType.Response,
				ResponseToNumber = this.Number,
				Destination = this.Destination,
				Content = content
			};
		}
	}
}
