using XLua;
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using ComponentAce.Compression.Libs.zlib;
using DG.Tweening;
using DG.Tweening.Core;
using System.Text.RegularExpressions;
using System.Diagnostics;

[LuaCallCSharp]
public class LCC
{
    public static byte[] key;
    public static bool running = true;
    public static Stopwatch osTime;
    public static int NotchSize;

    public static void CallMainLua(string json)
    {
        GNet.luaMainQueue.Enqueue(json);
    }

    public static void TestLua(string str)
    {
        UnityEngine.Debug.Log("===" + str);
        GNet.luaMainQueue.Enqueue(str);
    }

    public static void CallLogicLua(string json)
    {
        GNet.luaLogicQueue.Enqueue(json);
    }


    public static UnityEngine.GameObject FindPrefabInstance(string prefabName)
    {
        GameObject go = null;
        GNet.PrefabsInstance.TryGetValue(prefabName, out go);
        if (go == null)
        {
            UnityEngine.Debug.LogError("CS.LCC.FindPrefabInstance 找不到对应prefab实例" + prefabName);
        }
        return go;
    }

    public static bool NetConnected()
    {
        if (GNet.socket == null)
            return false;
        return GNet.socket.Connected;
    }

    public static void CloseSocket()
    {
        if (GNet.socket != null)
        {
            GNet.socket.Close();
        }
    }

    public static void Send(string json)
    {
        if (!NetConnected())
        {
            UnityEngine.Debug.Log("LCC.Send");
            return;
        }
        
        byte[] buf = Encoding.UTF8.GetBytes(json);
        if (key != null)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = key;
            des.IV = key;
            des.Mode = CipherMode.CBC;
            des.Padding = PaddingMode.PKCS7;
            using (MemoryStream x = new MemoryStream())
            using (CryptoStream y = new CryptoStream(x, des.CreateEncryptor(), CryptoStreamMode.Write))
            {
                y.Write(buf, 0, buf.Length);
                y.FlushFinalBlock();
                buf = x.ToArray();
            }
        }

        int l = buf.Length;

