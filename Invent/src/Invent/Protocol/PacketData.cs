namespace Invent.Protocol
{
    /// <summary>
    /// One packet as it travels in a frame. Data holds the whole packet from its Length byte on,
    /// so Data[0] is the length and Data[1] the type.
    /// </summary>
    public class PacketData
    {
        public byte Version { get; set; }
        public byte Type { get; set; }
        public byte[] Data { get; set; }
    }
}
