/*
 * Describes calibration data in memory: a protocol version, table descriptors over one byte buffer
 * with a block size and block count, and parameter descriptors with a list of byte arrays.
 */
using System.Collections.Generic;

namespace Invent.Calibrations
{
    public interface ICalibrationStorage
    {
        byte ProtocolVersion { get; }
        List<InventTableDesc> Tables { get; }
        byte[] TableStorage { get; }
        int TableBlockSize { get; }
        int TableBlockCount { get; }

        List<InventParamDesc> Params { get; }
        List<byte[]> ParamStorage { get; }
    }
}
