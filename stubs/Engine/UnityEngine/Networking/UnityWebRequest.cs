// Stand-in for UnityEngine.Networking.UnityWebRequest.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }
    }
}
