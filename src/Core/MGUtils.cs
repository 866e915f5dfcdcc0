/*
 * String helpers for joining path or URL parts with one '/' and for formatting byte counts.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Вспомогательный класс.
/// </summary>
namespace MGPatcherClient.Core
{
    public class MGUtils
    {
        /// <summary>
        /// Adds '/' to path1 if missing and drops one leading '/' from path2; "a" and "/b" give
        /// "a/b". An empty part skips both steps.
        /// </summary>
        public static string PathCombine(string path1, string path2)
        {
            if (path1.Length > 0 && path2.Length > 0)
            {
                if (path1[path1.Length - 1] != '/') path1 += "/";
                if (path2[0] == '/') path2 = path2.Remove(0, 1);
            }
            return path1 + path2;
        }

        /// <summary>
        /// Picks the unit by floor of log base 1024: 1536 bytes gives i = 1 and "1.50 KB"; zero
        /// stays in B.
        /// </summary>
        public static string HumanReadableSizeFormat(long bytes)
        {
            string[] Suffix = { "B", "KB", "MB", "GB", "TB", "PB" };
            int i = 0;
            if (bytes > 0)
                i = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            double readable = Math.Round((bytes / Math.Pow(1024, i)), 2);
            return string.Format("{0:0.00}", readable) + " " + Suffix[i];
        }
    }
}
