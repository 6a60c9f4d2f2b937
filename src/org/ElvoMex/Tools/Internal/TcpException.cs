/*
 * Exception that carries, with its message, a type saying whether the request or the response was
 * null.
 */
using System;

namespace org.ElvoMex.Tools.Internal
{
    public enum ETcpExceptionType
    {
        RequestIsNull,
        ResponseIsNull
    }

    public class TcpException : Exception
    {
        public ETcpExceptionType Type { get; }

        public TcpException(ETcpExceptionType type, string message) : base(message)
        {
            Type = type;
        }
    }
}
