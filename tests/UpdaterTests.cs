/*
 * Runs the updater against a local HTTP server built from the stubs/update-server folder and
 * checks what the phone screen shows. UpdateServer copies those files to a temp folder, serves
 * them and points DASH_UPDATE_SERVER at itself until disposed; Watch captures the phone's output
 * while an action runs, and the tests assert on that text and on the files the updater leaves
 * behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Invent;
using Xunit;
using static Tests.TestPhone;

namespace Tests
{
    /// <summary>
    /// Serves a copy of the update server's folder on 127.0.0.1.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Root = Directory.CreateTempSubdirectory("dash-update-").FullName;
        public readonly string Address;

        public UpdateServer()
        {
            // The folder is found four levels above the test binaries; its tree is copied so tests
            // can change files without touching it.
            var source = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/update-server");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(Root, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // The port comes from the process id and lands in 20000..39999; process 12345 gets
            // 32345.
            int port = 20000 + Environment.ProcessId % 20000;
            Address = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(Serve);
            Environment.SetEnvironmentVariable("DASH_UPDATE_SERVER", Address);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContextAsync throws once Dispose closes the listener, which ends the loop.
                try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                var path = Path.Combine(Root, ctx.Request.Url.AbsolutePath.TrimStart('/'));
                if (File.Exists(path))
                    await ctx.Response.OutputStream.WriteAsync(File.ReadAllBytes(path));
                else
                    ctx.Response.StatusCode = 404;
                // The response is closed in both cases, so a missing file gives an empty 404.
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DASH_UPDATE_SERVER", "http://127.0.0.1:1");
            listener.Close();
            Directory.Delete(Root, true);
        }
    }

    public class UpdaterTests
    {
        /// <summary>
        /// What the screen shows while act runs and until it shows until (or 1.5 s without).
        /// </summary>
        static string Watch(Func<string> act, string until = null)
        {
            // The queue is concurrent because Output may be called while WaitFor reads the text on
            // this thread.
            var seen = new System.Collections.Concurrent.ConcurrentQueue<string>();
            Handset.Output = seen.Enqueue;
            try
            {
                seen.Enqueue(act());
                // With until null the condition is never true, so this waits the full 1.5 s to
                // catch late output.
                WaitFor(() => until != null && string.Join("\n", seen).Contains(until), until == null ? 1500 : 10000);
                return string.Join("\n", seen);
            }
            finally
            {
                Handset.Output = _ => { };
            }
        }

        /// <summary>
        /// Runs act on the main loop and returns only what the screen showed during the following
        /// 1.5 s.
        /// </summary>
        static string Run(Action act) => Watch(() => { OnMain(() => { act(); return ""; }); return ""; });

        [Fact]
        public void UpdateApp_WithANewerVersion_AsksThenDownloadsAndOpensTheApk()
        {
            Home();
            using var server = new UpdateServer();
            // The served files are expected to offer version 1.1.0, and answering Yes must open a
            // temp .apk of the same length as the served app.apk.
            var screen = Watch(() => OnMain(() => { Updater.UpdateApp(); return ""; }), "Download and install now?");
            Assert.Contains("--- alert: Application ---\nNew version 1.1.0 is found.", screen);
            Assert.Contains("Download and install now?", screen);
            var apk = new FileInfo(Path.Combine(server.Root, "update/app/dash_v3/app.apk")).Length;
            Assert.Matches($@"\* opened file: tmp\w+\.tmp\.apk \({apk} bytes\)", Watch(() => Screen("answer Yes"), "opened file"));
        }

        [Fact]
        public void UpdateApp_AsksNothing_WhenTheVersionIsTheSameOrNoServerAnswers()
        {
            Home();
            // Before any UpdateServer exists the address is port 1, and with a version.txt
            // matching the running version nothing is shown either.
            Assert.Equal("", Run(Updater.UpdateApp));
            using var server = new UpdateServer();
            File.WriteAllText(Path.Combine(server.Root, "update/app/dash_v3/version.txt"), Xamarin.Essentials.VersionTracking.CurrentVersion);
            Assert.Equal("", Run(Updater.UpdateApp));
        }

        [Fact]
        public void UpdateDefaultCals_ReplacesTheStockFilesAndShowsATost()
        {
            _ = Handset;
            // A stale stock file must disappear: after the update the Stock folder holds only the
            // file from the archive.
            Directory.CreateDirectory(StorageFolders.Stock);
            File.WriteAllText(Path.Combine(StorageFolders.Stock, "old.imf"), "old");
            using var server = new UpdateServer();
            var screen = Watch(() => OnMain(() => { Updater.UpdateDefaultCals(); return ""; }), "toast");
            Assert.Contains("* toast: Updated", screen);
            Assert.Equal(new[] { "jetronic_default.imf" }, Directory.GetFiles(StorageFolders.Stock).Select(Path.GetFileName));
        }

        [Fact]
        public void UpdateDefaultCals_WithABrokenArchive_FailsQuietlyAndLeavesNoTempFile()
        {
            _ = Handset;
            using var server = new UpdateServer();
            var zip = Path.Combine(server.Root, "update/v3/jetronic/defaults/defaults.zip");
            File.WriteAllBytes(zip, File.ReadAllBytes(zip).Take(100).ToArray());
            var temp = Directory.CreateTempSubdirectory("dash-temp-").FullName;
            var onError = Handset.Loop.OnError;
            Exception error = null;
            // Errors raised on the main loop are captured instead of handled, and the old handler
            // is restored in finally.
            Handset.Loop.OnError = ex => error = ex;
            // On Unix .NET takes the temp path from TMPDIR, so the updater's temporary files land
            // in this empty folder.
            Environment.SetEnvironmentVariable("TMPDIR", temp);
            try
            {
                Assert.DoesNotContain("toast", Run(Updater.UpdateDefaultCals));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TMPDIR", null);
                Handset.Loop.OnError = onError;
            }
            Assert.Null(error);
            Assert.Empty(Directory.GetFiles(temp));
            Directory.Delete(temp);
        }
    }
}