        UnityEngine.Debug.Log("===== " + json);
        using (MemoryStream outStream = new MemoryStream())
        {
            outStream.WriteByte((byte)l);
            outStream.WriteByte((byte)(l >> 8));
            outStream.Write(buf, 0, buf.Length);
            GNet.socket.BeginSend(outStream.ToArray(), 0, l + 2, SocketFlags.None, (ar) => { }, null);
        }
    }

    public static string OpenTimer(string opcode)
    {
        if (opcode == "1")
        {
            osTime = new Stopwatch();
            osTime.Start();
            return string.Empty;

        }
        else if (opcode == "2")
        {
            return osTime.Elapsed.TotalSeconds.ToString();
        }
        else if (opcode == "3")
        {
            osTime.Reset();
            return string.Empty;
        }
        return string.Empty;
    }

    public static void PlayBGM(string name)
    {
        SoundManager.GetInstance().PlayBackSound(name, "Audio");
    }

    public static void PlaySound(string name)
    {
        SoundManager.GetInstance().PlaySound(name, "Audio");
    }

    // 播放音效
    public static void PlaySoundEff(string name)
    {
        SoundManager.GetInstance().PlaySoundEff(name, "Audio");
    }
    public static string GetQDCode()
    {
        return GNet.Instance.QDCode;
    }

    public static string GetNetWork()
    {
        if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork)
            return "2G/3G/4G";
        else if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork)
            return "wifi";
        return " ";
    }

    public static bool GetDebugModel()
    {
        return GNet.Instance.debugMode;
    }

    public static Vector2 GetRectTransformUtility(RectTransform rect)
    {
        Vector2 localpos = Vector2.zero;
        UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, UnityEngine.Input.mousePosition, UnityEngine.Camera.main, out localpos);
        return localpos;
    }
    //适用HTTP请求,代替WWW
    public static HTTPRequest CreateHTTPRequest(string url, string method, LuaFunction callback)
    {
        HTTPRequest req = new HTTPRequest(url, method, 5000, (string response) =>
         {
             if (callback != null)
             {
                 callback.Call(response);
             }
         }
        );
        return req;
    }

    public static HTTPRequest CreateIMGRequest(string url, string method, LuaFunction callback)
    {
        HTTPRequest req = new HTTPRequest(url, method, 5000, (Texture2D response) =>
         {
             if (callback != null)
             {
                 callback.Call(response);
             }
         }
        );
        return req;
    }

    public static void ThirdLogin(string platform)
    {
        UnityBridge.Instance.ThirdLogin(platform);
    }

    public static void ThirdPay(string platform, string jsonStr)
    {
        UnityBridge.Instance.ThirdPay(platform, jsonStr);
    }

    public static void IosPay(string Id)
    {
        UnityBridge.Instance.IOSBuy(Id);
    }

    public static void Share(int shareType, string title, string desc, string transaction, int scene, Texture2D texture)
    {
        UnityBridge.Instance.Share(shareType, title, desc, transaction, scene, texture);
    }
    public static void ShareWebUrl(string title, string desc, string transaction, int scene, string url, Texture2D texture)
    {
        UnityBridge.Instance.ShareWebUrl(title, desc, transaction, scene, url, texture);
    }

    public static void ShareTexture(string transaction, int scene, RectTransform rect)
    {
        UnityBridge.Instance.ShareTexture(transaction, scene, rect);
    }

    public static void IAPInit()
    {
        UnityBridge.initIAP();
    }

    public static string MD5Cryp(string ConvertString)
    {
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        string t2 = BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.Default.GetBytes(ConvertString)));
        t2 = t2.Replace("-", "");
        return t2;
    }

    public static void SetUserId(string id)
    {
        BuglyAgent.SetUserId(id);
    }

    public static void PlaySpineAnimation(Transform tran, string ani, bool loop)
    {
        var skeleton = tran.GetComponent<Spine.Unity.SkeletonGraphic>();
        if (skeleton != null)
        {
            skeleton.AnimationState.SetAnimation(0, ani, loop);
        }
    }

    public static string GetPhoneImei()
    {
        string imei = string.Empty;
#if UNITY_ANDROID
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");      
        imei = jo.Call<string>("getPhoneIMEI");
        UnityEngine.Debug.Log("GetPhoneImei" + imei);
#endif
        return imei;
    }

    public static string GetPhoneMeid()
    {
        string meid = string.Empty;
#if UNITY_ANDROID
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        meid = jo.Call<string>("getPhoneMEID");
        UnityEngine.Debug.Log("GetPhoneMeid" + meid);
#endif
        return meid;
    }

    public static void OpenWebView(string url, Rect r)
    {
        UnityBridge.Instance.OpenWebView(url,r);
        
    }

    public static void CloseWebView()
    {
        UnityBridge.Instance.CloseWebView();
    }

    public static Tweener DoTweenTo(LuaFunction setter, float startV, float toV, float duration)
    {
        return DOTween.To(new DOSetter<float>((float v) =>
        {
            setter.Call(v);
        }), startV, toV, duration);
    }

    public static int CalculateLengthOfText(string message, UnityEngine.UI.Text tex)
    {
        message = Regex.Replace(message, @"<color=(\w+)>", string.Empty);
        message = Regex.Replace(message, @"<color=#(\w+)>", string.Empty);
        message = Regex.Replace(message, @"</color>", string.Empty);
        message = Regex.Replace(message, @"<b>", string.Empty);
        message = Regex.Replace(message, @"</b>", string.Empty);
        message = Regex.Replace(message, @"<i>", string.Empty);
        message = Regex.Replace(message, @"</i>", string.Empty);
        message = Regex.Replace(message, @"<size=(\d+)>", string.Empty);
        message = Regex.Replace(message, @"</size>", string.Empty);

        int totalLength = 0;
        Font myFont = tex.font; 
        myFont.RequestCharactersInTexture(message, tex.fontSize, tex.fontStyle);
        UnityEngine.CharacterInfo characterInfo;
        char[] arr = message.ToCharArray();
        foreach (char c in arr)
        {
            myFont.GetCharacterInfo(c, out characterInfo, tex.fontSize);
            totalLength += characterInfo.advance;
        }
        return totalLength;

    }

    public static void AddLocalNotification(string title, string content, int delay, int id)
    {
    }

    public static void ClearLocalNotification()
    {
    }



    public static string CopyStr(string content)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        return jo.Call<string>("CopyStr", new object[1] {
            content
        });
    }

    public static void ReloginCheckVersion()
    {
        GNet.Instance.loginSucess = true;
    }
}
