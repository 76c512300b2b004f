/*
 * Tracks an ECU over a Bluetooth data link and mirrors link changes as ECU link events, which
 * SetLinkStatus raises only when the status really changes. When the link reports Connected, a
 * background search tries each protocol until one answers, reads the ECU info, then reads and
 * saves the calibration while reporting progress through OnShowProgress. Once the ECU is ready,
 * logging is turned on. On a disconnect, any recorded log is zipped together with the current
 * calibration, and logging is turned off. Searches are chained on one task field, so a new search
 * starts only after the previous one has finished.
 */
using Invent;
using Invent.Calibrations;
using Invent.ErrorCodes;
using Invent.Protocol;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace dash_v3
{
    public class EcuLinkChangedEventArgs : EventArgs
    {
        public eEcuLinkStatus LinkStatus;
    }

    public class EcuProgressEventArgs : EventArgs
    {
        public double Progress;
    }


    public class EcuManager
    {
        public readonly IDataLink DataLink = new BluetoothLink();

        public eEcuLinkStatus LinkStatus { get; private set; }

        public event EventHandler<EcuLinkChangedEventArgs> OnEcuLinkChanged;

        public event EventHandler<EcuProgressEventArgs> OnShowProgress;

        public EcuLogFiles Logs = new EcuLogFiles();
        public CalibrationManager Calibrations = new CalibrationManager();
        public EcuInfo EcuInfo;

        public IProtocol ActiveProtocol;
        /// <summary>
        /// The last search in the chain. It starts completed, so the first Connected event begins a
        /// search at once.
        /// </summary>
        Task search = Task.CompletedTask;

        public EcuManager()
        {
            // Handlers run in the order they were added: the log is saved on a disconnect before
            // the link change clears it.
            DataLink.OnDataLinkStatusChanged += DataLink_OnLinkStatusChanged;
            // The log recorder shares this link so it can record traffic from it.
            Logs.DataLink = DataLink;
        }

        private void SetLinkStatus(eEcuLinkStatus status)
        {
            // The search sets Searching on every pass of its loop, so this check keeps the event
            // from being raised again and again.
            if (LinkStatus != status)
            {
                LinkStatus = status;
                OnEcuLinkChanged?.Invoke(this, new EcuLinkChangedEventArgs { LinkStatus = status });
            }
        }

        /// <summary>
        /// Returns false only when the log itself could not be saved. The calibration goes into the
        /// zip only when both ECU info and calibration storage exist.
        /// </summary>
        public bool SaveLogFile()
        {
            // EcuInfo is null when no ECU was read, and the name is then left to MakeFileName.
            var baseName = StorageFolders.MakeFileName(EcuInfo?.EcuName, "");
            string logName = "log_" + baseName + ".bin";
            var src = Logs.SaveFile(logName);
            if (src == null)
                return false;

            string calFn = baseName + ".imf";
            var calSrc = Path.Combine(StorageFolders.Cache, calFn);
            bool hasCal = false;
            if (EcuInfo != null && Calibrations.Storage != null)
            {
                Calibrations.WriteToFile(calSrc, EcuInfo);
                hasCal = true;
            }

            Directory.CreateDirectory(StorageFolders.Log);
            string zipName = "log_" + baseName + ".zip";
            var zipFile = Path.Combine(StorageFolders.Log, zipName);

            using (ZipArchive archive = ZipFile.Open(zipFile, ZipArchiveMode.Create))
            {
                // Entries are stored under their bare file names, so the zip has no folders
                // inside.
                archive.CreateEntryFromFile(src, Path.GetFileName(src));
                if (hasCal)
                    archive.CreateEntryFromFile(calSrc, Path.GetFileName(calSrc));
            }

            File.Delete(src);
            // File.Delete does not throw for a missing file, so this step also works when no
            // calibration was written.
            File.Delete(calSrc);
            return true;
        }

        /// <summary>
        /// Returns false when there is no ECU info or storage, when the read fails, or when
        /// SaveFile gives no path.
        /// </summary>
        public async Task<bool> ReadAndSaveCalFile(IProgress<double> progress, eCalFileType fileType, string suffix = "")
        {
            if (EcuInfo == null || Calibrations.Storage == null)
                return false;
            bool success = await Calibrations.ReadFromEcu(progress);
            if (!success)
                return false;
            var fn = StorageFolders.MakeFileName(EcuInfo.EcuName, suffix) + ".imf";
            var fullFn = Calibrations.SaveFile(fn, EcuInfo, fileType);
            if (fullFn == null)
                return false;
            return true;
        }
        /// <summary>
        /// Loops until an ECU is ready or the link drops. While the link is up and no protocol
        /// answers, detection simply repeats. A failed calibration read also starts a new pass.
        /// </summary>
        private async Task SearchForEcu()  // try to connect.. when ok: try to Read ECU
        {
            // Clears the previous ECU so a new search never reports stale data.
            EcuInfo = null;
            Calibrations.Clear();

            bool ecuReady = false;
            while (true)
            {
                SetLinkStatus(eEcuLinkStatus.Searching);
                SysLog.WriteLine("SearchForEcu: DetectProtocol");
                ActiveProtocol = await DetectProtocol();
                if (DataLink.IsConnected)
                {
                    if (ActiveProtocol != null)
                    {
                        SetLinkStatus(eEcuLinkStatus.Loading);
                        SysLog.WriteLine("SearchForEcu: ReadEcuInfo");
                        EcuInfo = await ActiveProtocol.ReadEcuInfo();

                        // The link can drop during the await. In that case the search leaves
                        // without marking the ECU connected, because the disconnect handler has
                        // already set the status.
                        if (!DataLink.IsConnected)
                            break;

                        // With Jetronic, missing ECU info means the whole detection is tried
                        // again. Other protocols with no info count as ready, without a
                        // calibration read.
                        if (ActiveProtocol.ProtocolId == EProtocolId.Jetronic && EcuInfo == null)
                            continue;

                        // no eprom found?
                        if (EcuInfo == null || ActiveProtocol == null)
                        {
                            // Marked ready without calibration data, so EcuConnected still turns
                            // logging on.
                            ecuReady = true;
                            break;
                        }

                        SysLog.WriteLine("SearchForEcu: Read params from ecu");
                        Calibrations.Init(ActiveProtocol);
                        bool ok = await ReadEcuWithProgress();
                        if (!DataLink.IsConnected)
                            break;

                        if (ok)
                        {
                            ecuReady = true;
                            break;
                        }
                    }
                }
                else
                {
                    break;  // bt connection lost
                }
            }

            if (ecuReady)
            {
                SysLog.WriteLine("SearchForEcu: Ecu Connected");
                SetLinkStatus(eEcuLinkStatus.Connected);
                EcuConnected();
            }
            SysLog.WriteLine("SearchForEcu task exited. EcuInfo: ", EcuInfo?.EcuName ?? "<null>");
        }

        /// <summary>
        /// Connected starts a search and Connecting is passed through. Every other status is
        /// treated as a disconnect and saves the log.
        /// </summary>
        private void DataLink_OnLinkStatusChanged(object sender, DataLinkStatusChangedEventArgs args)
        {
            SysLog.WriteLine("DataLinkStatusChanged: " + args.Status.ToString());
            if (args.Status == eDataLinkStatus.Connected)
            {
                // Runs the search off the event thread without awaiting it, after any earlier
                // search has ended. A search that throws ends with the ECU disconnected.
                search = search.ContinueWith(async _ =>
                {
                    try
                    {
                        await SearchForEcu();
                    }
                    catch (Exception ex)
                    {
                        SysLog.WriteLine("SearchForEcu: " + ex.Message);
                        SetLinkStatus(eEcuLinkStatus.Disconnected);
                    }
                }, TaskScheduler.Default).Unwrap();
            }
            else if (args.Status == eDataLinkStatus.Connecting)
            {
                SetLinkStatus(eEcuLinkStatus.Connecting);
            }
            else
            {
                SetLinkStatus(eEcuLinkStatus.Disconnected);
                EcuDisconnected();
            }
        }

        private void EcuDisconnected()
        {
            // Saves a file only when something was recorded.
            if (Logs.LogDurationMs > 0)
            {
                SaveLogFile();
            }
            Logs.EnableLogging = false;
        }

        private void EcuConnected()
        {
            Logs.EnableLogging = true;
            Updater.UpdateDefaultCals();
        }

        /// <summary>
        /// Wraps the progress event so each reported fraction is raised as OnShowProgress.
        /// </summary>
        private Task<bool> ReadEcuWithProgress()
        {
            var progress = new Progress<double>(p =>
                OnShowProgress?.Invoke(this, new EcuProgressEventArgs { Progress = p })
            );
            // A successful connect read is kept as a History file with the suffix "connected".
            return ReadAndSaveCalFile(progress, eCalFileType.History, "connected");
        }

        /// <summary>
        /// Empties the app's shared info and flag containers and points the candidate protocol at
        /// them, so values from an earlier protocol do not remain.
        /// </summary>
        private void ActivateProtocol(IProtocol p)
        {
            App.Invent.InfoValues.Clear();
            App.Invent.FlagValues.Clear();

            p.InfoContainer = App.Invent.InfoValues.InfoContainer;
            p.FlagValues = App.Invent.FlagValues;
        }

        /// <summary>
        /// Tries the protocols in enum declaration order and returns the first one whose
        /// IsEcuConnected is true. Returns null if none of them answers.
        /// </summary>
        private async Task<IProtocol> DetectProtocol()
        {
            SysLog.WriteLine("DetectProtocol started");
            foreach (EProtocolId en in Enum.GetValues(typeof(EProtocolId)))
            {
                ActiveProtocol?.Dispose();

                var p = ProtocolFactory.Create(en, DataLink);
                ActivateProtocol(p);

                bool ok = await p.IsEcuConnected();
                if (ok)
                    return p;
                // A protocol that did not answer is disposed before the next one is created on the
                // same link.
                p.Dispose();
            }
            ActiveProtocol?.Dispose();
            return null;
        }
    }
}
