/*
 * Combinable request flags, e.g. DecompressResponse | AllowParallelRequests is 3.
 */
using System;

namespace Assets.Plugins.Http
{
    [Flags]
    public enum HttpRequestOptions
    {
        None = 0,
        DecompressResponse = 1,
        AllowParallelRequests = 2
    }
}
