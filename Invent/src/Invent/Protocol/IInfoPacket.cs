/*
 * Internal contract for a packet that exposes an id byte and parses itself from a raw byte buffer.
 */
namespace Invent.Protocol
{
    interface IInfoPacket
    {
        public byte InfoPacketId { get; }
        public void ParseInfoPacket(byte[] buf);
    }
}
