/*
 * Talks to an ECU over a data link. It decodes broadcast telemetry as it arrives, maps flag values
 * to error and status flags, and runs request–response exchanges to read identity data and to read
 * or write parameters and table blocks. All packet types come through the EmsProtocol_v51 alias,
 * which names EmsProtocol_v52. ProtocolVersion stays zero until a broadcast with a supported
 * version arrives, and IsEcuConnected polls exactly that. The request methods return null or false
 * when SendRequest yields no response, instead of throwing.
 */
using Invent.ErrorCodes;
using EmsProtocol_v51 = EmsProtocol_v52;

namespace Invent.Protocol
{
    using System;
    using System.Text;
    using System.Threading.Tasks;

    public class ProtocolEms : ProtocolBase, IProtocol
    {
        public ProtocolEms(IDataLink link) : base(EProtocolId.Ems, link)
        {
            // Registering the callback in the constructor means broadcasts are handled from the
            // first packet the link delivers.
            Request.ReceiveBroadcast = OnReceiveBroadcast;
        }

        public async Task<bool> IsEcuConnected()
        {
            DebugPrint("ProtocolEms: Checking Ecu Connected");
            // Becomes true once a supported broadcast has set ProtocolVersion. If none arrives
            // within the 500 limit, the result is false.
            var IsConnected = await Utils.WaitForResult(500, () => ProtocolVersion != 0);
            DebugPrint($"ProtocolEms: Ecu Connected status: {IsConnected}");

            return IsConnected;
        }

        private void OnReceiveBroadcast(PacketData pkt)
        {
            // Without a container, broadcasts are dropped entirely, so ProtocolVersion never
            // leaves zero.
            if (InfoContainer is null) return;
            // An unsupported version is not recorded, but the packet is still parsed below.
            if (InfoContainer.SupportedProtocolVersions.Contains(pkt.Version))
            {
                ProtocolVersion = pkt.Version;
            }
            InfoContainer.ParseInfoPacket(pkt, 0);

            // Runs after every broadcast and reads whatever values the container holds once the
            // parse is done.
            ParseErrors();
        }

        private void ParseErrors()
        {
            if (FlagValues is null) return;

            // A missing key reads as 0, meaning no bits are set. The stored double is truncated to
            // uint, so 5.0 gives 5.
            uint ReadValue(string key)
            {
                if (InfoContainer.Value.TryGetValue(key, out var value))
                {
                    return (uint)value;
                }
                return 0;
            }

            if (InfoContainer is null) return;
            // Wraps each word in a Bitfield indexed by its enum, so a set bit reads as true.
            var flagMajor = new Utils.Bitfield<EmsProtocol_v51.TFlagMajor>(ReadValue("FlagMajor"));
            var flagMinor = new Utils.Bitfield<EmsProtocol_v51.TFlagMinor>(ReadValue("FlagMinor"));
            var flagNotify = new Utils.Bitfield<EmsProtocol_v51.TFlagNotify>(ReadValue("FlagNotify"));
            var flagNotify2 = new Utils.Bitfield<EmsProtocol_v51.TFlagNotify2>(ReadValue("FlagNotify2"));

            var errors = FlagValues.Errors;
            var flags = FlagValues.Flags;

            // Each call overwrites every listed entry, so a bit that goes clear also clears its
            // error.
            errors[EErrorCode.MAP] = flagMajor[EmsProtocol_v51.TFlagMajor.DAD];
            errors[EErrorCode.CKP] = flagMajor[EmsProtocol_v51.TFlagMajor.DPKV];
            errors[EErrorCode.CMP] = flagMajor[EmsProtocol_v51.TFlagMajor.DF];
            errors[EErrorCode.DBW] = flagMajor[EmsProtocol_v51.TFlagMajor.DBW];
            errors[EErrorCode.TDC] = flagMajor[EmsProtocol_v51.TFlagMajor.DNO];
            errors[EErrorCode.CLT] = flagMajor[EmsProtocol_v51.TFlagMajor.CLT];
            errors[EErrorCode.OILP] = flagMajor[EmsProtocol_v51.TFlagMajor.OILP];
            errors[EErrorCode.FUELP] = flagMajor[EmsProtocol_v51.TFlagMajor.FUELP];

            errors[EErrorCode.LAMBDA] = flagMinor[EmsProtocol_v51.TFlagMinor.Lambda];
            errors[EErrorCode.IAT] = flagMinor[EmsProtocol_v51.TFlagMinor.IAT];
            errors[EErrorCode.FUELT] = flagMinor[EmsProtocol_v51.TFlagMinor.FuelT];
            errors[EErrorCode.OILT] = flagMinor[EmsProtocol_v51.TFlagMinor.OilT];
            errors[EErrorCode.VVT] = flagMinor[EmsProtocol_v51.TFlagMinor.VVT];
            errors[EErrorCode.EGR] = flagMinor[EmsProtocol_v51.TFlagMinor.EGR];

            // TCS comes from TcsCorr being non-zero, not from a flag bit.
            flags[EFlagCode.TCS] = ReadValue("TcsCorr") != 0;
            flags[EFlagCode.METHANOL] = flagNotify[EmsProtocol_v51.TFlagNotify.Methanol];
            flags[EFlagCode.LAUNCH] = flagNotify2[EmsProtocol_v51.TFlagNotify2.Launch];
            flags[EFlagCode.ANTILAG] = flagNotify2[EmsProtocol_v51.TFlagNotify2.AntiLag];
        }

