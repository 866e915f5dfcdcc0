/*
 * Reads single entries from an open SharpZipLib archive as a raw stream, as UTF-8 text, or copied
 * into a disk file with progress reports.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace MGPatcherClient.Core
{
    public class MGExtractFile   
    {              
        public static Stream ExtractStream(ZipFile zf, string entry_name)
        {            
            ZipEntry ze = zf.GetEntry(entry_name.Replace(@"\","/"));
            return zf.GetInputStream(ze);            
        }

        public static string ExtractData(ZipFile zf, string entry_name)
        {
            ZipEntry ze = zf.GetEntry(entry_name.Replace(@"\", "/"));
            using Stream s = zf.GetInputStream(ze);
            // The buffer is sized from the entry's uncompressed size recorded in the archive.
            byte[] b = new byte[ze.Size];
            s.Read(b, 0, b.Length);
            return Encoding.UTF8.GetString(b);
        }

        public static void ExtractFile(ZipFile zf, string entry_name, string filename, Action<float> callback)
        {
            ZipEntry ze = zf.GetEntry(entry_name.Replace(@"\", "/"));
            using Stream s = zf.GetInputStream(ze);                        
            // Creates missing parent folders so that File.Create below does not fail for a file in
            // a new subfolder.
            if (!Directory.Exists(Path.GetDirectoryName(filename))) Directory.CreateDirectory(Path.GetDirectoryName(filename));
            byte[] buffer = new byte[4096];
            // This is the fraction of the entry one 4096-byte buffer represents. For example, a
            // 40960-byte entry is 10 buffers, so bufferFraction = 0.1.
            float bufferFraction = 1.0f / ((float)ze.Size / buffer.Length);
            using (FileStream strm = File.Create(filename))
            {
                StreamUtils.Copy(s, strm, buffer, callback, bufferFraction);
            }
        }
    }
}
