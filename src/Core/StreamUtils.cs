using System;
using System.IO;

namespace MGPatcherClient.Core
{
    /// <summary>
    /// The copy with progress that MGExtractFile.ExtractFile calls. SharpZipLib's StreamUtils has
    /// no such overload; from this namespace the call finds this class first.
    /// </summary>
    public class StreamUtils
    {
        /// <summary>
        /// After each buffer, callback gets the progress so far, which grows by step a buffer.
        /// </summary>
        public static void Copy(Stream source, Stream destination, byte[] buffer, Action<float> callback, float step)
        {
            float progress = 0;
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                destination.Write(buffer, 0, read);
                progress += step;
                callback.Invoke(progress);
            }
        }
    }
}
