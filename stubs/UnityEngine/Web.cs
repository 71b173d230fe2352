// Stand-in for the game engine's (Unity's) web requests and asset bundles: WWW and
// UnityWebRequest over real HTTP (error is null on success), and AssetBundle, whose stand-in
// format is a zip archive of its assets.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class AsyncOperation
    {
        volatile bool done;

        public bool isDone
        {
            get { return done; }
            internal set { done = value; }
        }
    }

    public class WWW
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        /// <summary>
        /// Downloads every time and ignores version. Unity serves a cached copy when one with a
        /// matching version exists.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public string url
        {
            get { return request.url; }
        }

        public bool isDone
        {
            get { return request.isDone; }
        }

        /// <summary>
        /// Jumps from 0 straight to 1. Unity reports fractional progress during a download.
        /// </summary>
        public float progress
        {
            get { return request.isDone ? 1f : 0f; }
        }

        public string error
        {
            get { return request.error; }
        }

        public byte[] bytes
        {
            get { return request.downloadHandler.data; }
        }

        public string text
        {
            get { return request.downloadHandler.text; }
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }

        internal TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }
    }

    public class AssetBundle : Object
    {
        ZipArchive archive;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return new AssetBundle { archive = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read) };
        }

        public string[] GetAllAssetNames()
        {
            return archive.Entries.Where(e => e.Name.Length > 0).Select(e => e.FullName).ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            ZipArchiveEntry entry = archive.GetEntry(name);
            if (entry == null)
            {
                return null;
            }
            if (typeof(T) == typeof(AudioClip))
            {
                return new AudioClip(Path.GetFileNameWithoutExtension(name)) as T;
            }
            using (Stream s = entry.Open())
            using (MemoryStream m = new MemoryStream())
            {
                s.CopyTo(m);
                return new TextAsset(m.ToArray()) as T;
            }
        }

        /// <summary>
        /// The argument is ignored. In Unity, true also destroys objects already loaded from the
        /// bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            archive.Dispose();
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text
        {
            get { return data == null ? null : Encoding.UTF8.GetString(data); }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();

        public string url;
        public string method = "GET";
        /// <summary>Seconds; 0 waits for ever.</summary>
        public int timeout;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; private set; }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest { url = url, downloadHandler = new DownloadHandler() };
        }

        public bool isDone
        {
            get { return operation.isDone; }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(Send);
            return operation;
        }

        async Task Send()
        {
            CancellationTokenSource cancel = timeout > 0 ? new CancellationTokenSource(timeout * 1000) : new CancellationTokenSource();
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url), cancel.Token))
                {
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    if (!response.IsSuccessStatusCode)
                    {
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                error = "Request timeout";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            operation.isDone = true;
        }

        public void Dispose()
        {
        }
    }
}
