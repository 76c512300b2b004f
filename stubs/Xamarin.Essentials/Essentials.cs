// Stand-in for Xamarin.Essentials (FileSystem, VersionTracking, Launcher): only the members the
// app calls, working on this machine's folders instead of a phone's.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        static readonly string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "dash_v3");

        public static string CacheDirectory => Directory.CreateDirectory(Path.Combine(root, "cache")).FullName;

        public static string AppDataDirectory => Directory.CreateDirectory(Path.Combine(root, "files")).FullName;
    }

    public static class VersionTracking
    {
        public static string CurrentVersion { get; private set; }

        /// <summary>
        /// The app's own version: that of the assembly that calls Track (the app's code).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Track()
        {
            var ver = Assembly.GetCallingAssembly().GetName().Version;
            CurrentVersion = $"{ver.Major}.{ver.Minor}.{Math.Max(ver.Build, 0)}";
        }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        /// <summary>
        /// Raised with the file's path while it still exists; the phone shows it, as a phone hands
        /// the file to the app that opens it.
        /// </summary>
        public static event Action<string> FileOpened;

        public static Task OpenAsync(OpenFileRequest request)
        {
            if (request?.File == null || !System.IO.File.Exists(request.File.FullPath))
                throw new FileNotFoundException("Nothing to open", request?.File?.FullPath);
            FileOpened?.Invoke(request.File.FullPath);
            return Task.CompletedTask;
        }
    }
}
