namespace EmsProtocol_v52
{
    /// <summary>
    /// The request codes ProtocolEms sends, as in JetronicProtocol_v40.TPacketType; each answer is
    /// its request + 1.
    /// </summary>
    public enum TPacketType
    {
        REQ_READ_PARAM = 0x10,
        REQ_WRITE_PARAM = 0x20,
        REQ_READ_TABLE = 0x30,
        REQ_WRITE_TABLE = 0x40,
        REQ_READ_INFO = 0x90,
        REQ_VERSION = 0xF0
    }

    /// <summary>
    /// Bit order of the FlagMajor info value (EmsProtocol_v41.ProtocolConstants.NAME_TFlagMajor).
    /// </summary>
    public enum TFlagMajor { DPKV, DF, DBW, DAD, DNO, CLT, OILP, FUELP }

    public enum TFlagMinor { Lambda, IAT, FuelT, OilT, VVT, EGR }

    public enum TFlagNotify { TableSwitch, MinInjTimeLimit, Marker, AfterstartEnrich, Phase, WritePending, Methanol, IdleCutoff }

    public enum TFlagNotify2 { Launch, FlatShift, AntiLag }
}
