/*
 * Keeps the connected ECU's calibration image and moves it between the ECU and disk. Init must run
 * first: it builds a CalibrationStorage sized for the active protocol. ReadFromEcu then fills that
 * storage block by block through the same protocol, and WriteToFile turns it into text. Clear
 * drops both the protocol and the storage, after which ReadFromEcu returns false at once.
 */
using Invent.Protocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using JetronicProtocol_v40;
using EmsProtocol_v52;

namespace Invent.Calibrations
{
    /// <summary>
    /// Holds the ECU's calibration: its tables and parameter blocks, read through the active
    /// protocol, and writes them with the ECU's identity to an .imf file.
    /// </summary>
    public class CalibrationManager
    {
        /// <summary>
        /// Set by Init and used by ReadFromEcu; null before Init and after Clear.
        /// </summary>
        IProtocol protocol;

        public ICalibrationStorage Storage { get; private set; }

        public void Init(IProtocol activeProtocol)
        {
            protocol = activeProtocol;
            // Jetronic gets the v40 table layout and two parameter blocks; any other protocol gets
            // the v52 layout with no parameter blocks, so its reads cover tables only.
            if (protocol.ProtocolId == EProtocolId.Jetronic)
            {
                Storage = new CalibrationStorage(protocol.ProtocolVersion, new InventTables_v40(), InventTables_v40.BlockSize, InventTables_v40.BlockCount,
                    new List<InventParamDesc>
                    {
                        new InventParamDesc { Name = nameof(ParamStruct), Id = (int)TParamId.prmParam1, Size = Marshal.SizeOf<ParamStruct>() },
                        new InventParamDesc { Name = nameof(ParamStruct2), Id = (int)TParamId.prmParam2, Size = Marshal.SizeOf<ParamStruct2>() },
                    });
            }
            else
            {
                Storage = new CalibrationStorage(protocol.ProtocolVersion, new InventTables_v52(), InventTables_v52.BlockSize, InventTables_v52.BlockCount,
                    new List<InventParamDesc>());
            }
        }

        public void Clear()
        {
            protocol = null;
            Storage = null;
        }

        /// <summary>
        /// Reads every table block, then every parameter block. Progress runs from 0 to 100;
        /// a failed read stops and gives false.
        /// </summary>
        public async Task<bool> ReadFromEcu(IProgress<double> progress)
        {
            // A local copy, so a Clear during the awaits below cannot swap the storage out from
            // under the loops.
            var storage = Storage;
            if (storage == null || protocol == null)
                return false;
            // Each table block and each parameter counts as one step; with 8 blocks and 2
            // parameters every step adds 10 to the progress.
            int total = storage.TableBlockCount + storage.Params.Count;
            int done = 0;
            progress?.Report(0);
            for (int block = 0; block < storage.TableBlockCount; block++)
            {
                var data = await protocol.ReadTableBlock(block);
                if (data == null)
                    return false;
                // Block n lands at n × TableBlockSize, so the blocks fill TableStorage end to end
                // in order.
                Array.Copy(data, 0, storage.TableStorage, block * storage.TableBlockSize, storage.TableBlockSize);
                progress?.Report(100.0 * ++done / total);
            }
            for (int i = 0; i < storage.Params.Count; i++)
            {
                var data = await protocol.ReadParam(storage.Params[i].Id);
                if (data == null)
                    return false;
                // Copies Size bytes into the parameter's own buffer, whose index matches its index
                // in Params.
                Array.Copy(data, storage.ParamStorage[i], storage.Params[i].Size);
                progress?.Report(100.0 * ++done / total);
            }
            return true;
        }

        public string SaveFile(string name, EcuInfo ecuInfo, eCalFileType fileType)
        {
            // History and Stock go to their own folders; every other type goes to Calibrations.
            string folder = fileType == eCalFileType.History ? StorageFolders.History
                : fileType == eCalFileType.Stock ? StorageFolders.Stock : StorageFolders.Calibrations;
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            WriteToFile(path, ecuInfo);
            return path;
        }

        /// <summary>
        /// An .imf file is text: one "key=value" line for each identity field, then the table
        /// bytes and each parameter block in hex.
        /// </summary>
        public void WriteToFile(string path, EcuInfo ecuInfo)
        {
            var storage = Storage;
            var lines = new List<string>
            {
                "EcuName=" + ecuInfo.EcuName,
                "FwVersion=" + ecuInfo.FwVersion,
                "HwVersion=" + ecuInfo.HwVersion,
                "ProductionDate=" + ecuInfo.ProductionDate.ToString("yyyy-MM-dd"),
                "EcuId=" + ecuInfo.EcuId,
                "ProtocolId=" + ecuInfo.ProtocolId,
                "ProtocolVersion=" + storage.ProtocolVersion,
                "Tables=" + BitConverter.ToString(storage.TableStorage).Replace("-", ""),
            };
            for (int i = 0; i < storage.Params.Count; i++)
                lines.Add("Param." + storage.Params[i].Name + "=" + BitConverter.ToString(storage.ParamStorage[i]).Replace("-", ""));
            File.WriteAllLines(path, lines);
        }
    }
}
