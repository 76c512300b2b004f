/*
 * Holds the calibration bytes. Every table block sits in one array, with block n starting at n ×
 * TableBlockSize. Each parameter block has its own buffer at the same index as its descriptor in
 * Params. All sizes are fixed when the object is built.
 */
using System.Collections.Generic;
using System.Linq;

namespace Invent.Calibrations
{
    public class CalibrationStorage : ICalibrationStorage
    {
        public byte ProtocolVersion { get; }
        public List<InventTableDesc> Tables { get; }
        public byte[] TableStorage { get; }
        public int TableBlockSize { get; }
        public int TableBlockCount { get; }
        public List<InventParamDesc> Params { get; }
        public List<byte[]> ParamStorage { get; }

        public CalibrationStorage(byte protocolVersion, List<InventTableDesc> tables, int blockSize, int blockCount, List<InventParamDesc> parameters)
        {
            ProtocolVersion = protocolVersion;
            Tables = tables;
            TableBlockSize = blockSize;
            TableBlockCount = blockCount;
            TableStorage = new byte[blockSize * blockCount];
            Params = parameters;
            ParamStorage = parameters.Select(p => new byte[p.Size]).ToList();
        }
    }
}
