namespace Invent.Protocol
{
    /// <summary>
    /// A request sent while the link is idle; its answer goes to ReceiveBroadcast.
    /// </summary>
    public class IdleRequest
    {
        public PacketData Packet { get; set; }
    }
}
