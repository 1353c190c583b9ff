// Stand-in for BestHTTP's HTTPRequest, as WebSocket.InternalRequest: the request that opens the WebSocket.
using System;

namespace BestHTTP
{
    public sealed class HTTPRequest
    {
        public HTTPRequest(Uri uri)
        {
            this.Uri = uri;
        }

        public Uri Uri { get; private set; }
    }
}
