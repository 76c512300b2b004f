/*
 * Holds the latest decoded values in one name-to-number dictionary and routes each packet to the
 * parser registered for its protocol version. All parsers write into the same Value dictionary, so
 * keys set by one version stay until overwritten or cleared.
 */
using System;
using System.Collections.Generic;
using Invent.Protocol;

namespace Invent.Protocol
{
    public class InfoContainer
    {
        public Dictionary<string, double> Value { get; } = new Dictionary<string, double>();
        private readonly Dictionary<byte, IInfoPacket> infoPackets = new Dictionary<byte, IInfoPacket>();
        public List<byte> SupportedProtocolVersions = new List<byte>();

        public InfoContainer()
        {
            SupportedProtocolVersions.Add(0x40);
            infoPackets.Add(0x40, new InfoPacket_v40(Value));

            SupportedProtocolVersions.Add(0x41);
            infoPackets.Add(0x41, new InfoPacket_v41(Value));

            SupportedProtocolVersions.Add(0x51);
            infoPackets.Add(0x51, new InfoPacket_v51(Value));

            SupportedProtocolVersions.Add(0x42);
            infoPackets.Add(0x42, new InfoPacket_v42(Value));

            SupportedProtocolVersions.Add(0x52);
            infoPackets.Add(0x52, new InfoPacket_v52(Value));
        }
        public void Clear()
        {
            // Only the values are emptied; parsers such as InfoPacket_v41 keep their own running
            // state.
            Value.Clear();
        }

        /// <summary>
        /// A packet is ignored when its Version has no parser or its Type differs from that
        /// parser's InfoPacketId.
        /// </summary>
        public void ParseInfoPacket(PacketData pkt, byte protocolVersion = 0)
        {
            if (!SupportedProtocolVersions.Contains(pkt.Version))
                return;

            if (pkt.Type != infoPackets[pkt.Version].InfoPacketId)
                return;


            infoPackets[pkt.Version].ParseInfoPacket(pkt.Data);
        }
    }
}