        public async Task<EcuInfo> ReadEcuInfo()
        {
            DebugPrint($"ProtocolEms: ReadEcuInfo");

            // The version request is sent first. If either request fails, the method returns null
            // without building partial info.
            var versionInfo = await SendRequest<EmsProtocol_v51.TPacketType,
                                                EmsProtocol_v51.TReqReadVersion,
                                                EmsProtocol_v51.TResReadVersion>
                                                (EmsProtocol_v51.TPacketType.REQ_VERSION);
            if (versionInfo is null) return null;
            EmsProtocol_v51.TResReadVersion ResReadVersion = versionInfo.Value;

            var res = await SendRequest<EmsProtocol_v51.TPacketType,
                                                EmsProtocol_v51.TReqReadInfo,
                                                EmsProtocol_v51.TResReadInfo>
                                                (EmsProtocol_v51.TPacketType.REQ_READ_INFO,
                                                new EmsProtocol_v51.TReqReadInfo { InfoId = 0 });
            if (res is null) return null;
            EmsProtocol_v51.TResReadInfo resInfo = res.Value;

            // EcuId is the timestamp bytes in native order as dashed hex pairs, taken before the
            // swaps below change the array.
            byte[] bTimestamp = BitConverter.GetBytes(ResReadVersion.ChipId.Timestamp);
            string EcuId = BitConverter.ToString(bTimestamp, 0);
            // Swapping 0↔3 and 1↔2 reverses the four bytes, so on a little-endian host a field
            // holding 0x78563412 is read back as 0x12345678. That result is taken as Unix seconds.
            Utils.Swap(ref bTimestamp[0], ref bTimestamp[3]);
            Utils.Swap(ref bTimestamp[1], ref bTimestamp[2]);
            uint Timestamp = BitConverter.ToUInt32(bTimestamp, 0);

            // NUL padding is removed and whitespace trimmed. HwVersion is uppercase hex with a dot
            // after the first digit, so 0x21 becomes "2.1" and 0x5 becomes "5.".
            var info = new EcuInfo
            {
                EcuName = Encoding.ASCII.GetString(resInfo.Data).Replace("\0", "").Trim(),
                FwVersion = Encoding.ASCII.GetString(ResReadVersion.Version).Replace("\0", "").Trim(),
                HwVersion = ResReadVersion.ChipId.HardwareVersion.ToString("X").Insert(1, "."),
                ProductionDate = DateTimeOffset.FromUnixTimeSeconds(Timestamp).Date,
                EcuId = EcuId,
                ProtocolId = EProtocolId.Ems
            };
            DebugPrint($"ProtocolEms: ReadEcuInfo success. ECU Name: {info.EcuName}");
            return info;
        }

