/*
 * Takes a one-time snapshot of a file's path, name, size and creation time into init-only
 * properties; later changes to the file are not reflected.
 */
using System;
using System.IO;


namespace Invent
{
    public class FileListEntry
    {
        public string FullPath { get; init; }
        public string FileName { get; init; }
        public string FileNameWithoutExtension { get; init; }
        public DateTime CreationTime { get; init; }
        public long FileSizeBytes { get; init; }

        public FileListEntry(string fullPath)
        {
            FullPath = fullPath;
            // FileInfo.Length throws if the file is missing when the entry is built.
            var fileInfo = new FileInfo(fullPath);
            CreationTime = fileInfo.CreationTime;
            FileSizeBytes = fileInfo.Length;
            FileName = fileInfo.Name;
            FileNameWithoutExtension = Path.GetFileNameWithoutExtension(fullPath);
        }
    }
}
