/*
 * Defines storage folder paths under the Xamarin.Essentials cache and app-data directories, and
 * builds file names stamped with the local time.
 */
using System;
using System.IO;
using Xamarin.Essentials;

namespace Invent
{
    public static class StorageFolders
    {
        public static string Cache = FileSystem.CacheDirectory;
        public static string Log = Path.Combine(FileSystem.AppDataDirectory, "logs");
		public static string Calibrations = Path.Combine(FileSystem.AppDataDirectory, "calibrations");
        public static string History = Path.Combine(FileSystem.AppDataDirectory, "history");
        public static string Stock = Path.Combine(FileSystem.AppDataDirectory, "defaults");

        public static string LogFilePrefix = "log";

        /// <summary>
        /// Produces comment_, then the time as yyyy.MM.dd_HH.mm.ss, then _suffix, with no extension
        /// added. A null comment is accepted, but a null suffix throws.
        /// </summary>
        public static string MakeFileName(string comment, string suffix = "")
        {
            if (comment != null && comment.Length > 0)
                comment += "_";
            if(suffix.Length > 0)
                suffix = "_" + suffix;
            return String.Format("{0}{1:yyyy.MM.dd_HH.mm.ss}{2}", comment, DateTime.Now, suffix);
        }
    }
}
