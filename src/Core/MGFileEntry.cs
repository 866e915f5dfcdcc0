using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace MGPatcherClient.Core
{
    /// <summary>
    /// The entry list of a patch archive (conf.txt): one entry a line, its fields separated by
    /// '|': Added|path|newMD5, Removed|path or Modified|path|oldMD5|newMD5.
    /// </summary>
    public class MGFileEntry
    {
        public class FileEntry
        {
            public enum EntryType { Added, Removed, Modified }

            public EntryType entryType;
            public string filename;
            public string oldMD5;
            public string newMD5;
        }

        /// <summary>
        /// Entries in the order written. Backslashes in paths become slashes, which Path.Combine
        /// and the zip entry names take on every platform.
        /// </summary>
        public static List<FileEntry> ParsePatchInfo(string info)
        {
            List<FileEntry> entries = new List<FileEntry>();
            foreach (string line in info.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] fields = line.Split('|');
                FileEntry entry = new FileEntry();
                entry.entryType = (FileEntry.EntryType)Enum.Parse(typeof(FileEntry.EntryType), fields[0]);
                entry.filename = fields[1].Replace('\\', '/');
                if (entry.entryType == FileEntry.EntryType.Added) entry.newMD5 = fields[2];
                if (entry.entryType == FileEntry.EntryType.Modified)
                {
                    entry.oldMD5 = fields[2];
                    entry.newMD5 = fields[3];
                }
                entries.Add(entry);
            }
            return entries;
        }

        /// <summary>
        /// The MD5 as lower-case hex, as conf.txt spells it.
        /// </summary>
        public static string GetMD5HashFromFile(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
