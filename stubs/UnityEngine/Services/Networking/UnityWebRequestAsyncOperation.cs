// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequestAsyncOperation, what Send returns.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public UnityWebRequest webRequest { get; private set; }
    }
}
