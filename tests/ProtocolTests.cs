/*
 * Exercises the protocol stack against FakeLink: PacketLink framing, RequestLink retries and
 * answer routing, each ECU protocol's decoding of fault and mode bits, and detection over a silent
 * link, plus reads and writes through the live protocol of a demo ECU connected via the shared
 * phone. Frames are built with PacketLink.MakeFrame and pushed in with FakeLink.Feed; what the
 * code under test sends is read back from FakeLink.Sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using dash_v3;
using Invent.ErrorCodes;
using Invent.Info;
using Invent.Protocol;
using Xunit;
using static Tests.TestPhone;

namespace Tests
{
    public class ProtocolTests
    {
        static byte Sum(byte[] bytes) => (byte)bytes.Sum(b => b);

        static byte[] Frame(byte version, params byte[] packet) => PacketLink.MakeFrame(version, packet);

        [Theory]
        [InlineData("EmsDemo", 3)]
        [InlineData("JetronicDemo", 1)]
        public async Task ProtocolCalls_ReadAndWriteTheEcuMemory(string name, int paramId)
        {
            var ecu = Handset.Adapter.Ecus.First(e => e.Name == name);
            Connect(name);
            var protocol = Manager.ActiveProtocol;

            // Each read or write is compared with the demo ECU's own Params and Tables arrays, so
            // the round-trip is checked against the memory it targets.
            Assert.Equal(ecu.Params[paramId], await protocol.ReadParam(paramId));
            var data = Enumerable.Range(0, 96).Select(i => (byte)(255 - i)).ToArray();
            Assert.True(await protocol.WriteParam(paramId, data));
            Assert.Equal(data, ecu.Params[paramId]);

            // Table blocks are 64 bytes long, so block 5 covers Tables bytes 320 to 383.
            Assert.Equal(ecu.Tables.Skip(64 * 5).Take(64), await protocol.ReadTableBlock(5));
            var block = Enumerable.Range(0, 64).Select(i => (byte)(i * 3)).ToArray();
            Assert.True(await protocol.WriteTableBlock(5, block));
            Assert.Equal(block, ecu.Tables.Skip(64 * 5).Take(64));

            // Out of range, a param id equal to Params.Length reads null, the first block index
            // past the table writes false, and a negative block throws.
            Assert.Null(await protocol.ReadParam(ecu.Params.Length));
            Assert.False(await protocol.WriteTableBlock(ecu.Tables.Length / 64, block));
            await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => protocol.ReadTableBlock(-1));
        }

        [Fact]
        public void Framing_ResyncsAfterNoiseBadChecksumAndSplitFrames()
        {
            var link = new FakeLink();
            var packets = new System.Collections.Generic.List<PacketData>();
            var framer = new PacketLink(link) { ReceivePacket = packets.Add };
            // A frame is the version, the packet bytes and a checksum; bad gets its checksum
            // raised by one so it must be rejected.
            var good = Frame(0x52, 4, 0x31, 7, 9);
            var bad = Frame(0x52, 3, 0x11, 5);
            bad[^1]++;

            link.Feed(0x00, 0x01, 0xAA);
            link.Feed(bad);
            // 0xAA as a length waits for 172 bytes before it is dropped; nothing is lost meanwhile.
            for (int i = 0; i < 30; i++)
            {
                // Splitting each 6-byte frame after 3 bytes checks that a partial frame is held
                // until the rest arrives.
                link.Feed(good.Take(3).ToArray());
                link.Feed(good.Skip(3).ToArray());
            }

            Assert.Equal(30, packets.Count);
            Assert.All(packets, p => Assert.Equal(new byte[] { 4, 0x31, 7, 9 }, p.Data));
            Assert.Equal((0x52, 0x31), (packets[0].Version, packets[0].Type));
            int count = packets.Count;

            framer.SendPacket(new PacketData { Version = 0x40, Data = new byte[] { 3, 0x10, 1 } });
            // The checksum is the byte sum of version and data: 0x40 + 3 + 0x10 + 1 = 0x54.
            Assert.Equal(new byte[] { 0x40, 3, 0x10, 1, (byte)(0x40 + 3 + 0x10 + 1) }, link.Sent.Last());
            // After Dispose the framer delivers no more packets fed to the link.
            framer.Dispose();
            link.Feed(good);
            Assert.Equal(count, packets.Count);
        }

        [Fact]
        public async Task Request_GivesNullOnTimeoutAfterTries_AndOnErrorAnswer()
        {
            var link = new FakeLink();
            var requests = new RequestLink(new PacketLink(link));
            var request = new PacketData { Version = 0x52, Type = 0x10, Data = new byte[] { 3, 0x10, 0 } };

            // With nothing answering, the request is sent RequestLink.Tries times before null
            // comes back.
            Assert.Null(await requests.SendRequest(request));
            Assert.Equal(RequestLink.Tries, link.Sent.Count);

            link.Sent.Clear();
            // Answer runs inside SendBytes, so the reply is fed before the send returns; a
            // type-0xFF reply yields null after a single send.
            link.Answer = sent => link.Feed(Frame(0x52, 2, 0xFF));
            Assert.Null(await requests.SendRequest(request));
            Assert.Single(link.Sent);

            var broadcasts = new System.Collections.Generic.List<PacketData>();
            requests.ReceiveBroadcast = broadcasts.Add;
            // One feed holds a type-0x01 packet and then the type-0x11 answer; the first must go
            // to ReceiveBroadcast and the second become the result.
            link.Answer = sent => link.Feed(Frame(0x52, 2, 0x01).Concat(Frame(0x52, 3, 0x11, 0)).ToArray());
            var answer = await requests.SendRequest(request);
            Assert.Equal(0x11, answer.Type);
            Assert.Equal(0x01, Assert.Single(broadcasts).Type);
            requests.Dispose();
        }

        /// <summary>
        /// Builds a 36-byte v52 info packet whose slow block id sits at 24 and whose slow bytes
        /// start at 25, so slow offset 8 lands at 33.
        /// </summary>
        static byte[] V52Packet(byte slowId, params (int Offset, byte Value)[] slow)
        {
            var p = new byte[36];
            p[0] = 36; p[1] = 1; p[24] = slowId;
            foreach (var (offset, value) in slow) p[25 + offset] = value;
            return p;
        }

        [Fact]
        public void EmsParseErrors_SetsFaultsAndModesFromTheFlagBits()
        {
            var link = new FakeLink();
            using var ems = new ProtocolEms(link) { InfoContainer = new InfoContainer(), FlagValues = new FlagValues() };
            // FlagMajor: Dpkv (bit 0) and Map (bit 3); FlagMinor: Iat (bit 1); Methanol (bit 6); AntiLag (bit 2).
            link.Feed(Frame(0x52, V52Packet(1, (0, 0b1001), (1, 0b10), (2, 0x40), (3, 0b100))));
            // Slow block 3 with byte 8 = 5 is expected to switch TCS on but not LAUNCH.
            link.Feed(Frame(0x52, V52Packet(3, (8, 5))));

            var f = ems.FlagValues;
            Assert.Equal(0x52, ems.ProtocolVersion);
            Assert.True(f.Errors[EErrorCode.MAP] && f.Errors[EErrorCode.CKP] && f.Errors[EErrorCode.IAT]);
            Assert.False(f.Errors[EErrorCode.CMP] || f.Errors[EErrorCode.LAMBDA]);
            Assert.True(f.Flags[EFlagCode.METHANOL] && f.Flags[EFlagCode.ANTILAG] && f.Flags[EFlagCode.TCS]);
            Assert.False(f.Flags[EFlagCode.LAUNCH]);

            // A block-1 packet with every bit clear deactivates the three errors, which move to
            // history.
            link.Feed(Frame(0x52, V52Packet(1)));
            Assert.Empty(f.Errors.ActiveCodes);
            Assert.Equal(3, f.Errors.HistoryCodes.Count);
        }

        [Fact]
        public void JetronicParseErrors_ReadsErrorsByteAndSwitches()
        {
            var link = new FakeLink();
            using var jet = new ProtocolJetronic(link) { InfoContainer = new InfoContainer(), FlagValues = new FlagValues() };
            var info = new byte[50];
            info[0] = 50; info[1] = 1;
            info[4] = 0b0101_0000;  // CltFail (4), LambdaFail (6)
            info[22] = 0b101;       // ExtSw (0), FullSw (2)
            link.Feed(Frame(0x40, info));

            var f = jet.FlagValues;
            Assert.True(f.Errors[EErrorCode.CLT] && f.Errors[EErrorCode.LAMBDA]);
            Assert.False(f.Errors[EErrorCode.MAP] || f.Errors[EErrorCode.IAT]);
            Assert.True(f.Flags[EFlagCode.EXTSW] && f.Flags[EFlagCode.FULLSW]);
            Assert.False(f.Flags[EFlagCode.IDLESW]);
            // IDLESW is off yet available, while METHANOL is not offered by this protocol at all.
            Assert.True(f.Flags.AvailableCodes.ContainsKey(EFlagCode.IDLESW));
            Assert.False(f.Flags.AvailableCodes.ContainsKey(EFlagCode.METHANOL));
        }

        [Fact]
        public async Task Detection_FailsWhenNoEcuAnswers()
        {
            var link = new FakeLink();
            // Every protocol id is built over the same silent link; with no Answer set, detection
            // must report no ECU.
            foreach (EProtocolId id in Enum.GetValues(typeof(EProtocolId)))
            {
                using var p = ProtocolFactory.Create(id, link);
                p.InfoContainer = new InfoContainer();
                Assert.Equal(id, p.ProtocolId);
                Assert.False(await p.IsEcuConnected());
            }
        }
    }
}
