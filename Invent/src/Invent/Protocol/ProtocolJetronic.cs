/*
 * Talks to a Jetronic ECU over ProtocolBase's request link. The constructor registers REQ_INFO as
 * an idle request, so the link keeps polling it. Each RES_INFO answer arrives in
 * OnReceiveBroadcast, which parses it into InfoContainer, marks the ECU as heard from, and turns
 * the error and IO bits into FlagValues. The read and write methods each send one typed request; a
 * missing or error answer becomes null or false.
 */
using Invent.ErrorCodes;
using System;
using System.Text;
using System.Threading.Tasks;
using Jet = JetronicProtocol_v40;

namespace Invent.Protocol
{
    /// <summary>
    /// The Jetronic ECU sends nothing by itself: REQ_INFO is polled while the link is idle, and its
    /// answer carries the v40 info packet.
    /// </summary>
    public class ProtocolJetronic : ProtocolBase, IProtocol
    {
        /// <summary>
        /// Written on the link's thread and read by IsEcuConnected, hence volatile; nothing sets it
        /// back to false.
        /// </summary>
        volatile bool infoReceived;

        public ProtocolJetronic(IDataLink link) : base(EProtocolId.Jetronic, link)
        {
            ProtocolVersion = Jet.ProtocolConstants.PROTOCOL_VERSION;
            Request.ReceiveBroadcast = OnReceiveBroadcast;
            Request.IdleRequests.Add(new IdleRequest
            {
                Packet = new PacketData
                {
                    Version = ProtocolVersion,
                    Type = (byte)Jet.TPacketType.REQ_INFO,
                    Data = new byte[] { 2, (byte)Jet.TPacketType.REQ_INFO }
                }
            });
        }

        public async Task<bool> IsEcuConnected()
        {
            DebugPrint("ProtocolJetronic: Checking Ecu Connected");
            // infoReceived turns true only after a RES_INFO answer has been parsed, so a link with
            // no answering ECU does not count.
            var IsConnected = await Utils.WaitForResult(500, () => infoReceived);
            DebugPrint($"ProtocolJetronic: Ecu Connected status: {IsConnected}");
            return IsConnected;
        }

        private void OnReceiveBroadcast(PacketData pkt)
        {
            // Does nothing until InfoContainer is set, and ignores every other packet type.
            if (InfoContainer is null || pkt.Type != (byte)Jet.TPacketType.RES_INFO) return;
            InfoContainer.ParseInfoPacket(pkt, ProtocolVersion);
            infoReceived = true;
            ParseErrors();
        }

        private void ParseErrors()
        {
            // Without FlagValues the info is still parsed; only the flags are skipped.
            if (FlagValues is null) return;
            // A key that has not arrived leaves its variable at zero, so every bit from it reads
            // false.
            InfoContainer.Value.TryGetValue("Errors", out var errorsValue);
            InfoContainer.Value.TryGetValue("IOState", out var ioValue);
            var errors = new Utils.Bitfield<Jet.TErrors>((ulong)errorsValue);
            var io = new Utils.Bitfield<Jet.TIOState>((ulong)ioValue);

            FlagValues.Errors[EErrorCode.MAP] = errors[Jet.TErrors.MapFail];
            FlagValues.Errors[EErrorCode.IAT] = errors[Jet.TErrors.IatFail];
            FlagValues.Errors[EErrorCode.CLT] = errors[Jet.TErrors.CltFail];
            FlagValues.Errors[EErrorCode.LAMBDA] = errors[Jet.TErrors.LambdaFail];

            FlagValues.Flags[EFlagCode.IDLESW] = io[Jet.TIOState.IdleSw];
            FlagValues.Flags[EFlagCode.FULLSW] = io[Jet.TIOState.FullSw];
            FlagValues.Flags[EFlagCode.EXTSW] = io[Jet.TIOState.ExtSw];
        }

