/*
 * Turns packets into checksummed frames for an IDataLink and rebuilds packets from received bytes,
 * which may arrive split or run together. Received bytes collect in rx under a lock. Each whole
 * frame found is cut out and handed to ReceivePacket after the lock is released.
 */
using System;
using System.Collections.Generic;

namespace Invent.Protocol
{
    /// <summary>
    /// Frames packets over a data link: the version byte, the packet (its first byte is its own
    /// length), then a checksum, the sum of the frame's bytes before it. A bad length or checksum
    /// drops one byte and the search starts again.
    /// </summary>
    public class PacketLink : IPacket, IDisposable
    {
        readonly IDataLink link;
        readonly List<byte> rx = new List<byte>();

        public Action<PacketData> ReceivePacket { get; set; }

        public PacketLink(IDataLink dataLink)
        {
            link = dataLink;
            link.OnBytesReceived += OnBytesReceived;
        }

        public static byte[] MakeFrame(byte version, byte[] packet)
        {
            // One version byte before the packet and one checksum byte after it.
            var frame = new byte[packet.Length + 2];
            frame[0] = version;
            Array.Copy(packet, 0, frame, 1, packet.Length);
            byte sum = 0;
            for (int i = 0; i < frame.Length - 1; i++)
                sum += frame[i];
            frame[frame.Length - 1] = sum;
            return frame;
        }

        public void SendPacket(PacketData pkt)
        {
            link.SendBytes(MakeFrame(pkt.Version, pkt.Data));
        }

        void OnBytesReceived(object sender, BytesReceivedEventArgs args)
        {
            var packets = new List<PacketData>();
            lock (rx)
            {
                rx.AddRange(args.Buffer.ToArray());
                // Three bytes is the least that holds the version, length and type.
                while (rx.Count >= 3)
                {
                    int length = rx[1];
                    // A packet needs at least its length and type bytes, so a smaller length
                    // cannot start a frame.
                    if (length < 2)
                    {
                        rx.RemoveAt(0);
                        continue;
                    }
                    // The frame needs the version, the packet's length bytes and the checksum:
                    // packet {2, 0x90} needs 4 bytes.
                    if (rx.Count < length + 2)
                        break;
                    byte sum = 0;
                    for (int i = 0; i < length + 1; i++)
                        sum += rx[i];
                    if (sum != rx[length + 1])
                    {
                        rx.RemoveAt(0);
                        continue;
                    }
                    // Data starts at the length byte, so Data[0] is the length and Data[1] the
                    // type.
                    packets.Add(new PacketData { Version = rx[0], Type = rx[2], Data = rx.GetRange(1, length).ToArray() });
                    rx.RemoveRange(0, length + 2);
                }
            }
            // Handlers run after the lock is released, so their work does not hold the lock on rx.
            packets.ForEach(p => ReceivePacket?.Invoke(p));
        }

        public void Dispose()
        {
            link.OnBytesReceived -= OnBytesReceived;
        }
    }
}
