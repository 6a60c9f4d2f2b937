/*
 * Turns requests into bytes and bytes into responses. The protobuf versions serialize the whole
 * message and parse with a parser built for the response type.
 */
using System;
using Google.Protobuf;

namespace org.ElvoMex.Internal.Tools
{
    public interface IPacketPacker<RQ>
    {
        ArraySegment<byte> Pack(RQ request);
    }

    public interface IPacketUnPacker<RS>
    {
        RS Unpack(byte[] bytes);
    }

    public class ProtoPacketPacker<RQ> : IPacketPacker<RQ> where RQ : IMessage<RQ>
    {
        public ArraySegment<byte> Pack(RQ request)
        {
            // The segment covers the whole new array.
            return new ArraySegment<byte>(request.ToByteArray());
        }
    }

    public class ProtoPacketUnPacker<RS> : IPacketUnPacker<RS> where RS : IMessage<RS>, new()
    {
        /// <summary>
        /// One parser per unpacker, reused for every call.
        /// </summary>
        private readonly MessageParser<RS> _parser = new(() => new RS());

        public RS Unpack(byte[] bytes)
        {
            return _parser.ParseFrom(bytes);
        }
    }
}
