// Stand-in for the game's version/asset server: serves version.json, one zip bundle per content subfolder, and plain files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Servers
{
    public class VersionServer : IDisposable
    {
        public string Url;
        public List<string> Requests = new List<string>();

        private string folder;
        private HttpListener listener = new HttpListener();
        private Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

        public VersionServer(string contentFolder, string code)
        {
            folder = Path.GetFullPath(contentFolder);
            var json = new StringBuilder("{\"code\": \"" + code + "\"");
            foreach (string dir in Directory.GetDirectories(folder))
            {
                string name = Path.GetFileName(dir) + ".ab";
                byte[] bytes = Zip(dir);
                files["/" + name] = bytes;
                json.Append(", \"" + name + "\": {\"md5\": \"" + BitConverter.ToString(MD5.HashData(bytes)).Replace("-", "") + "\"}");
            }
            json.Append("}");
            files["/version.json"] = Encoding.UTF8.GetBytes(json.ToString());

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        private static byte[] Zip(string dir)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                foreach (string path in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string entry = Path.GetRelativePath(dir, path).Replace('\\', '/').ToLowerInvariant();
                    using (Stream s = zip.CreateEntry(entry).Open())
                    {
                        s.Write(File.ReadAllBytes(path));
                    }
                }
            }
            return ms.ToArray();
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                try
                {
                    Serve(listener.GetContext());
                }
                catch (Exception)
                {
                }
            }
        }

        private void Serve(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            lock (Requests)
            {
                Requests.Add(path);
            }
            byte[] body;
            if (!files.TryGetValue(path, out body))
            {
                string file = Path.Combine(folder, path.TrimStart('/'));
                body = File.Exists(file) ? File.ReadAllBytes(file) : null;
            }
            Console.WriteLine("VersionServer: " + context.Request.HttpMethod + " " + path + (body == null ? " 404" : " 200"));
            HttpListenerResponse response = context.Response;
            if (body == null)
            {
                response.StatusCode = 404;
            }
            else
            {
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body);
            }
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
