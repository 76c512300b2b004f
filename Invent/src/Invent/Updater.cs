/*
 * Fetches update content with WebClient and logs each step to SysLog. UpdateApp compares the
 * server's version text with the installed version and shows the release notes. If the user
 * agrees, it downloads the Android package and passes it to the system to open. UpdateDefaultCals
 * replaces the stock calibration files with the contents of a downloaded zip. Each failure is
 * logged and ends the flow with false or an early return.
 */
using Invent.Protocol;
using System;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Invent
{
    public static class Updater
    {
        /// <summary>
        /// The update server's base address: DASH_UPDATE_SERVER when set.
        /// </summary>
        static string Server => Environment.GetEnvironmentVariable("DASH_UPDATE_SERVER") ?? "https://updates.example";

        /// <summary>
        /// Returns false instead of throwing. Any exception is logged and the partly written target
        /// file is removed.
        /// </summary>
        public static async Task<bool> Download(string url, string path)
        {
            bool ret = true;
            using WebClient wc = new WebClient();

            try
            {
                SysLog.WriteLine("Updater: starting to download "+url);
                await wc.DownloadFileTaskAsync(url, path);
                SysLog.WriteLine("Updater: file saved to "+path);
            }
            catch (System.Exception ex)
            {
                SysLog.WriteLine("Updater: " + ex.Message);
                System.IO.File.Delete(path);
                ret = false;
            }
            return ret;
        }
        
        private static async Task<bool> DownloadAndExtractZip(string url, string destFolder)
        {
            // GetTempFileName creates an empty file, which Download overwrites. The finally block
            // removes it whether or not extraction succeeds.
            string tempFile = System.IO.Path.GetTempFileName();
            if (!await Download(url, tempFile))
                return false;
            
            try
            {
                using (var archive = System.IO.Compression.ZipFile.Open(tempFile, System.IO.Compression.ZipArchiveMode.Read))
                {
                    // Top-level files are deleted before extraction, so files missing from the
                    // archive disappear. Subfolders stay, and overwrite is on for files extracted
                    // into them.
                    System.IO.Directory.CreateDirectory(destFolder);
                    Utils.DeleteFilesInFolder(destFolder);
                    archive.ExtractToDirectory(destFolder, true);
                }
            }
            catch (System.Exception ex)
            {
                SysLog.WriteLine("Updater: " + ex.Message);
                return false;
            }
            finally
            {
                System.IO.File.Delete(tempFile);
            }
            return true;
        }
        
        /// <summary>
        /// Because this is async void, callers cannot await it. A one-second toast is shown only
        /// when the download and extraction succeeded.
        /// </summary>
        public static async void UpdateDefaultCals()
        {
            bool ret = true;
            ret &= await DownloadAndExtractZip(Server + "/update/v3/jetronic/defaults/defaults.zip", StorageFolders.Stock);
            if(ret)
                await dash_v3.App.CurrentPage.DisplayToastAsync("Updated", 1000);
        }

        public static async void UpdateApp()
        {
            // The first await returns control to the caller, so InventApp's constructor finishes
            // before any network work starts.
            await Task.Delay(500);

            SysLog.WriteLine("UpdateApp: downloading version.txt");
            string urlVersion = Server + "/update/app/dash_v3/version.txt";
            string versionFile = System.IO.Path.GetTempFileName();
            if (!await Download(urlVersion, versionFile))
            {
                SysLog.WriteLine("UpdateApp: version.txt download failed");
                return;
            }
            string newVerStr = System.IO.File.ReadAllText(versionFile);
            System.IO.File.Delete(versionFile);
            // Both versions are compared as integers from Utils.VerToInt. A server version equal
            // to or below the installed one ends the check. A non-numeric part makes int.Parse
            // throw.
            int newVerInt = Utils.VerToInt(newVerStr);
            int curVerInt = Utils.VerToInt(VersionTracking.CurrentVersion);
            if (newVerInt <= curVerInt)
            {
                SysLog.WriteLine("UpdateApp: no update available");
                return;
            }

            SysLog.WriteLine("UpdateApp: downloading releasenotes.txt");
            string urlRelNotes = Server + "/update/app/dash_v3/releasenotes.txt";
            string relnotesFile = System.IO.Path.GetTempFileName();
            if (!await Download(urlRelNotes, relnotesFile))
                {
                    SysLog.WriteLine("UpdateApp: releasenotes.txt download failed");
                    return;
                }
            string releasenotes = System.IO.File.ReadAllText(relnotesFile);
            System.IO.File.Delete(relnotesFile);

            var page = dash_v3.App.CurrentPage;
            if (!await page.DisplayAlert("Application", "New version " + newVerStr + " is found.\n\n" + releasenotes.Trim() + "\n\nDownload and install now?", "Yes", "No"))
            {
                SysLog.WriteLine("UpdateApp: user canceled");
                return;
            }

            SysLog.WriteLine("UpdateApp: downloading apk");
            string urlApk = Server + "/update/app/dash_v3/app.apk";
            string tempFile = System.IO.Path.GetTempFileName();
            // The temp file is deleted and its name reused with .apk added, so the downloaded
            // package ends in .apk when it is opened.
            System.IO.File.Delete(tempFile);
            string appFile = tempFile + ".apk";
            if (!await Download(urlApk, appFile))
            {
                SysLog.WriteLine("UpdateApp: apk download failed");
                return;
            }

            SysLog.WriteLine("UpdateApp: installing apk");
            // The file is deleted as soon as OpenAsync returns.
            await Launcher.OpenAsync(new OpenFileRequest() { File = new ReadOnlyFile(appFile) });
            System.IO.File.Delete(appFile);
        }
    }
}
