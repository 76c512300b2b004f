/*
 * Runs the main dashboard screen. The constructor binds the view models and shows the current ECU
 * link status. It then subscribes to the manager's link and progress events and builds one digital
 * gauge per entry of DefaultGauges, applying any saved settings to each. Finally it starts a 200
 * ms timer that refreshes the gauges, the lamps and the log readout for as long as the app runs.
 * SaveChanges and LoadGauge share the "gauge" + index property key and an eight-field,
 * semicolon-separated layout, so a change to one must be matched in the other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using EmsProtocol_v52;
using Invent;
using Invent.Gauges;
using Invent.Info;
using Invent.Protocol;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dash_v3.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Gauges are matched to saved settings by their position here: index 0 uses the "gauge0"
        /// property, and so on. A saved entry can replace the ValueId listed for that slot.
        /// </summary>
        static readonly EInfoValueId[] DefaultGauges = { EInfoValueId.Rpm, EInfoValueId.Map, EInfoValueId.Clt, EInfoValueId.Battery };

        readonly MainViewModel vm = new MainViewModel();
        readonly InterfaceViewModel progressVm = new InterfaceViewModel();
        readonly List<IGauge> gauges = new List<IGauge>();

        public MainPage()
        {
            InitializeComponent();
            BindingContext = vm;
            ProgressPanel.BindingContext = progressVm;

            vm.AppName = "dash_v3 " + VersionTracking.CurrentVersion;
            var manager = App.Invent.EcuManager;
            ShowLinkStatus(manager.LinkStatus);
            // The handlers post their work to the main thread because the view models and
            // ReadProgress are bound to views.
            manager.OnEcuLinkChanged += (s, e) => Device.BeginInvokeOnMainThread(() => ShowLinkStatus(e.LinkStatus));
            manager.OnShowProgress += (s, e) => Device.BeginInvokeOnMainThread(() =>
            {
                // Progress counts up to 100. Below 100 the progress panel stays shown.
                // ReadProgress receives the same value divided by 100 for its 0..1 range.
                progressVm.Progress = (int)e.Progress;
                progressVm.InProgress = e.Progress < 100;
                ReadProgress.Progress = e.Progress / 100;
            });

            for (int i = 0; i < DefaultGauges.Length; i++)
            {
                var gauge = new DigitalGauge { ValuesSource = App.Invent.InfoValues, ValueId = DefaultGauges[i] };
                // Saved settings are applied before the gauge is kept and shown, so a stored
                // ValueId replaces the default one from the start.
                LoadGauge(gauge, i);
                gauges.Add(gauge);
                GaugesPanel.Children.Add((View)gauge.Instance);
            }

            // Returning true keeps the timer firing. Device.StartTimer runs the callback on the
            // main thread, so the bound view model can be updated directly.
            Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
            {
                gauges.ForEach(g => g.Update());
                Lamps.Update();
                var logs = App.Invent.EcuManager.Logs;
                vm.LogIsRecorded = logs.IsLogging;
                // For example, a LogDurationMs of 3723000 is shown as "LOG 01:02:03".
                vm.LogTimeText = "LOG " + TimeSpan.FromMilliseconds(logs.LogDurationMs).ToString(@"hh\:mm\:ss");
                return true;
            });
        }

        /// <summary>
        /// Called once at construction and again on every link change, so the connection fields,
        /// the protocol flag and the ECU info text always follow the latest status.
        /// </summary>
        void ShowLinkStatus(eEcuLinkStatus status)
        {
            var manager = App.Invent.EcuManager;
            vm.ConnectionStatus = status.ToString();
            vm.EcuIsConnected = status == eEcuLinkStatus.Connected;
            // With no active protocol, this comparison is false.
            vm.EcuIsJetronic = manager.ActiveProtocol?.ProtocolId == EProtocolId.Jetronic;
            var info = manager.EcuInfo;
            // Shows an empty text until the manager holds ECU info. After that it shows the name
            // and protocol on one line, and the versions and a yyyy-MM-dd production date on the
            // next.
            vm.EcuInfoText = info == null ? "" :
                $"{info.EcuName} ({info.ProtocolId})\nFW {info.FwVersion}  HW {info.HwVersion}  {info.ProductionDate:yyyy-MM-dd}";
            // The progress panel stays open only while Loading. Any other status closes it, even
            // if progress never reached 100.
            if (status != eEcuLinkStatus.Loading)
                progressVm.InProgress = false;
        }

        async void ButtonConnect_Clicked(object sender, EventArgs e)
        {
            var link = App.Invent.EcuManager.DataLink;
            var sheet = new ShowActionSheet("Connect to", "Cancel");
            // The sheet is built from a copy of the device list taken at this moment. Each entry
            // captures its own device for Connect.
            foreach (var dev in link.AvailableDevices.ToArray())
            {
                sheet.Add(dev.Name, () =>
                {
                    link.Connect(dev);
                    // Connect keeps the device it already holds, even when that link was dropped.
                    if (link.ConectionStatus == eDataLinkStatus.Disconnected)
                        link.Reconnect();
                });
            }
            // "Disconnect" is offered only while the link reports a connection.
            if (link.IsConnected)
                sheet.Add("Disconnect", () => link.Disconnect());
            await sheet.Show();
        }

        /// <summary>
        /// Keeps each gauge's value and options in the app's properties for the next start.
        /// </summary>
        public void SaveChanges()
        {
            // Each gauge is stored as value id, peak flag, then enabled, compare-up and threshold
            // for orange and then for red, for example
            // "Rpm;False;True;True;6000;True;True;6500.5". Thresholds use the invariant culture so
            // the decimal point is the same in any locale.
            var props = Application.Current.Properties;
            for (int i = 0; i < gauges.Count; i++)
            {
                var o = gauges[i].Options;
                props["gauge" + i] = string.Join(";", gauges[i].ValueId, o.ShowPeakValue,
                    o.WarningOrange.Enabled, o.WarningOrange.CompareUp, o.WarningOrange.Treshold.ToString(CultureInfo.InvariantCulture),
                    o.WarningRed.Enabled, o.WarningRed.CompareUp, o.WarningRed.Treshold.ToString(CultureInfo.InvariantCulture));
            }
            // The save is started without being awaited.
            Application.Current.SavePropertiesAsync();
        }

        static void LoadGauge(IGauge gauge, int index)
        {
            // Leaves the gauge as it is when there is no application, no entry for this index, or
            // an entry that is not a string.
            if (!(Application.Current?.Properties.TryGetValue("gauge" + index, out var saved) ?? false) || !(saved is string text))
                return;
            // Fields are read in the order SaveChanges writes them. Fewer than eight fields, or a
            // field that does not parse, makes this throw.
            var f = text.Split(';');
            var o = gauge.Options;
            gauge.ValueId = (EInfoValueId)Enum.Parse(typeof(EInfoValueId), f[0]);
            o.ShowPeakValue = bool.Parse(f[1]);
            o.WarningOrange.Enabled = bool.Parse(f[2]);
            o.WarningOrange.CompareUp = bool.Parse(f[3]);
            // Reading with the invariant culture matches how SaveChanges writes the value, so
            // "6500.5" comes back as 6500.5 in any locale.
            o.WarningOrange.Treshold = double.Parse(f[4], CultureInfo.InvariantCulture);
            o.WarningRed.Enabled = bool.Parse(f[5]);
            o.WarningRed.CompareUp = bool.Parse(f[6]);
            o.WarningRed.Treshold = double.Parse(f[7], CultureInfo.InvariantCulture);
        }
    }
}
