/*
 * Boots the client and runs its network link to the game server. Start checks reachability and the
 * remote version, then fetches and MD5-checks the asset bundles that hold the Lua scripts. It
 * starts a logic Lua environment on a worker thread and a main Lua environment whose callbacks
 * Update drives each frame. Messages reach Lua only through the synchronized queues: the socket
 * receive thread fills socketRecvQueue and LCC fills luaMainQueue and luaLogicQueue. Each
 * connection first receives a session key encrypted to this client's RSA public key, then decrypts
 * every later frame with DES under that key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using XLua;
using ComponentAce.Compression.Libs.zlib;
using LightJson;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class GNet : MonoBehaviour
{
    public string ABPath = "http://192.168.8.98:19860";
	public string vcode = "v";
	/// <summary>
	/// Compared with the remote "code" value; the version checks below act only while it is
	/// non-empty.
	/// </summary>
	private string rcode = string.Empty;
  
    /// <summary>
    /// Seconds left until Update re-checks the remote version while logged in; reset to 60 after
    /// each check.
    /// </summary>
    private float CheckVersionTime = 60;

    /// <summary>
    /// Index into GameServer chosen at random for each connection attempt outside debug mode.
    /// </summary>
    private int gameserverIndex = 0;

    public UnityEngine.UI.Image image_progress;
    public UnityEngine.UI.Image Effect;
    //手机输出调试消息
    public Text text_Console;
	
    public Text text_Debug;

    public Text text_Version;

    private XLua.LuaEnv luaMainEnv;
    public string QDCode = "0";

    public bool debugMode = true;

    public string PushId;

    /// <summary>
    /// Set once the bundles are loaded and Lua is started; Update does nothing before that.
    /// </summary>
    private bool startOver = false;
    /// <summary>
    /// Stops asyncConnGameServer from opening a second socket while a connect is still pending.
    /// </summary>
    private bool tryConnIng = false;

    public static GNet Instance;

    public bool LoadfromEditor;
    public static NetworkReachability lastNetType;
    private Stopwatch sw = new Stopwatch();

    /// <summary>
    /// Entries of the form "host:port"; entry 0 is used in debug mode, the others otherwise.
    /// </summary>
    public string[] GameServer;
    public string remoteVersionJSON;
    public bool reloginCheckVersion;
    //true 登陆成功;false 游戏没有启动，或者登陆失败
    public bool loginSucess;
    //会话密钥已收到，在主线程调用onRelogin
    private bool keyReceived = false;

    IEnumerator Start()
    {
        Instance = this;
        // The key pair must exist before any connection, since its public half is sent first on
        // each new socket.
        CreateRSAPems();
        text_Console.text = string.Empty;
        LogList.Clear();

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            SetDebugText("无网络");
            yield break;
        }

        lastNetType = Application.internetReachability;
        // Drops any socket left from an earlier run so Update's connection check starts a fresh
        // one.
        LCC.CloseSocket();
        // Returns only once version.json has been fetched, and leaves it in remoteVersionJSON.
        yield return CheckVersion();

        if (!debugMode)
        {
            string _rcode = string.Empty;
            {
                // The "?t=" timestamp makes each URL unique so an HTTP cache does not return an
                // old channel file; a different code here ends startup.
                WWW www = WWW.LoadFromCacheOrDownload(ABPath + "/Android_" + vcode + "_" + QDCode + ".txt" + "?t=" + DateTime.Now.ToString(),0);
                yield return www;

                if (www.error == null)
                {
                    _rcode = www.text;
                    if (rcode != _rcode)
                    {
                        yield break;
                    }
                }
                else
                {
                    SetDebugText(www.error + www.url);
                }
            }
        }


        // Mirrors the last six log messages to the on-screen console, dropping the oldest as each
        // new one arrives.
        Application.logMessageReceived += (msg, st, type) =>
        {


            LogList.Add(msg);

            if (LogList.Count > 6)
            {
                LogList.RemoveAt(0);
            }

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < LogList.Count; i++)
            {
                builder.Append(LogList[i] + "\n");
            }

            text_Console.text = builder.ToString();
        };

        //远程
        if (!LoadfromEditor)
        {
            // Entered only while remoteVersionJSON is still null; after a failure it waits three
            // seconds, updating the countdown text each second, then tries again.
            while (remoteVersionJSON == null)
            {
                Debug.Log("ABPath" + ABPath);
                using (UnityWebRequest request = UnityWebRequest.Get(ABPath + "/version.json" + "?t=" + DateTime.Now.ToString()))
                {
                    yield return request.SendWebRequest();
                    if (request.error != null)
                    {
                        int retryWait = 3;
                        while (retryWait > 0)
                        {
                            SetDebugText("检测版本信息失败，" + retryWait + "秒后重试");
                            Debug.Log("error:" + request.error);
                            yield return new WaitForSeconds(1);
                            retryWait -= 1;
                        }
                    }
                    else
                    {
                        remoteVersionJSON = request.downloadHandler.text;

                        // name here is this GameObject's name, so the file removed is the bundle
                        // named after it.
                        string abpath = Application.persistentDataPath + "/" + name + ".ab";
                        if (File.Exists(abpath))
                        {
                            File.Delete(abpath);
                        }
                    }
                }
            }

           
        }
        else
        {
            //Editor
            while (remoteVersionJSON == null)
            {
                WWW www = new WWW(ABPath + "/version.json" + "?t=" + DateTime.Now.ToString());
                yield return www;
                if (www.error == null)
                {
                    remoteVersionJSON = www.text;
                    Debug.Log(remoteVersionJSON);
                }
            }
        }

        JsonValue remoteVersion = JsonValue.Parse(remoteVersionJSON);
        // Only keys ending in ".ab" are bundles; each must carry an "md5" field, which becomes the
        // expected hash for that file.
        foreach (KeyValuePair<string, JsonValue> kv in remoteVersion.AsJsonObject)
        {
            if (!kv.Key.EndsWith(".ab"))
                continue;

            string hash = kv.Value["md5"].AsString;
            LocalFileMD5.Add(kv.Key, hash);
        }

        if (!string.IsNullOrEmpty(rcode))
        {
            string _rcode = remoteVersion["code"].AsString;
            Debug.Log("_rcode" + _rcode + "rcode" + rcode);
            // An APK install is started only when the remote code differs and is longer than five
            // characters; startup then stops here.
            if (_rcode != rcode && _rcode.Length > 5)
            {
                yield return StartCoroutine(InstallApk(ABPath));
                yield break;
            }
        }

        bool toHotUpdate = false;
        //Editor
        if (LoadfromEditor)
        {
            // In the editor one bundle named after this GameObject is read straight from
            // persistent data, with no hash check or download.
            string abpath = Application.persistentDataPath + "/" + name + ".ab";
            byte[] data = File.ReadAllBytes(abpath);
            LocalFileData.Add(name + ".ab", data);
            LoadLuaFiles(data);
        }
        else
        {
            for (int i = 0; i < LocalFileMD5.Count; i++)
            {
                // Each bundle advances the bar by an equal share; with four bundles each step
                // passes 25, adding 0.25 to the fill.
                SetProgress(100f / LocalFileMD5.Count);
                string name = new List<string>(LocalFileMD5.Keys)[i];
                string abpath = Application.persistentDataPath + "/" + name;
                byte[] data = null;


                #region 判断资源是否存在
                if (File.Exists(abpath))
                {
                      data = File.ReadAllBytes(abpath);
                   if (data != null)
                   {
                     // MD5 returns uppercase hex with no dashes and Equals is case-sensitive, so
                     // the manifest's md5 values must use the same form to match.
                     string MD5 = GNet.MD5(data);
                     if (!LocalFileMD5[name].Equals(MD5))
                     {
                       File.Delete(abpath);
                       toHotUpdate = true;
                       data = null;
                     }
                   }
                   else
                   {
                      File.Delete(abpath);
                      toHotUpdate = true;
                   }
                }
                #endregion

                // Retries every second until the download succeeds, then writes the bytes to disk
                // so the next start can reuse them.
                while (data == null)
                {
                    using (UnityWebRequest request = UnityWebRequest.Get(ABPath + "/" + name + "?t=" + DateTime.Now.ToString()))
                    {
                        yield return request.SendWebRequest();
                        if (request.error != null)
                        {
                            yield return new WaitForSeconds(1);
                            continue;
                        }

                        data = request.downloadHandler.data;
                        File.WriteAllBytes(abpath, data);
                    }
                }

                // Lua sources are copied out of each bundle here; only LuaFileData is kept, so the
                // bundle bytes can be dropped.
                LoadLuaFiles(data);
                data = null;

            }
        }

        startOver = true;

        // The logic Lua environment lives on its own thread and serves only luaLogicQueue; it
        // shares the Lua sources but no Lua state with the main environment.
        new Thread(() =>
        {
            try
            {
                XLua.LuaEnv luaLogicEnv = new XLua.LuaEnv();
                luaLogicEnv.AddBuildin("rapidjson", XLua.LuaDLL.Lua.LoadRapidJson);
                // require resolves a module name by adding ".lua" and looking it up among the
                // sources taken from the bundles; returning null signals the file was not found.
                luaLogicEnv.AddLoader((ref string filename) =>
                {
                    byte[] luaCode = null;
                    LuaFileData.TryGetValue(filename + ".lua", out luaCode);
                    return luaCode;
                });
                luaLogicEnv.DoString("require 'logicthread'", "chunk", null);
                onLuaMessageDelegate onLogicLua = luaLogicEnv.Global.Get<onLuaMessageDelegate>("onMainLuaMessage");
                // Ends when OnDestroy clears LCC.running; a Lua error is logged and the loop goes
                // on with the next queued message.
                while (LCC.running)
                {
                    try
                    {
                        while (luaLogicQueue.Count > 0)
                        {
                            onLogicLua(luaLogicQueue.Dequeue() as string);
                            luaLogicEnv.Tick();
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex.ToString());
                    }
                    // Sleeps a millisecond per pass so an empty queue does not spin a core.
                    Thread.Sleep(1);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }).Start();

        #region 注册lua入口
        luaMainEnv = new XLua.LuaEnv();
        luaMainEnv.AddBuildin("rapidjson", XLua.LuaDLL.Lua.LoadRapidJson);
        luaMainEnv.AddLoader((ref string filename) =>
        {

            byte[] luaCode = null;
            LuaFileData.TryGetValue(filename + ".lua" , out luaCode);
            return luaCode;
        });
        // Every callback below is read from Lua globals after loadingview has run; a missing one
        // stays null and the matching Update or lifecycle step is skipped.
        luaMainEnv.DoString("require 'loadingview'", "chunk", null);
        startCB = luaMainEnv.Global.Get<startDelegate>("start");
        updateCB = luaMainEnv.Global.Get<updateDelegate>("update");
        reloginCB = luaMainEnv.Global.Get<reloginDelegate>("onRelogin");
        msgCB = luaMainEnv.Global.Get<onNetMessageDelegate>("onNetMessageIn");
        mainLuaCB = luaMainEnv.Global.Get<onLuaMessageDelegate>("onMainLuaMessage");

        bridgeToLua = luaMainEnv.Global.Get<onBridgeToLua>("CallBridgeMethod");
        quitCB = luaMainEnv.Global.Get<onApplicationQuit>("onApplicationQuit");
        pauseCB = luaMainEnv.Global.Get<onApplicationPause>("onApplicationPause");
        focusCB = luaMainEnv.Global.Get<ApplicationFocus>("onApplicationFocus");
        reloginDiffVersion = luaMainEnv.Global.Get<LuaFunction>("reloginDiffVersion");

        if (startCB != null)
        {
            startCB();
        }
        else
        {
            Debug.LogError("GNet.Start startCB is nil");
        }

        #endregion
    }

    /// <summary>
    /// Loads a bundle from memory, keys each .lua asset by file name only, and keeps the first copy
    /// when two bundles hold the same name.
    /// </summary>
    private static void LoadLuaFiles(byte[] data)
    {
        AssetBundle bundle = AssetBundle.LoadFromMemory(data);
        string[] luaNames = bundle.GetAllAssetNames();
        foreach (string lua in luaNames)
        {
            if (lua.EndsWith(".lua"))
            {
                string fileName = Path.GetFileName(lua);
                if (!LuaFileData.ContainsKey(fileName))
                {
                    LuaFileData.Add(fileName, bundle.LoadAsset<TextAsset>(lua).bytes);
                }
            }
        }
        // Unload(false) releases the bundle but leaves the assets already loaded from it alive.
        bundle.Unload(false);
    }

    private IEnumerator InstallApk(string url)
    {
		// The APK sits next to the bundles, named from the version and channel codes.
		url = url + "/_" + vcode+"_"+QDCode + ".apk";
		SetDebugText("正在下载APK");
		WWW www = new WWW(url);
		float lastProgress = 0;
		while(true)
		{
			Debug.Log(www.progress * 100);
			// Progress is fed as the change since the last frame, since SetProgress adds to the
			// bar rather than setting it.
			SetProgress((www.progress - lastProgress) * 100);
			lastProgress = www.progress;
			if(www.isDone)
			{
				break;
			}
			yield return null;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("error:" + www.error);
			SetDebugText(www.error);	
			yield break;
		}
		try{
			SetDebugText("下载完毕，准备安装APK");
			string fileName="xxxClient.apk";
			string savepath = Path.Combine(Application.persistentDataPath,fileName);

			File.WriteAllBytes(savepath,www.bytes);
            
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // Hands the saved file to a method named InstallApk on the current Android
                    // activity, which must define it.
                    jo.Call("InstallApk",savepath);
                }
            }
        
		}catch(Exception e){
			Debug.Log(e);
		}
    }

    /// <summary>
    /// Expected MD5 per bundle file name, filled from version.json.
    /// </summary>
    private static Dictionary<string, string> LocalFileMD5 = new Dictionary<string, string>();
    private static Dictionary<string, byte[]> LocalFileData = new Dictionary<string, byte[]>();
    /// <summary>
    /// Lua source bytes by file name such as "loadingview.lua", read by both Lua loaders.
    /// </summary>
    private static Dictionary<string, byte[]> LuaFileData = new Dictionary<string, byte[]>();
    private static float[] ProgressRatio = new float[] { 50.0f, 30, 20 };
    private static List<string> LogList = new List<string>();
    public static string EngineVersion = string.Empty;
    public static string assetFolder = null;

    //发给主lua的消息，不要保存状态
    public static Queue luaMainQueue = Queue.Synchronized(new Queue());

    //发给逻辑lua的消息
    public static Queue luaLogicQueue = Queue.Synchronized(new Queue());

    //发给主lua的网络消息
    public static Queue socketRecvQueue = Queue.Synchronized(new Queue());

    //网络对象
    public static Socket socket = null;

    //lua中创建的实例
    public static Dictionary<string, GameObject> PrefabsInstance = new Dictionary<string, GameObject>();

    /// <summary>
    /// Private half of the RSA pair, used on the receive thread to decrypt the session key.
    /// </summary>
    private static Org.BouncyCastle.Crypto.AsymmetricKeyParameter priKey = null;
    /// <summary>
    /// PEM text of the public key, sent as the first frame on each new connection.
    /// </summary>
    private static String PK = null;

    void Update()
    {
       if (!this.startOver)
        {
            return;
        }

        // Periodic version checks run only while logged in; CheckVersion clears loginSucess on a
        // mismatch, stopping further checks.
        if (loginSucess)
        {
            CheckVersionTime -= Time.deltaTime;
            if (CheckVersionTime <= 0)
            {
                CheckVersionTime = 60;
                CompareVersion();
            }
        }
        if (keyReceived)
        {
            keyReceived = false;
            reloginCB();
        }
        // Drains every queued server message in this frame, in arrival order.
        while (msgCB != null)
        {
            if (socketRecvQueue.Count <= 0)
                break;

            //脚本响应消息
            msgCB(socketRecvQueue.Dequeue() as string);
        }

        while (mainLuaCB != null)
        {
            if (luaMainQueue.Count <= 0)
                break;

            mainLuaCB(luaMainQueue.Dequeue() as string);
        }

        //unity响应update
        if (updateCB != null)
        {
            sw.Reset();
            sw.Start();
            updateCB();
            sw.Stop();
            // Logs frames where the Lua update took longer than 10 ms.
            if(sw.ElapsedMilliseconds >10)
                UnityEngine.Debug.Log("ElapsedMilliseconds: " + sw.ElapsedMilliseconds);
        }

        //lua gc
        if (luaMainEnv != null)
        {
            luaMainEnv.Tick();
        }

        //检测网络通断
        if (Time.frameCount % 60 == 0)
        {
            lastNetType = Application.internetReachability;
            if (!LCC.NetConnected())
                asyncConnGameServer();
        }
    }
    private void OnDestroy()
    {
        // Ends the receive and logic thread loops once their current blocking call returns.
        LCC.running = false;

        if (socket != null)
        {
            socket.Close();
        }
    }

    /// <summary>
    /// Opens a new TCP connection, resets the session key so the first frame is read as the
    /// RSA-wrapped key, and starts a receive thread once connected.
    /// </summary>
    private void asyncConnGameServer()
    {
        if (tryConnIng)
        {
            return;
        }
        tryConnIng = true;
        LCC.key = null;
        // The upper bound is exclusive, so with three servers this picks index 1 or 2 and never 0.
        gameserverIndex = UnityEngine.Random.Range(1, GameServer.Length);
        string gs = GameServer[debugMode ? 0 : gameserverIndex];
        socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        UnityEngine.Debug.Log("gs" + gs);
        // The entry is split on ':' into host and port, so it must contain exactly that form.
        socket.BeginConnect(gs.Split(':')[0], int.Parse(gs.Split(':')[1]), ar =>
        {
            if (socket.Connected)
            {
                // Sent before the key arrives, so LCC.Send writes it length-prefixed but
                // unencrypted.
                LCC.Send(PK);

                Thread receiveThread = new Thread(new ThreadStart(delegate
                {
                    byte[] buff = new byte[65535];
                    bool first = true;

                    while (LCC.running)
                    {
                        int recived = 0;
                        // Each frame starts with a two-byte length; partial reads are looped until
                        // both bytes arrive, and a closed socket ends the thread.
                        while (recived < 2)
                        {
                            int recv = socket.Receive(buff, recived, 2 - recived, SocketFlags.None, out SocketError error);
                            if (recv <= 0)
                            {
                                socket.Close();
                                return;
                            }
                            recived += recv;
                        }

                        // Little-endian: bytes 0x10 then 0x01 give a length of 0x0110, which is
                        // 272.
                        ushort len = (ushort)(buff[0] | buff[1] << 8);
                        while (recived < len + 2)
                        {
                            int recv = socket.Receive(buff, recived, len + 2 - recived, SocketFlags.None, out SocketError error);
                            if (recv <= 0)
                            {
                                socket.Close();
                                return;
                            }
                            recived += recv;
                        }

                        // Copies the frame body, skipping the two length bytes.
                        MemoryStream inStream = new MemoryStream(buff, 2, len);
                        byte[] buf = inStream.ToArray();

                        // The first frame after connecting carries the session key as an RSA
                        // PKCS#1 block; once decrypted it becomes LCC.key and switches the thread
                        // to DES.
                        if (LCC.key == null)
                        {
                            try
                            {
                                IAsymmetricBlockCipher engine = new Pkcs1Encoding(new RsaEngine());
                                engine.Init(false, priKey);
                                buf = engine.ProcessBlock(buf, 0, buf.Length);
                                LCC.key = new byte[buf.Length];
                                Array.Copy(buf, LCC.key, buf.Length);
                                if (Instance.reloginCB != null)
                                {
                                    // Only flags the key; Update calls reloginCB on the main
                                    // thread.
                                    Instance.keyReceived = true;
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e.ToString());
                            }
                        }
                        else
                        {
                            try
                            {
                                // DES in CBC mode with PKCS7 padding, using the key as the IV too,
                                // matching how LCC.Send encrypts outgoing frames.
                                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                                des.Key = LCC.key;
                                des.IV = LCC.key;
                                des.Mode = CipherMode.CBC;
                                des.Padding = PaddingMode.PKCS7;
                                using (MemoryStream x = new MemoryStream())
                                using (CryptoStream y = new CryptoStream(x, des.CreateDecryptor(), CryptoStreamMode.Write))
                                {
                                    y.Write(buf, 0, buf.Length);
                                    y.FlushFinalBlock();
                                    buf = x.ToArray();
                                }
                                
                                // Only the first DES frame on a connection is passed through zlib
                                // to decompress it; later frames are plain UTF-8 after decryption.
                                if (first)
                                {
                                    first = false;
                                    using (MemoryStream x = new MemoryStream())
                                    using (ZOutputStream y = new ZOutputStream(x))
                                    {
                                        y.Write(buf, 0, buf.Length);
                                        y.finish();
                                        buf = x.ToArray();
                                    }
                                }
                                string jsonIn = Encoding.UTF8.GetString(buf);
                                // Queued as text for Update to pass to the Lua msgCB on the main
                                // thread.
                                socketRecvQueue.Enqueue(jsonIn);
                            }
                            catch (Exception e)
                            {
                                // A bad frame is logged with its length and skipped; the
                                // connection stays open.
                                Debug.LogError(len.ToString() + " == " + e.ToString());
                            }
                        }
                    }
                }));

                receiveThread.Start();
            }

            // Cleared whether or not the connect succeeded, so Update can try again on a later
            // check.
            tryConnIng = false;
        }, null);
    }

    /// <summary>
    /// Adds n percent to the bar and moves Effect along it by the same share of 650 units; n = 25
    /// adds 0.25 fill and 162.5 units.
    /// </summary>
    private void SetProgress(float n)
    {
        if (this.image_progress == null)
        {
            return;
        }
        this.image_progress.fillAmount += n / 100f;

        Effect.transform.localPosition += new Vector3(n / 100f * 650, 0, 0);
    }

    void SetDebugText(string str)
    {
        if (this.text_Debug == null)
        {
            return;
        }

        text_Debug.text = str;
    }

    /// <summary>
    /// Hex MD5 of the bytes in uppercase with no separators, for example "D41D8CD9...".
    /// </summary>
    public static string MD5(byte[] data)
    {
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        string t2 = BitConverter.ToString(md5.ComputeHash(data));
        t2 = t2.Replace("-", "");
        return t2;
    }

    /// <summary>
    /// Adds each byte's index to it, wrapping at 256, and changes the array in place; {10, 255}
    /// becomes {10, 0}.
    /// </summary>
    public static byte[] Decompress(byte[] bytes)
    {
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = (byte)(bytes[i] + i);
        }
        return bytes;
    }



    /// <summary>
    /// Makes a fresh 1024-bit RSA pair with public exponent 3 on each start, keeps the private key,
    /// and stores the public key as PEM in PK.
    /// </summary>
    public static void CreateRSAPems()
    {
        RsaKeyPairGenerator keyGenerator = new RsaKeyPairGenerator();
        RsaKeyGenerationParameters param = new RsaKeyGenerationParameters(BigInteger.ValueOf(3), new SecureRandom(), 1024, 25);
        keyGenerator.Init(param);
        AsymmetricCipherKeyPair pair = keyGenerator.GenerateKeyPair();

        AsymmetricKeyParameter pub = pair.Public;
        priKey = pair.Private;
        // If the modulus came out short, PK is left unset for this run.
        if (((RsaKeyParameters)pub).Modulus.BitLength < 1024)
        {
            return;
        }

        using (TextWriter textWriter = new StringWriter())
        {
            PemWriter pemWriter = new PemWriter(textWriter);
            pemWriter.WriteObject(pub);
            PK = textWriter.ToString();
        }

        using (TextWriter textWriter = new StringWriter())
        {
            PemWriter pemWriter = new PemWriter(textWriter);
            pemWriter.WriteObject(priKey);
        }
    }

    /// <summary>
    /// Fetches version.json, retrying until it arrives, then signals Lua through reloginDiffVersion
    /// when its code differs from rcode.
    /// </summary>
    public IEnumerator CheckVersion()
    {
        // Cleared first so the loop below always fetches a fresh copy.
        remoteVersionJSON = null;
        while (remoteVersionJSON == null)
        {
            //Release
            if (!LoadfromEditor)
            {
                using (UnityWebRequest request = UnityWebRequest.Get(ABPath + "/version.json"))
                {
                    UnityEngine.Debug.Log("ABPath" + ABPath);
                    yield return request.SendWebRequest();
                    if (request.error != null)
                    {
                        int retryWait = 3;
                        while (retryWait > 0)
                        {
                            UnityEngine.Debug.Log("检测版本信息失败，" + retryWait + "秒后重试");
                            yield return new WaitForSeconds(1);
                            retryWait -= 1;
                        }
                        // Goes back to the top of the loop after three one-second waits to try
                        // again.
                        continue;
                    }
                    else
                    {
                        remoteVersionJSON = request.downloadHandler.text;
                    }
                }
            }
            else
            {
                //Editor
                WWW www = new WWW(ABPath + "/version.json");
                yield return www;
                if (www.error == null)
                {
                    remoteVersionJSON = www.text;
                    Debug.Log(remoteVersionJSON);
                }
            }
        }

        JsonValue remoteVersion = JsonValue.Parse(remoteVersionJSON);
        string _rcode = remoteVersion["code"].AsString;
        Debug.Log("_rcode" + _rcode + "rcode" + rcode);
        // reloginDiffVersion must already be set from Lua when rcode is non-empty and the codes
        // differ.
        if (!string.IsNullOrEmpty(rcode) && _rcode != rcode)
        {
            reloginDiffVersion.Call();
            loginSucess = false;
        }
    }


    public void CompareVersion()
    {
        // Runs CheckVersion as a coroutine on this MonoBehaviour; Update calls it once a minute
        // while logged in.
        StartCoroutine(CheckVersion());
    }

    /// <summary>
    /// CSharpCallLua lets XLua turn a Lua function read from Lua globals into one of these delegate
    /// types.
    /// </summary>
    [CSharpCallLua]
    public delegate void startDelegate();
    [CSharpCallLua]
    public delegate void updateDelegate();

    [CSharpCallLua]
    public delegate void reloginDelegate();

    [CSharpCallLua]
    public delegate void onNetMessageDelegate(string json);
    [CSharpCallLua]
    public delegate void onLuaMessageDelegate(string data);

    [CSharpCallLua]
    public delegate void onBridgeToLua(string data);
    [CSharpCallLua]
    public delegate void onApplicationQuit();

    [CSharpCallLua]
    public delegate void ApplicationFocus(bool focus);
    [CSharpCallLua]
    public delegate void onApplicationPause(bool pause);

    private startDelegate startCB;
    private updateDelegate updateCB;
    private reloginDelegate reloginCB;
    private onNetMessageDelegate msgCB;
    private onLuaMessageDelegate mainLuaCB;
    /// <summary>
    /// The fields from here on are public, so other C# code can call into Lua through them.
    /// </summary>
    public onBridgeToLua bridgeToLua;
    public onApplicationQuit quitCB;
    public onApplicationPause pauseCB;
    public ApplicationFocus focusCB;
    public LuaFunction reloginDiffVersion;

    /// <summary>
    /// Passes Unity's quit, pause and focus events on to Lua when the matching callback is set.
    /// </summary>
    private void OnApplicationQuit()
    {
        UnityEngine.Debug.Log("OnApplicationQuit" + (quitCB != null));
        if (quitCB != null)
        {
            quitCB();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pauseCB != null)
        {
            pauseCB(pause);
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        UnityEngine.Debug.Log("OnApplicationFocus" + (focusCB != null));
        if (focusCB != null)
        {
            focusCB(focus);
        }
    }
}
