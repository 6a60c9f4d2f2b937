/*
 * Carries HTTP failure details. One constructor copies the status code, error text, body text and
 * result from a finished UnityWebRequest. The other has no request: status is 0 and the result is
 * ConnectionError.
 */
using UnityEngine.Networking;

namespace org.ElvoMex.Internal.Http
{
    public class HttpProtoException : System.Exception
    {
        public int StatusCode { get; }
        public string Error { get; }
        public string ResponseText { get; }
        public UnityWebRequest.Result Result { get; }

        public HttpProtoException(UnityWebRequest request) : base($"HTTP {(int)request.responseCode} {request.error}")
        {
            StatusCode = (int)request.responseCode;
            Error = request.error;
            // Null when the request has no download handler.
            ResponseText = request.downloadHandler?.text;
            Result = request.result;
        }

        public HttpProtoException(string message) : base(message)
        {
            StatusCode = 0;
            Error = message;
            ResponseText = null;
            Result = UnityWebRequest.Result.ConnectionError;
        }
    }
}
