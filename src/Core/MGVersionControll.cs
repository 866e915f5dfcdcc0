/*
 * Stores a version list as one '&'-joined line in a file named "version" and splits it back.
 */
using System;
using System.IO;

namespace MGPatcherClient.Core
{
    public class MGVersionControll
    {

        /// <summary>
        /// Writes ["1.0","1.1"] as "1.0&amp;1.1"; counter i adds '&amp;' after every element but
        /// the last. Returns the written path.
        /// </summary>
        public static string CreateVersionFile(string patchFolder, string[] versions)
        {
            StreamWriter vFile = new StreamWriter(MGUtils.PathCombine(patchFolder, "version"));
            string data = "";
            int i = 1;
            foreach (var v in versions)
            {
                if (i >= versions.Length)
                    data += v;
                else
                    data += (v + "&");
                i++;
            }
            vFile.Write(data);
            vFile.Close();
            return MGUtils.PathCombine(patchFolder, "version");
        }

        /// <summary>
        /// Inverse of the join; an empty string gives one empty entry.
        /// </summary>
        public static string[] TranscriptVersions(string versionsString)
        {
            return versionsString.Split('&');
        }

        public static string LoadVersionFromFile(string path)
        {
            string version = File.ReadAllText(path);
            return version;
        }


        public static void SaveVersionToFile(string path, string version)
        {
            if (!File.Exists(path))
                File.Create(path).Dispose();
            File.WriteAllText(path, version);
        }
    }
}
