// Stand-in for an engine control unit (a device): it speaks the wire format, answers the
// version, name, parameter and table requests from its own memory, RES_ERROR to anything else,
// and reports the faults and mode flags named in ECU_FLAGS (for example "MAP,LAMBDA:10,METHANOL";
// ":N" clears that one N seconds after the connection starts).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace EcuDevice
{
    public abstract class EcuStandIn
    {
        public const byte ResError = 0xFF;

        readonly List<byte> rx = new List<byte>();
        readonly Dictionary<string, double> flags = new Dictionary<string, double>();
        readonly Stopwatch clock = new Stopwatch();
        Action<byte[]> output;

        public string Name { get; }
        public string Address { get; }
        public byte Version { get; }
        public byte[] Tables { get; }
        public byte[][] Params { get; }

        protected EcuStandIn(string name, string address, byte version, int tableBlocks, int paramBlocks)
        {
            Name = name;
            Address = address;
            Version = version;
            Tables = Enumerable.Range(0, tableBlocks * 64).Select(i => (byte)(i * 7 + i / 64 + version)).ToArray();
            Params = Enumerable.Range(0, paramBlocks).Select(p => Enumerable.Range(0, 96).Select(i => (byte)(i + p * 31)).ToArray()).ToArray();
            foreach (var item in (Environment.GetEnvironmentVariable("ECU_FLAGS") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = item.Trim().Split(':');
                flags[parts[0].ToUpperInvariant()] = parts.Length > 1 ? double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : double.MaxValue;
            }
        }

        protected double Seconds => clock.Elapsed.TotalSeconds;

        /// <summary>
        /// True while the named fault or flag is reported.
        /// </summary>
        protected bool Flag(string name) => flags.TryGetValue(name, out var until) && Seconds < until;

        protected byte Bits(params string[] names)
        {
            int value = 0;
            for (int i = 0; i < names.Length; i++)
                if (names[i] != null && Flag(names[i]))
                    value |= 1 << i;
            return (byte)value;
        }

        public virtual void Attach(Action<byte[]> send)
        {
            lock (rx)
            {
                rx.Clear();
                output = send;
                clock.Restart();
            }
        }

        public virtual void Detach()
        {
            output = null;
        }

        protected void Send(byte[] packet)
        {
            var frame = new byte[packet.Length + 2];
            frame[0] = Version;
            packet.CopyTo(frame, 1);
            frame[frame.Length - 1] = (byte)frame.Take(frame.Length - 1).Sum(b => b);
            output?.Invoke(frame);
        }

        public void Receive(byte[] bytes)
        {
            lock (rx)
            {
                rx.AddRange(bytes);
                while (rx.Count >= 3)
                {
                    int length = rx[1];
                    if (length < 2) { rx.RemoveAt(0); continue; }
                    if (rx.Count < length + 2) break;
                    if ((byte)rx.Take(length + 1).Sum(b => b) != rx[length + 1]) { rx.RemoveAt(0); continue; }
                    var packet = rx.GetRange(1, length).ToArray();
                    bool mine = rx[0] == Version;
                    rx.RemoveRange(0, length + 2);
                    if (mine)
                        Send(Answer(packet) ?? new byte[] { 2, ResError });
                }
            }
        }

        /// <summary>
        /// The answer to one request packet, or null for RES_ERROR.
        /// </summary>
        protected virtual byte[] Answer(byte[] req)
        {
            byte type = req[1];
            switch (type)
            {
                case 0xF0 when req.Length == 2:
                    return Packet(0xF1, Text(FirmwareVersion, 12), ChipId());
                case 0x10 when req.Length == 3 && req[2] < Params.Length:
                    return Packet(0x11, new[] { req[2] }, Params[req[2]]);
                case 0x20 when req.Length == 99 && req[2] < Params.Length:
                    Array.Copy(req, 3, Params[req[2]], 0, 96);
                    return Packet(0x21, new[] { req[2] });
                case 0x30 when req.Length == 3 && req[2] * 64 < Tables.Length:
                    return Packet(0x31, new[] { req[2] }, Tables.Skip(req[2] * 64).Take(64).ToArray());
                case 0x40 when req.Length == 67 && req[2] * 64 < Tables.Length:
                    Array.Copy(req, 3, Tables, req[2] * 64, 64);
                    return Packet(0x41, new[] { req[2] });
                default:
                    return null;
            }
        }

        protected abstract string FirmwareVersion { get; }
        protected abstract byte HardwareVersion { get; }

        /// <summary>
        /// The chip id: product, boot and hardware versions, the build time (big-endian), the
        /// output counts and options.
        /// </summary>
        byte[] ChipId()
        {
            uint built = (uint)new DateTimeOffset(2021, 3, 15, 0, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds();
            var id = new byte[16];
            id[0] = Version;
            id[1] = 0x0A;
            id[2] = HardwareVersion;
            id[3] = (byte)(built >> 24);
            id[4] = (byte)(built >> 16);
            id[5] = (byte)(built >> 8);
            id[6] = (byte)built;
            id[7] = 4; id[8] = 2; id[9] = 4; id[10] = 4;
            id[15] = (byte)id.Take(15).Sum(b => b);
            return id;
        }

        protected static byte[] Text(string text, int size)
        {
            var buf = new byte[size];
            Encoding.ASCII.GetBytes(text).Take(size).ToArray().CopyTo(buf, 0);
            return buf;
        }

        /// <summary>
        /// Length, type, then the parts.
        /// </summary>
        protected static byte[] Packet(byte type, params byte[][] parts)
        {
            var body = parts.SelectMany(p => p).ToArray();
            return new[] { (byte)(body.Length + 2), type }.Concat(body).ToArray();
        }

        /// <summary>
        /// An info packet written by fill, with its Length filled in.
        /// </summary>
        protected static byte[] Build(byte type, Action<BinaryWriter> fill)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write((byte)0);
            w.Write(type);
            fill(w);
            var packet = ms.ToArray();
            packet[0] = (byte)packet.Length;
            return packet;
        }
    }
}
