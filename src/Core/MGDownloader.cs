/*
 * Downloads the full response body of a URL as a string, blocking the calling thread until it is
 * read.
 */
using System.IO;
using System.Net;
using System.Net.Cache;
using UnityEngine;

namespace MGPatcherClient.Core
{
    public class MGDownloader : MonoBehaviour {
        public static string DownloadString(string url)
        {
            WebRequest wr = WebRequest.Create(url);
            // NoCacheNoStore makes each call go to the server rather than reuse a cached copy.
            wr.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
            using (StreamReader sr = new StreamReader(wr.GetResponse().GetResponseStream()))
                return sr.ReadToEnd();          
        }        
    }
}
