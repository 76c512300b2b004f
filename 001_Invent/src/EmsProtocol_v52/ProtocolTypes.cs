namespace EmsProtocol_v52
{
    /// <summary>
    /// Packet codes, as in JetronicProtocol_v40.TPacketType: each answer is its request + 1, and
    /// RES_ERROR is 0xFF.
    /// </summary>
    public enum TPacketType
    {
        REQ_INFO = 0x00,
        RES_INFO = 0x01,
        REQ_READ_PARAM = 0x10,
        RES_READ_PARAM = 0x11,
        REQ_WRITE_PARAM = 0x20,
        RES_WRITE_PARAM = 0x21,
        REQ_READ_TABLE = 0x30,
        RES_READ_TABLE = 0x31,
        REQ_WRITE_TABLE = 0x40,
        RES_WRITE_TABLE = 0x41,
        REQ_READ_INFO = 0x90,
        RES_READ_INFO = 0x91,
        REQ_WRITE_INFO = 0x92,
        RES_WRITE_INFO = 0x93,
        REQ_VERSION = 0xF0,
        RES_VERSION = 0xF1,
        RES_ERROR = 0xFF
    }

    /// <summary>
    /// Bit order of the FlagMajor info value (EmsProtocol_v41.ProtocolConstants.NAME_TFlagMajor).
    /// </summary>
    public enum TFlagMajor { DPKV, DF, DBW, DAD, DNO, CLT, OILP, FUELP }

    public enum TFlagMinor { Lambda, IAT, FuelT, OilT, VVT, EGR }

    public enum TFlagNotify { TableSwitch, MinInjTimeLimit, Marker, AfterstartEnrich, Phase, WritePending, Methanol, IdleCutoff }

    public enum TFlagNotify2 { Launch, FlatShift, AntiLag }
}
