/*
 * Returns the transaction id, or a new GUID as 32 hex digits when the id is null or empty.
 */
using System;
using Google.Protobuf;

namespace org.ElvoMex.Tools.Internal.Proto.Common
{
    public static class TrxExtensions
    {
        public static ByteString CheckAndGetTrx(this ByteString trx)
        {
            return trx == null || trx.IsEmpty ? ByteString.CopyFromUtf8(Guid.NewGuid().ToString("N")) : trx;
        }
    }
}
