// Stand-in for the Odnoklassniki SDK for Unity (Odnoklassniki.HTTP): an API call's response, its callback and the
// HTTP method.
namespace Odnoklassniki.HTTP
{
    public delegate void OKRequestCallback(Response response);

    public enum Method
    {
        POST
    }

    public sealed class Response
    {
        internal Response(string error)
        {
            this.Error = error;
        }

        public string Error { get; private set; }

        public override string ToString()
        {
            return "Odnoklassniki error: " + this.Error;
        }
    }
}