        public async Task<byte[]> ReadParam(int ParamId)
        {
            // Only negative ids are rejected. The byte cast keeps the low eight bits, so 256 is
            // sent as 0 and 300 as 44.
            if (ParamId < 0) throw new ArgumentOutOfRangeException(nameof(ParamId));
            var res = await SendRequest<EmsProtocol_v51.TPacketType,
                                        EmsProtocol_v51.TReqReadParam,
                                        EmsProtocol_v51.TResReadParam>
                                        (EmsProtocol_v51.TPacketType.REQ_READ_PARAM,
                                        new EmsProtocol_v51.TReqReadParam { ParamId = (byte)ParamId });
            DebugPrint($"ProtocolEms: ReadParam {ParamId} {(res is null ? "failed" : "success")}");
            // Null means no response arrived; otherwise the response's Data array is returned.
            return res is null ? null : res.Value.Data;
        }

        public async Task<bool> WriteParam(int ParamId, byte[] Data)
        {
            if (ParamId < 0) throw new ArgumentOutOfRangeException(nameof(ParamId));
            // Null data throws, but its length is not checked here.
            if (Data is null) throw new ArgumentNullException(nameof(Data));
            var res = await SendRequest<EmsProtocol_v51.TPacketType,
                                        EmsProtocol_v51.TReqWriteParam,
                                        EmsProtocol_v51.TResWriteParam>
                                        (EmsProtocol_v51.TPacketType.REQ_WRITE_PARAM,
                                        new EmsProtocol_v51.TReqWriteParam { ParamId = (byte)ParamId, Data = Data });
            DebugPrint($"ProtocolEms: WriteParam {ParamId} {(res is null ? "failed" : "success")}");
            // True means only that a response came back; its contents are not inspected.
            return res is not null;
        }

        public async Task<byte[]> ReadTableBlock(int BlockId)
        {
            // BlockId is truncated to a byte the same way as ParamId.
            if (BlockId < 0) throw new ArgumentOutOfRangeException(nameof(BlockId));
            var res = await SendRequest<EmsProtocol_v51.TPacketType,
                                        EmsProtocol_v51.TReqReadTable,
                                        EmsProtocol_v51.TResReadTable>
                                        (EmsProtocol_v51.TPacketType.REQ_READ_TABLE,
                                        new EmsProtocol_v51.TReqReadTable { BlockId = (byte)BlockId });
            DebugPrint($"ProtocolEms: ReadTableBlock {BlockId} {(res is null ? "failed" : "success")}");
            return res is null ? null : res.Value.Data;
        }

        public async Task<bool> WriteTableBlock(int BlockId, byte[] Data)
        {
            if (BlockId < 0) throw new ArgumentOutOfRangeException(nameof(BlockId));
            // As in WriteParam, null data throws and success means only that a response arrived.
            if (Data is null) throw new ArgumentNullException(nameof(Data));
            var res = await SendRequest<EmsProtocol_v51.TPacketType,
                                        EmsProtocol_v51.TReqWriteTable,
                                        EmsProtocol_v51.TResWriteTable>
                                        (EmsProtocol_v51.TPacketType.REQ_WRITE_TABLE,
                                        new EmsProtocol_v51.TReqWriteTable { BlockId = (byte)BlockId, Data = Data });
            DebugPrint($"ProtocolEms: WriteTableBlock {BlockId} {(res is null ? "failed" : "success")}");
            return res is not null;
        }
    }
}
