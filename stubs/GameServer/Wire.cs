// Stand-in for the game's server: the bytes on the wire, written and read with the same GameDevWare.Serialization
// facades the client uses (channel frames are gzip'ed typed MessagePack; REST answers carry no type information).
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Evrino.MadDogs.Server.Api;
using Evrino.MadDogs.Server.Api.Channels;
using GameDevWare.Serialization;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public static class Wire
    {
        public const string MsgPackMediaType = "application/x-msgpack";
        public const string JsonMediaType = "application/json";

        public static byte[] Pack(MessageEnvelope envelope)
        {
            var buffer = new MemoryStream();
            using (var gzip = new GZipStream(buffer, CompressionMode.Compress, true))
                MsgPack.Serialize(envelope, gzip);
            return buffer.ToArray();
        }

        public static MessageEnvelope Unpack(byte[] data, int count)
        {
            using (var gzip = new GZipStream(new MemoryStream(data, 0, count), CompressionMode.Decompress))
                return MsgPack.Deserialize<MessageEnvelope>(gzip);
        }

        public static MessageEnvelope UnpackText(byte[] data, int count)
        {
            return Json.Deserialize<MessageEnvelope>(Encoding.UTF8.GetString(data, 0, count));
        }

        public static Task WriteApiResponse<T>(HttpContext context, T result, string message)
        {
            var response = new ApiResponse<T> { Result = result, Message = message };
            var accept = context.Request.Headers["Accept"].ToString();
            byte[] body;
            if (accept.Contains(JsonMediaType) && !accept.Contains(MsgPackMediaType))
            {
                context.Response.ContentType = JsonMediaType;
                body = Encoding.UTF8.GetBytes(Json.SerializeToString(response, SerializationOptions.SuppressTypeInformation));
            }
            else
            {
                context.Response.ContentType = MsgPackMediaType;
                var stream = new MemoryStream();
                MsgPack.Serialize(response, stream, SerializationOptions.SuppressTypeInformation);
                body = stream.ToArray();
            }
            context.Response.ContentLength = body.Length;
            return context.Response.Body.WriteAsync(body, 0, body.Length);
        }
    }
}
