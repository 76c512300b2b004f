/*
 * Provides the shared phone every test drives and a hand-fed data link. The phone is created once,
 * lazily, after environment variables set its data folder, update server and ECU flags; tests then
 * act on it only through screen commands and its main loop, which is why test parallelization is
 * switched off below.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using dash_v3;
using Invent.Protocol;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One phone for all tests (Forms keeps its platform in statics), driven through its screen.
    /// </summary>
    public static class TestPhone
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "dash-tests-" + Guid.NewGuid().ToString("N"));

        static readonly Lazy<Phone.Phone> phone = new Lazy<Phone.Phone>(() =>
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            Environment.SetEnvironmentVariable("DASH_UPDATE_SERVER", "http://127.0.0.1:1");
            Environment.SetEnvironmentVariable("ECU_FLAGS", "MAP,LAMBDA:1,METHANOL,IDLESW");
            // Output is discarded until UpdaterTests.Watch replaces it to capture the screen.
            var p = new Phone.Phone { Output = _ => { } };
            p.Start();
            return p;
        });

        public static Phone.Phone Handset => phone.Value;
        public static EcuManager Manager => App.Invent.EcuManager;

        public static string Screen(string command) => Handset.Command(command);

        public static T OnMain<T>(Func<T> func) => Handset.Loop.Invoke(func);

        /// <summary>
        /// Polls every 50 ms and checks once more after the timeout; with the default 10000 ms that
        /// is up to 200 polls plus the last check.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            for (int waited = 0; waited < timeoutMs; waited += 50)
            {
                if (condition()) return true;
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>
        /// The number of the first screen line that holds text.
        /// </summary>
        public static int Find(string screen, string text)
        {
            var line = screen.Split('\n').First(l => l.Contains(text));
            // Screen lines start with their number; First throws when no line holds the text.
            return int.Parse(line.Trim().Split(' ')[0]);
        }

        public static void Home()
        {
            OnMain(() =>
            {
                // Pops modal pages on the main loop until the stack is empty, leaving the main
                // page showing.
                while (App.Current.MainPage.Navigation.ModalStack.Count > 0)
                    App.Current.MainPage.Navigation.PopModalAsync();
                return true;
            });
        }

        public static void Connect(string ecu)
        {
            Disconnect();
            // Taps the line showing [Disconnected], picks the ECU by name from the choice that
            // follows, then waits up to 10 s for Connected.
            Screen("tap " + Find(Screen("show"), "[Disconnected]"));
            Screen("answer " + ecu);
            Assert.True(WaitFor(() => Manager.LinkStatus == eEcuLinkStatus.Connected), "not connected to " + ecu);
        }

        public static void Disconnect()
        {
            Home();
            if (Manager.LinkStatus == eEcuLinkStatus.Disconnected) return;
            // The status line shows the current status in brackets, so it is found by that text
            // whatever the state.
            Screen("tap " + Find(Screen("show"), "[" + Manager.LinkStatus + "]"));
            var screen = Screen("answer Disconnect");
            Assert.True(WaitFor(() => Manager.LinkStatus == eEcuLinkStatus.Disconnected), Manager.LinkStatus + "\n" + screen);
        }
    }

    /// <summary>
    /// A data link the test feeds by hand; it keeps what is sent.
    /// </summary>
    public class FakeLink : DataLinkBase, IDataLink
    {
        public readonly System.Collections.Generic.List<byte[]> Sent = new System.Collections.Generic.List<byte[]>();
        public Action<byte[]> Answer { get; set; }

        public bool IsConnected => true;
        public System.Collections.Generic.List<DeviceListItem> AvailableDevices => new System.Collections.Generic.List<DeviceListItem>();
        public eDataLinkStatus ConectionStatus => eDataLinkStatus.Connected;
        public void Connect(DeviceListItem dev) { }
        public void Disconnect() { }
        public void Reconnect() { }

        public void SendBytes(byte[] buf)
        {
            Sent.Add(buf);
            Answer?.Invoke(buf);
        }

        /// <summary>
        /// Pushes the bytes to whatever listens on this link, as if a device had sent them.
        /// </summary>
        public void Feed(params byte[] bytes) => RaiseBytesReceived(bytes);
    }
}
