/*
 * Checks CalibrationManager against FailingProtocol, an in-memory Jetronic protocol, so no ECU is
 * needed. One test stops a table read partway and expects false. Another reads everything and
 * checks the key=value .imf that SaveFile writes and the folder it goes to. The last checks that
 * SaveLogFile writes nothing when no log was recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using dash_v3;
using Invent;
using Invent.Calibrations;
using Invent.Info;
using Invent.Protocol;
using Xunit;
using static Tests.TestPhone;

namespace Tests
{
    public class CalibrationTests
    {
        /// <summary>
        /// A Jetronic protocol whose table reads fail from FailBlock on.
        /// </summary>
        class FailingProtocol : IProtocol
        {
            /// <summary>
            /// int.MaxValue lets every block read; a smaller value makes that block and every later
            /// one return null.
            /// </summary>
            public int FailBlock = int.MaxValue;
            public EProtocolId ProtocolId { get; init; } = EProtocolId.Jetronic;
            public byte ProtocolVersion { get; set; } = 0x40;
            public InfoContainer InfoContainer { get; set; }
            public FlagValues FlagValues { get; set; }
            public Task<EcuInfo> ReadEcuInfo() => Task.FromResult<EcuInfo>(null);
            public Task<bool> IsEcuConnected() => Task.FromResult(true);
            /// <summary>
            /// Each param is 96 bytes of its id plus one, so param 1 is all 0x02.
            /// </summary>
            public Task<byte[]> ReadParam(int id) => Task.FromResult(Enumerable.Repeat((byte)(id + 1), 96).ToArray());
            public Task<bool> WriteParam(int id, byte[] data) => Task.FromResult(true);
            /// <summary>
            /// Block N is 64 bytes of value N, so block 27 is all 0x1B.
            /// </summary>
            public Task<byte[]> ReadTableBlock(int id) => Task.FromResult(id >= FailBlock ? null : Enumerable.Repeat((byte)id, 64).ToArray());
            public Task<bool> WriteTableBlock(int id, byte[] data) => Task.FromResult(true);
            public void Dispose() { }
        }

        static readonly EcuInfo Info = new EcuInfo
        {
            EcuName = "Test", FwVersion = "4.0.1", HwVersion = "1.3", ProductionDate = new DateTime(2021, 3, 15),
            EcuId = "00-11-22-33", ProtocolId = EProtocolId.Jetronic
        };

        [Fact]
        public async Task ReadFromEcu_StopsWithFalseWhenABlockFails()
        {
            var cal = new CalibrationManager();
            // Reading before Init must give false.
            Assert.False(await cal.ReadFromEcu(null));
            cal.Init(new FailingProtocol { FailBlock = 3 });
            double last = -1;
            Assert.False(await cal.ReadFromEcu(new SyncProgress(p => last = p)));
            // Blocks 0 to 2 are read before block 3 fails, and the last progress reported must lie
            // between 10 and 11.
            Assert.InRange(last, 10, 11);
            cal.Clear();
            Assert.Null(cal.Storage);
        }

        /// <summary>
        /// Calls back at once on the reporting thread, unlike Progress&lt;T&gt;, which posts to the
        /// captured context, so last is already set when the read returns.
        /// </summary>
        class SyncProgress : IProgress<double>
        {
            readonly Action<double> report;
            public SyncProgress(Action<double> action) => report = action;
            public void Report(double value) => report(value);
        }

        [Fact]
        public async Task SaveFile_WritesIdentityTablesAndParamsInTheFolderOfItsType()
        {
            _ = Handset;
            var cal = new CalibrationManager();
            cal.Init(new FailingProtocol());
            Assert.True(await cal.ReadFromEcu(null));
            // The 96-byte reads are kept as 58 and 42 bytes.
            Assert.Equal(new[] { 58, 42 }, cal.Storage.ParamStorage.Select(p => p.Length));

            var path = cal.SaveFile("user.imf", Info, eCalFileType.User);
            Assert.Equal(Path.Combine(StorageFolders.Calibrations, "user.imf"), path);
            Assert.StartsWith(StorageFolders.Stock, cal.SaveFile("stock.imf", Info, eCalFileType.Stock));
            var lines = File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(l => l[0], l => l[1]);
            // ProtocolVersion 0x40 is written in decimal as 64, and the date as year-month-day.
            Assert.Equal(("Test", "4.0.1", "1.3", "2021-03-15", "00-11-22-33", "Jetronic", "64"),
                (lines["EcuName"], lines["FwVersion"], lines["HwVersion"], lines["ProductionDate"], lines["EcuId"], lines["ProtocolId"], lines["ProtocolVersion"]));
            // 28 blocks of 64 bytes at two hex characters a byte gives 3584 characters.
            Assert.Equal(28 * 64 * 2, lines["Tables"].Length);
            // Block 27 starts at character 27 × 128 = 3456 and reads 1B1B1B.
            Assert.Equal("1B1B1B", lines["Tables"].Substring(27 * 128, 6));
            Assert.Equal(string.Concat(Enumerable.Repeat("02", 42)), lines["Param.ParamStruct2"]);
        }

        [Fact]
        public void SaveLogFile_SavesNothingWhenNothingWasRecorded()
        {
            // Disconnects first so that no connection is recording a log.
            Disconnect();
            var logs = new EcuLogFiles();
            logs.ClearFiles();
            Assert.False(Manager.SaveLogFile());
            Assert.Empty(logs.ListFiles());
        }
    }
}