        public async Task<EcuInfo> ReadEcuInfo()
        {
            DebugPrint("ProtocolJetronic: ReadEcuInfo");
            // The version request goes first; if either request fails, the method returns null
            // without building anything.
            var version = await SendRequest<Jet.TPacketType, Jet.TReqReadVersion, EmsProtocol_v52.TResReadVersion>(Jet.TPacketType.REQ_VERSION);
            if (version is null) return null;
            var desc = await SendRequest<Jet.TPacketType, Jet.TReqReadDesc, Jet.TResReadDesc>(Jet.TPacketType.REQ_READ_DESC);
            if (desc is null) return null;

            var chip = version.Value.ChipId;
            byte[] bTimestamp = BitConverter.GetBytes(chip.Timestamp);
            // Taken before the reverse, so EcuId shows the timestamp's bytes in memory order, e.g.
            // "01-02-03-04".
            string EcuId = BitConverter.ToString(bTimestamp, 0);
            // Reversing makes the read below take the bytes in the opposite order: bytes
            // 01-02-03-04 read as 0x01020304.
            Array.Reverse(bTimestamp);
            var info = new EcuInfo
            {
                EcuName = Encoding.ASCII.GetString(desc.Value.Name).Replace("\0", "").Trim(),
                FwVersion = Encoding.ASCII.GetString(version.Value.Version).Replace("\0", "").Trim(),
                HwVersion = chip.HardwareVersion.ToString("X").Insert(1, "."),
                ProductionDate = DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToUInt32(bTimestamp, 0)).Date,
                EcuId = EcuId,
                ProtocolId = EProtocolId.Jetronic
            };
            DebugPrint($"ProtocolJetronic: ReadEcuInfo success. ECU Name: {info.EcuName}");
            return info;
        }

        public async Task<byte[]> ReadParam(int ParamId)
        {
            // The cast below keeps only the low byte, so ids above 255 wrap.
            if (ParamId < 0) throw new ArgumentOutOfRangeException(nameof(ParamId));
            var res = await SendRequest<Jet.TPacketType, Jet.TReqReadParam, Jet.TResReadParam>
                (Jet.TPacketType.REQ_READ_PARAM, new Jet.TReqReadParam { ParamId = (byte)ParamId });
            DebugPrint($"ProtocolJetronic: ReadParam {ParamId} {(res is null ? "failed" : "success")}");
            // Null when no answer came, the answer was an error, or it was too short for the
            // result struct.
            return res?.Data;
        }

        public async Task<bool> WriteParam(int ParamId, byte[] Data)
        {
            if (ParamId < 0) throw new ArgumentOutOfRangeException(nameof(ParamId));
            if (Data is null) throw new ArgumentNullException(nameof(Data));
            var res = await SendRequest<Jet.TPacketType, Jet.TReqWriteParam, EmsProtocol_v52.TResWriteParam>
                (Jet.TPacketType.REQ_WRITE_PARAM, new Jet.TReqWriteParam { ParamId = (byte)ParamId, Data = Data });
            DebugPrint($"ProtocolJetronic: WriteParam {ParamId} {(res is null ? "failed" : "success")}");
            // Any answer long enough for the result struct counts as success; its content is not
            // looked at.
            return res is not null;
        }

        public async Task<byte[]> ReadTableBlock(int BlockId)
        {
            if (BlockId < 0) throw new ArgumentOutOfRangeException(nameof(BlockId));
            var res = await SendRequest<Jet.TPacketType, Jet.TReqReadTable, Jet.TResReadTable>
                (Jet.TPacketType.REQ_READ_TABLE, new Jet.TReqReadTable { BlockId = (byte)BlockId });
            DebugPrint($"ProtocolJetronic: ReadTableBlock {BlockId} {(res is null ? "failed" : "success")}");
            return res?.Data;
        }

        public async Task<bool> WriteTableBlock(int BlockId, byte[] Data)
        {
            if (BlockId < 0) throw new ArgumentOutOfRangeException(nameof(BlockId));
            if (Data is null) throw new ArgumentNullException(nameof(Data));
            var res = await SendRequest<Jet.TPacketType, Jet.TReqWriteTable, EmsProtocol_v52.TResWriteTable>
                (Jet.TPacketType.REQ_WRITE_TABLE, new Jet.TReqWriteTable { BlockId = (byte)BlockId, Data = Data });
            DebugPrint($"ProtocolJetronic: WriteTableBlock {BlockId} {(res is null ? "failed" : "success")}");
            return res is not null;
        }
    }
}
