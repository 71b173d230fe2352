// Stand-in for the game engine's (Unity's) Android JNI bridge and for the device: a small handle
// table, not a JVM. UnityPlayer.currentActivity is the device's activity: getAssets().open(path)
// opens streamingAssetsPath/path (the APK's assets); the phone ids are set by the host; CopyStr
// puts the text on the clipboard. The sign-in, payment, sharing, notch, quit and APK-install calls
// are recorded in AndroidDevice.Calls and logged only: those services are not rebuilt and no
// payment ever succeeds.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class AndroidDevice
    {
        public static string IMEI = string.Empty;
        public static string MEID = string.Empty;
        public static string Clipboard = string.Empty;
        /// <summary>Each recorded activity call: its name and arguments, joined by '|'.</summary>
        public static List<string> Calls = new List<string>();

        internal static object Activity(string method, object[] args)
        {
            switch (method)
            {
                case "getAssets":
                    return (Func<string, object[], object>)AssetManager;
                case "getPhoneIMEI":
                    return IMEI;
                case "getPhoneMEID":
                    return MEID;
                case "CopyStr":
                    Clipboard = (string)args[0];
                    return Clipboard;
                default:
                    string call = method + (args.Length > 0 ? "|" + string.Join("|", args) : string.Empty);
                    lock (Calls)
                    {
                        Calls.Add(call);
                    }
                    Debug.Log("Activity call " + call);
                    return null;
            }
        }

        static object AssetManager(string method, object[] args)
        {
            Stream stream = File.OpenRead(Path.Combine(Application.streamingAssetsPath, (string)args[0]));
            return (Func<string, object[], object>)((m, a) => InputStream(stream, m, a));
        }

        static object InputStream(Stream stream, string method, object[] args)
        {
            switch (method)
            {
                case "available":
                    return (int)(stream.Length - stream.Position);
                case "read":
                    int n = stream.Read((byte[])args[0], (int)args[1], (int)args[2]);
                    return n > 0 ? n : -1;
                default:
                    stream.Dispose();
                    return null;
            }
        }
    }

    public struct jvalue
    {
        public IntPtr l;
        public int i;
    }

    /// <summary>A Java object: a function taking a method name and its arguments.</summary>
    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<IntPtr, object> handles = new Dictionary<IntPtr, object>();
        static long lastHandle;
        internal Func<string, object[], object> peer;

        internal AndroidJavaObject(Func<string, object[], object> peer)
        {
            this.peer = peer;
        }

        internal static IntPtr NewHandle(object value)
        {
            lock (handles)
            {
                IntPtr handle = new IntPtr(++lastHandle);
                handles[handle] = value;
                return handle;
            }
        }

        internal static object FromHandle(IntPtr handle, bool delete = false)
        {
            lock (handles)
            {
                object value = handles[handle];
                if (delete)
                {
                    handles.Remove(handle);
                }
                return value;
            }
        }

        public void Call(string methodName, params object[] args)
        {
            peer(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object result = peer(methodName, args);
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject((Func<string, object[], object>)result);
            }
            return (T)result;
        }

        /// <summary>
        /// Each call adds a new entry to the handle table in this stub, whereas Unity gives back
        /// the same raw JNI reference for the object.
        /// </summary>
        public IntPtr GetRawObject()
        {
            return NewHandle(peer);
        }

        /// <summary>
        /// This does nothing in the stub, whereas Unity's AndroidJavaObject.Dispose releases the
        /// Java reference the object holds.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaClass(string className) : base(null)
        {
            this.className = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                return (T)(object)new AndroidJavaObject(AndroidDevice.Activity);
            }
            // Any other class or static field throws MissingFieldException here, whereas Unity
            // throws AndroidJavaException when the Java field is not found.
            throw new MissingFieldException(className, fieldName);
        }

        public IntPtr GetRawClass()
        {
            return NewHandle(className);
        }
    }

    public static class AndroidJNIHelper
    {
        /// <summary>
        /// The class and signature are ignored, and each call makes a new handle that holds only
        /// the name, whereas Unity resolves the method in the given Java class by name and
        /// signature.
        /// </summary>
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            return AndroidJavaObject.NewHandle(methodName);
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr NewByteArray(int size)
        {
            return AndroidJavaObject.NewHandle(new byte[size]);
        }

        public static int CallIntMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            Func<string, object[], object> peer = (Func<string, object[], object>)AndroidJavaObject.FromHandle(obj);
            object[] values = Array.ConvertAll(args, a => a.l != IntPtr.Zero ? AndroidJavaObject.FromHandle(a.l) : a.i);
            return (int)peer((string)AndroidJavaObject.FromHandle(methodID), values);
        }

        public static byte[] FromByteArray(IntPtr array)
        {
            return (byte[])((byte[])AndroidJavaObject.FromHandle(array)).Clone();
        }

        public static void DeleteLocalRef(IntPtr obj)
        {
            AndroidJavaObject.FromHandle(obj, true);
        }
    }
}
