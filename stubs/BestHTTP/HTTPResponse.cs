// Stands in for BestHTTP's HTTPResponse: the status code and body of an answered request.
namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; }

        public byte[] Data { get; }

        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }
    }
}
