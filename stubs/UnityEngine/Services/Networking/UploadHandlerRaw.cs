// Stand-in for the Unity engine: UnityEngine.Networking.UploadHandlerRaw, a body given as bytes.
namespace UnityEngine.Networking
{
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            payload = data;
        }
    }
}
