using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using dash_v3;
using Invent;
using Invent.Info;
using Xunit;
using static Tests.TestPhone;

namespace Tests
{
    public class AppTests
    {
        [Fact]
        public void StartConnectEms_ShowsStatusEcuInfoAndMovingGauges()
        {
            Connect("EmsDemo");
            var screen = Screen("show");
            Assert.Contains("[Connected]", screen);
            Assert.Contains("EmsDemo (Ems) / FW 5.2.11  HW 2.1  2021-03-15", screen);
            // Takes everything after the first digital gauge marker, so two reads differ only when
            // a gauge shows a new value; Split throws if the marker is missing.
            string Gauges() => Screen("show").Split("tappable DigitalGauge", 2)[1];
            var first = Gauges();
            Assert.True(WaitFor(() => Gauges() != first));
            // Waits until the label under the battery voltage title holds a number with one
            // decimal; the current screen is passed as the failure message.
            Assert.True(WaitFor(() => Regex.IsMatch(Screen("show"), @"Battery voltage, V \(lightgray\)\n.*label: \d+\.\d\n")), Screen("show"));
            Assert.True(WaitFor(() => App.Invent.InfoValues[EInfoValueId.FuelLevel].Value > 0));
        }

        [Fact]
        public void ConnectJetronic_ReadsIdentityCalibrationAndValues()
        {
            var ecu = Handset.Adapter.Ecus.First(e => e.Name == "JetronicDemo");
            Connect("JetronicDemo");
            var screen = Screen("show");
            Assert.Contains("JetronicDemo (Jetronic) / FW 4.0.7  HW 1.3  2021-03-15", screen);
            Assert.Contains("lamp CE (gold)", screen);
            Assert.Matches(@"label: IDLE \(greenyellow\)\n", screen);
            Assert.True(WaitFor(() => App.Invent.InfoValues[EInfoValueId.Rpm].IsAvailable));
            // EGT stays unavailable on this Jetronic connection even after RPM has arrived.
            Assert.False(App.Invent.InfoValues[EInfoValueId.Egt].IsAvailable);

            var storage = Manager.Calibrations.Storage;
            Assert.Equal(ecu.Tables, storage.TableStorage);
            // Storage keeps only the first 42 bytes of the ECU's param 1.
            Assert.Equal(ecu.Params[1].Take(42), storage.ParamStorage[1]);
            var history = Directory.GetFiles(StorageFolders.History, "JetronicDemo_*_connected.imf");
            Assert.NotEmpty(history);
            Assert.Contains("Param.ParamStruct2=", File.ReadAllText(history.Last()));
        }

        [Fact]
        public void ReadingCalibration_ReportsProgressToTheEnd()
        {
            var seen = new System.Collections.Concurrent.ConcurrentBag<double>();
            Manager.OnShowProgress += (s, e) => seen.Add(e.Progress);
            Connect("EmsDemo");
            Assert.True(WaitFor(() => seen.Contains(100)));
            // Negative reports are not counted; 52 remain, and the final 100 is one of them.
            Assert.Equal(51 + 1, seen.Count(p => p >= 0));
            Assert.Equal(Handset.Adapter.Ecus[0].Tables, Manager.Calibrations.Storage.TableStorage);
            Assert.DoesNotContain("Reading calibration", Screen("show"));
        }

        [Fact]
        public void ErrorPage_ListsActiveBeforeHistory_AndClearsHistory()
        {
            Connect("EmsDemo");
            Assert.True(WaitFor(() => App.Invent.FlagValues.Errors.HistoryCodes.Count == 1));
            Assert.Contains("lamp METHANOL (gold)\n", Screen("show"));
            // The number Find gives for the lamps bar is the tap target, and tapping it opens the
            // error codes page.
            var page = Screen("tap " + Find(Screen("show"), "tappable LampsBar"));
            Assert.Contains("=== ErrorCodesPage ===", page);
            var lines = page.Split('\n');
            int map = System.Array.FindIndex(lines, l => l.Contains("MAP sensor fail (red)"));
            int lambda = System.Array.FindIndex(lines, l => l.Contains("Lambda sensor fail (gray)"));
            // The red active code must come before the gray history code; a missing line gives -1
            // and fails the check.
            Assert.True(map > 0 && lambda > map);

            // Tapping the first icon asks for confirmation; answering Yes clears only the history
            // and leaves the active code on the same page.
            Screen("tap " + Find(page, "[icon"));
            page = Screen("answer Yes");
            Assert.Contains("MAP sensor fail (red)", page);
            Assert.DoesNotContain("Lambda sensor fail", page);
            Assert.Contains("=== ErrorCodesPage ===", page);
        }

