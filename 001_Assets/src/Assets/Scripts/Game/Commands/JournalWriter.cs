using System;
using System.IO;
#if UNITY_ANDROID || UNITY_IPHONE || UNITY_IOS
#else
#endif
using GameDevWare.Serialization;


namespace Assets.Scripts.Game.Commands
{
	public sealed class JournalWriter : IDisposable
	{
		private readonly Stream outputStream;
		private readonly bool propagateDispose;

		public JournalWriter(Stream outputStream, bool propagateDispose)
		{
			if (outputStream == null) throw new ArgumentNullException("outputStream");
			if (!outputStream.CanWrite || !outputStream.CanSeek) throw new ArgumentException("Stream couldn't be written or seeked.", "outputStream");

			this.outputStream = outputStream;
			this.propagateDispose = propagateDispose;
		}

		public long Position { get { return this.outputStream.Position; } }

		public void Dispose()
		{
			if (this.propagateDispose) this.outputStream.Dispose();
		}

		/// <summary>
		/// Write command to journal
		/// </summary>
		/// <param name="journaledCommand">Journaled command to write</param>
		public long Write(JournaledCommand journaledCommand)
		{
			if (journaledCommand == null) throw new ArgumentNullException("journaledCommand");

			long writtenPosition;
			var length = this.outputStream.Length;
			this.outputStream.Position = length;
			writtenPosition = length;
			MsgPack.Serialize(journaledCommand, this.outputStream);
			this.outputStream.Flush();
			return writtenPosition;
		}

		public void Truncate(long length)
		{
			outputStream.Flush();
			outputStream.SetLength(length);
		}

		public void Clear()
		{
			outputStream.Flush();
			outputStream.SetLength(0);
		}

		public void ReleaseStream()
		{
			this.outputStream.Dispose();
		}
	}
}
