// Stand-in for the game's TCP game server: RSA/DES handshake, zlib welcome message, then echoes each encrypted message.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;

namespace Servers
{
    public class GameServer : IDisposable
    {
        public int Port;
        public string Address;
        public List<string> ClientKeys = new List<string>();
        public List<byte[]> SessionKeys = new List<byte[]>();
        public List<string> Received = new List<string>();

        private string welcome;
        private TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private List<TcpClient> clients = new List<TcpClient>();
        private bool stopped;

        public GameServer(string welcomeJson)
        {
            welcome = welcomeJson;
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Address = "127.0.0.1:" + Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (clients)
                {
                    if (stopped)
                    {
                        client.Close();
                        return;
                    }
                    clients.Add(client);
                }
                Console.WriteLine("GameServer: connection from " + client.Client.RemoteEndPoint);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                string pem = Encoding.UTF8.GetString(ReadFrame(stream));
                Add(ClientKeys, pem);
                var pub = (AsymmetricKeyParameter)new PemReader(new StringReader(pem)).ReadObject();
                DES des = DES.Create();
                byte[] key = des.Key;
                Add(SessionKeys, key);
                var rsa = new Pkcs1Encoding(new RsaEngine());
                rsa.Init(true, pub);
                WriteFrame(stream, rsa.ProcessBlock(key, 0, key.Length));

                var ms = new MemoryStream();
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true))
                {
                    z.Write(Encoding.UTF8.GetBytes(welcome));
                }
                WriteFrame(stream, des.EncryptCbc(ms.ToArray(), key, PaddingMode.PKCS7));

                while (true)
                {
                    byte[] plain = des.DecryptCbc(ReadFrame(stream), key, PaddingMode.PKCS7);
                    Add(Received, Encoding.UTF8.GetString(plain));
                    WriteFrame(stream, des.EncryptCbc(plain, key, PaddingMode.PKCS7));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                client.Close();
            }
        }

        private static void Add<T>(List<T> list, T item)
        {
            lock (list)
            {
                list.Add(item);
            }
        }

        private static byte[] ReadFrame(Stream stream)
        {
            byte[] head = new byte[2];
            stream.ReadExactly(head);
            byte[] payload = new byte[head[0] | (head[1] << 8)];
            stream.ReadExactly(payload);
            return payload;
        }

        private static void WriteFrame(Stream stream, byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 2];
            frame[0] = (byte)payload.Length;
            frame[1] = (byte)(payload.Length >> 8);
            Buffer.BlockCopy(payload, 0, frame, 2, payload.Length);
            stream.Write(frame);
        }

        public void Dispose()
        {
            listener.Stop();
            lock (clients)
            {
                stopped = true;
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }
            }
        }
    }
}