        [Fact]
        public void GaugeSettings_AreWrittenShownAndKeptForTheNextStart()
        {
            Connect("EmsDemo");
            var page = Screen("tap " + Find(Screen("show"), "tappable DigitalGauge"));
            Assert.Contains("=== GaugeSettingsPage ===", page);
            // Read on the main thread; the index is what the pick command takes.
            int afr = OnMain(() => ((Xamarin.Forms.Picker)FindView<Xamarin.Forms.Picker>()).Items.IndexOf("Air fuel ratio"));
            page = Screen($"pick {Find(page, "picker:")} {afr}");
            Assert.Contains("picker: Air fuel ratio [", page);
            page = Screen("toggle " + Find(page, "switch: off"));
            page = Screen("toggle " + (Find(page, "label: Orange warning") + 1));
            page = Screen($"text {Find(page, "entry:")} 1");
            page = Screen("toggle " + Find(page, "( ) High"));
            var main = Screen("tap " + Find(page, "[OK]"));

            Assert.Contains("=== MainPage ===", main);
            Assert.True(WaitFor(() => Screen("show").Contains("Air fuel ratio")));
            Assert.True(Regex.IsMatch(Screen("show"), @"label: \d+\.\d \(orange\)\n.*label: Peak \d+\.\d"), Screen("show"));

            // Saving, then building a new main page, stands for the next start, which must read
            // the saved settings back.
            OnMain(() => { ((dash_v3.Pages.MainPage)App.Current.MainPage).SaveChanges(); App.Current.MainPage = new dash_v3.Pages.MainPage(); return true; });
            Assert.True(WaitFor(() => Screen("show").Contains("label: Air fuel ratio")));
            page = Screen("tap " + Find(Screen("show"), "tappable DigitalGauge"));
            // The text before the orange settings holds the first switch, which was turned on
            // earlier.
            Assert.Contains("switch: on", page.Split("Orange")[0]);
            Assert.Contains("entry: 1\n", page);
            Assert.Contains("(x) High", page);
            Home();
        }

        /// <summary>
        /// Searches the current page's content and all of its logical descendants; First throws if
        /// no view of type T is there.
        /// </summary>
        static Xamarin.Forms.View FindView<T>() =>
            ((Xamarin.Forms.ContentPage)App.CurrentPage).Content.LogicalChildren().OfType<T>().Cast<Xamarin.Forms.View>().First();

        [Fact]
        public void Logs_AreZippedOnDisconnectAndOnSleep()
        {
            var logs = new EcuLogFiles();
            Connect("EmsDemo");
            logs.ClearFiles();
            // Waits until something has been logged, so that sleeping has a log to zip.
            Assert.True(WaitFor(() => Manager.Logs.LogDurationMs > 300));
            Screen("sleep");
            Assert.Single(logs.ListFiles());
            // Log names tell the second, so the next one is a second later.
            Assert.True(WaitFor(() => Manager.Logs.LogDurationMs > 1100));
            Disconnect();
            var files = logs.ListFiles();
            Assert.Equal(2, files.Count);
            using (var zip = ZipFile.OpenRead(files[0].FullPath))
                Assert.Equal(new[] { ".bin", ".imf" }, zip.Entries.Select(e => Path.GetExtension(e.Name)).OrderBy(x => x));
            logs.ClearFiles();
            Assert.Empty(logs.ListFiles());
        }
    }

    static class ElementExtensions
    {
        /// <summary>
        /// Lists the element first, then each child's subtree in order, depth first.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<Xamarin.Forms.Element> LogicalChildren(this Xamarin.Forms.Element e) =>
            new[] { e }.Concat(((Xamarin.Forms.IElementController)e).LogicalChildren.SelectMany(LogicalChildren));
    }
}
