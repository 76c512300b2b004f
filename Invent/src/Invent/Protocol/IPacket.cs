/*
 * Packet-level contract: SendPacket takes a PacketData, and ReceivePacket holds a callback that
 * takes a PacketData.
 */
using System;

namespace Invent.Protocol
{
    public interface IPacket
    {


        Action<PacketData> ReceivePacket { get; set; }


        void SendPacket(PacketData pkt);
    }
}
