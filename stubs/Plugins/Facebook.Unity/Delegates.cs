// Stand-in for the Facebook SDK for Unity (Facebook.Unity): callback delegates and the Graph API method.
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }
}
