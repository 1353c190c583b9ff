/*
 * Builds and parses multipart/mixed bodies whose parts each carry one gzip-compressed MsgPack
 * MessageEnvelope. The first constructor parses a received Content-Type for ReadMessages. The
 * second invents a boundary and enables TryWriteMessage and EndWriteMessages, and whether
 * multipartContentBoundary is set decides which methods may run. Reading walks the byte buffer
 * part by part until it reaches the closing delimiter. Writing appends parts to the buffer until a
 * size cap is passed, then EndWriteMessages closes the body, or relabels it as an octet stream
 * when nothing was written.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.IO.Compression;
using Evrino.MadDogs;
using Evrino.MadDogs.Server.Api.Channels;
using GameDevWare.Serialization;

namespace Assets.Scripts.Game.Net
{
    public sealed class MultipartContent
    {
        #region Constants
        public const String MULTIPART_MEDIA_TYPE = "multipart/mixed";
        public const String HEADER_CONTENT_TYPE = "Content-Type";
        public const String HEADER_CONTENT_LENGTH = "Content-Length";
        public const String MSG_PACK_MEDIA_TYPE = "application/x-msgpack";
        public const String JSON_MEDIA_TYPE = "application/json";
        public const String STREAM_MEDIA_TYPE = "application/octet-stream";
        private const Int32 MAX_PUSH_MESSAGE_SIZE = 1048538; // 1024 * 1024 - 38 (36 for boundaries + nls, 2 for dashes);
        #endregion

        #region Fields
        private readonly MemoryStream buffer;
        /// <summary>
        /// Set only by the writing constructor; ReadMessages, TryWriteMessage and EndWriteMessages
        /// use it to tell write mode from read mode.
        /// </summary>
        private readonly string multipartContentBoundary;
        private readonly ILog log;
        #endregion

        #region Constructor
        public MultipartContent(MemoryStream buffer, String contentType, ILog log)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            this.buffer = buffer;
            this.ContentType = contentType;
            this.ContentTypeParams = new NameValueCollection();
            this.log = log;

            // Example: 'multipart/mixed; boundary="ab";charset=utf-8' gives ContentType
            // 'multipart/mixed' with boundary '"ab"' (quotes kept, spaces trimmed) and charset
            // 'utf-8'.
            var charsetIndex = contentType.IndexOf(';');
            if (charsetIndex >= 0)
            {
                this.ContentType = contentType.Substring(0, charsetIndex).Trim();
                var encodingParts = contentType.Substring(charsetIndex + 1).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var encodingPart in encodingParts)
                {
                    // Only the first two parts around '=' are used; a name with no value is stored
                    // with an empty string.
                    var name_value = encodingPart.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    if (name_value.Length == 0) continue;
                    else if (name_value.Length == 1) this.ContentTypeParams.Add(name_value[0].Trim(), String.Empty);
                    else if (name_value.Length >= 2) this.ContentTypeParams.Add(name_value[0].Trim(), name_value[1].Trim());
                }
            }
        }

        public MultipartContent(MemoryStream buffer, ILog log)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");

            this.buffer = buffer;
            // A GUID without dashes gives 32 hex characters, fresh for each content.
            this.multipartContentBoundary = Guid.NewGuid().ToString().Replace("-", String.Empty);
            // The header value quotes the boundary, while ContentTypeParams holds it bare.
            this.ContentType = MULTIPART_MEDIA_TYPE + "; boundary=\"" + this.multipartContentBoundary + "\";" + "charset=utf-8";
            this.ContentTypeParams = new NameValueCollection();
            this.log = log;
            this.ContentTypeParams.Add("boundary", this.multipartContentBoundary);
            this.ContentTypeParams.Add("charset", "utf-8");
        }

        #endregion

        #region Properties
        public String ContentType { get; private set; }
        public NameValueCollection ContentTypeParams { get; private set; }
        #endregion

        #region Methods
        public List<MessageEnvelope> ReadMessages()
        {
            if (this.multipartContentBoundary != null)
                throw new InvalidOperationException();

            var messages = new List<MessageEnvelope>();
            var isMultipartContent = this.ContentType != null && this.ContentType.StartsWith(MULTIPART_MEDIA_TYPE, StringComparison.OrdinalIgnoreCase);
            int boundaryIndex = !isMultipartContent ? -1 : this.ContentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            // The boundary parameter value is trimmed to the first ';' and stripped of quotes
            // below.
            var boundary = !isMultipartContent ? String.Empty : (this.ContentTypeParams["boundary"] ?? String.Empty);

            if (!isMultipartContent)
            {
                // application/octet-stream is what EndWriteMessages sets for an empty batch, so it
                // yields no messages without a warning; any other non-multipart type is logged.
                if (this.ContentType == null || !this.ContentType.StartsWith(STREAM_MEDIA_TYPE, StringComparison.OrdinalIgnoreCase))
                {
                    if (this.log.IsWarnEnabled)
                        this.log.Warn(String.Format("Content type '{0}' of push response is invalid.", this.ContentType ?? "<null>"));
                }
                return messages;
            }
            if (String.IsNullOrEmpty(boundary))
            {
                if (this.log.IsErrorEnabled) this.log.Error(String.Format("Content boundary for '{0}' is not set.", MULTIPART_MEDIA_TYPE));
                return messages;
            }
            if (boundary.IndexOf(';') != -1) boundary = boundary.Substring(0, boundary.IndexOf(';'));
            boundary = boundary.Trim(' ', '"');

            // The closing delimiter, which ends the loop below when found at a part start.
            var boundaryData = Encoding.ASCII.GetBytes("--" + boundary + "--");
            var buffer = this.buffer;
            if (buffer.Length == 0) return messages;
            
            // ToArray copies the whole buffer whatever its current position.
            var data = buffer.ToArray();

            // index always sits at the start of a part, so each pass either reads one part or
            // finds the closing delimiter.
            for (var index = 0; !MultipartContent.IsMatching(data, index, boundaryData); )
            {
                try
                {
                    var message = MultipartContent.ReadMultipartMessage(data, ref index, boundary);
                    messages.Add(message);
                }
                catch (Exception error)
                {
                    // A malformed part stops reading, and messages parsed before it are still
                    // returned.
                    if (this.log.IsErrorEnabled)
                        this.log.Error("Failed to read incoming message from HTTP push response.", error);
                    break;
                }
            }
            return messages;
        }

        private static MessageEnvelope ReadMultipartMessage(byte[] data, ref Int32 offset, String boundary)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (boundary == null) throw new ArgumentNullException("boundary");

            // The closing delimiter also begins with this prefix, so the last part ends at it like
            // any other.
            var boundaryChunk = Encoding.ASCII.GetBytes("--" + boundary);
            var crlfcrlfChunk = Encoding.ASCII.GetBytes("\r\n\r\n");
            var dataStartIndex = -1;
            var dataEndIndex = -1;
            var headersStartIndex = -1;
            int index;
            // dataStartIndex is overwritten at every CRLFCRLF, so it ends up just after the last
            // one seen before the next boundary.
            for (index = offset; index < data.Length; index++)
            {
                if (MultipartContent.IsMatching(data, index, crlfcrlfChunk))
                    dataStartIndex = index + crlfcrlfChunk.Length;
                if (MultipartContent.IsMatching(data, index, boundaryChunk))
                {
                    // The opening boundary sits exactly at offset; its headers begin after it and
                    // its CRLF.
                    if (index == offset)
                        headersStartIndex = offset + boundaryChunk.Length + 2;
                    else
                    {
                        // The body ends before the CRLF that precedes the next boundary.
                        dataEndIndex = index - 2;
                        break;
                    }
                }
            }

            if (dataStartIndex == -1 || dataEndIndex == -1 || headersStartIndex == -1)
                throw new InvalidOperationException(String.Format("Invalid or in-complete content of '{0}' response.", MultipartContent.MULTIPART_MEDIA_TYPE));

            // Example with boundary b: '--b\r\n' fills bytes 0 to 4, so headers start at 5; if the
            // next '--b' is at 36, the body ends at 34 and offset becomes 36, where ReadMessages
            // checks for '--b--'.
            offset = dataEndIndex + 2;

            var headers = new NameValueCollection();
            var headersStream = new MemoryStream(data, headersStartIndex, dataStartIndex - headersStartIndex, false);
            using (var headersReader = new StreamReader(headersStream, Encoding.ASCII))
            {
                string headerLine;
                while (!String.IsNullOrEmpty(headerLine = headersReader.ReadLine()))
                {
                    var spearIndex = headerLine.IndexOf(':');
                    string headerName, headerValue;
                    if (spearIndex == -1)
                    {
                        headerName = Uri.UnescapeDataString(headerLine);
                        headerValue = String.Empty;
                    }
                    else
                    {
                        headerName = Uri.UnescapeDataString(headerLine.Substring(0, spearIndex).Trim());
                        headerValue = Uri.UnescapeDataString(headerLine.Substring(spearIndex + 1).Trim());
                    }
                    if (!String.IsNullOrEmpty(headerName)) headers.Add(headerName, headerValue);
                }
            }

            // The body bytes are a gzip stream holding one MsgPack-serialized envelope.
            var dataStream = new MemoryStream(data, dataStartIndex, dataEndIndex - dataStartIndex, false, false);
            using (var gzipStream = new GZipStream(dataStream, CompressionMode.Decompress, false))
            {
                var message = GameDevWare.Serialization.MsgPack.Deserialize<MessageEnvelope>(gzipStream);
                return message;
            }
        }

        public Boolean TryWriteMessage(MessageEnvelope message)
        {
            if (this.multipartContentBoundary == null)
                throw new InvalidOperationException();

            var headers = new NameValueCollection() { { MultipartContent.HEADER_CONTENT_TYPE, MultipartContent.MSG_PACK_MEDIA_TYPE }, };
            var startLength = this.buffer.Length;
            MultipartContent.WriteMultipartMessage(message, headers, this.buffer, this.multipartContentBoundary);
            // The cap applies to the whole buffer, not one part; when it is passed, the buffer is
            // cut back to its length before this message and the message is not kept.
            if (this.buffer.Length > MultipartContent.MAX_PUSH_MESSAGE_SIZE)
            {
                this.buffer.SetLength(startLength);
                return false;
            }
            return true;
        }

        private static void WriteMultipartMessage(MessageEnvelope message, NameValueCollection headers, MemoryStream output, String boundary)
        {
            if (message == null) throw new ArgumentNullException("message");
            if (output == null) throw new ArgumentNullException("output");
            if (boundary == null) throw new ArgumentNullException("boundary");
            
            // The writer is flushed but never disposed, since disposing a StreamWriter would also
            // close the shared buffer.
            var writer = new StreamWriter(output, System.Text.Encoding.ASCII) { NewLine = "\r\n" };
            writer.Write("--");
            writer.WriteLine(boundary);
            writer.WriteLine("Content-Disposition: form-data; name=\"message\"");

            if (headers != null) foreach (var headerName in headers.AllKeys)
                {
                    if (String.IsNullOrEmpty(headerName)) continue;

                    var subheaders = headers.GetValues(headerName) ?? Enumerable.Empty<String>();
                    foreach (var headerValue in subheaders)
                    {
                        if (String.IsNullOrEmpty(headerValue)) continue;

                        writer.Write(headerName);
                        writer.Write(": ");
                        writer.WriteLine(headerValue);
                    }

                }
            writer.WriteLine();
            // The flush puts the header bytes into the stream ahead of the compressed body.
            writer.Flush();

            // leaveOpen keeps the buffer open; disposing the GZipStream writes the gzip footer
            // before the trailing CRLF.
            using (var gzipStream = new GZipStream(output, CompressionMode.Compress, true))
            {
                GameDevWare.Serialization.MsgPack.Serialize(message, gzipStream);
            }
            // This CRLF is the one ReadMultipartMessage strips before the next boundary.
            writer.WriteLine();
            writer.Flush();
        }

        private static Boolean IsMatching(Byte[] data, Int32 offset, Byte[] bytesToMatch)
        {
            // A pattern that would run past the end counts as no match, so scans near the end
            // return false rather than read beyond the array.
            if (offset + bytesToMatch.Length > data.Length) return false;

            for (var i = 0; i < bytesToMatch.Length; i++)
                if (data[offset + i] != bytesToMatch[i]) return false;

            return true;
        }

        public void EndWriteMessages()
        {
            if (this.multipartContentBoundary == null)
                throw new InvalidOperationException();

            if (this.buffer.Length > 0)
            {
                var writer = new StreamWriter(this.buffer, System.Text.Encoding.ASCII) { NewLine = "\r\n" };
                writer.Write("--");
                writer.Write(this.multipartContentBoundary);
                writer.WriteLine("--");
                // The body ends with the closing delimiter plus an empty line.
                writer.WriteLine();

                writer.Flush();
                // Rewound so that the body can be read from the start.
                this.buffer.Position = 0;
            }
            else
            {
                // No parts were written, so the content is relabelled as an octet stream, which
                // ReadMessages treats as empty.
                this.ContentType = STREAM_MEDIA_TYPE;
            }
        }
        #endregion
    }
}
