/*
 * Adds file handling to the byte capture. SaveFile drains the captured bytes into a file in the
 * cache folder. ListFiles and ClearFiles work on files in the log folder whose names start with
 * the log prefix and end in .zip. SaveFile and the listing methods therefore look at different
 * folders.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.IO.Compression;
using static System.Math;
using static System.Environment;
using Xamarin.Forms;

namespace Invent
{
    public class EcuLogFiles : EcuBinaryStreamLog
    {
        List<string> GetFilenames()
        {
            // Creating the folder first stops GetFiles from throwing on a fresh install.
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(StorageFolders.Log);
            return Directory.GetFiles(StorageFolders.Log, StorageFolders.LogFilePrefix + "*.zip").ToList();
        }

        public List<FileListEntry> ListFiles()
        {
            var list = new List<FileListEntry>();
            GetFilenames().ForEach(filename => list.Add(new FileListEntry(filename)));
            SysLog.WriteLine($"LogManager: {list.Count} files found");
            return list;
        }

        public void ClearFiles()
        {
            var listFiles = GetFilenames();
            listFiles.ForEach(filename => File.Delete(filename));
            SysLog.WriteLine($"LogManager: deleted {listFiles.Count} files");
        }

        public string SaveFile(string filename)
        {
            // GetStream empties the capture, so the bytes are used up even if the write below
            // fails. Null is returned when nothing was captured.
            var stream = GetStream();
            if (stream.Length <= 0) return null;
            
            var fullpath = Path.Combine(StorageFolders.Cache, filename);
            
            Directory.CreateDirectory(StorageFolders.Cache);
            // FileMode.Create replaces any existing file with the same name.
            using (var filestream = new FileStream(fullpath, FileMode.Create, FileAccess.Write))
            {
                SysLog.WriteLine($"LogManager: Writing {fullpath} - {stream.Length} bytes");
                stream.Position = 0;
                stream.CopyTo(filestream);
            }
            if (!File.Exists(fullpath))
                throw new Exception("SaveLogFile failed");
            return fullpath;
        }
    }
}
