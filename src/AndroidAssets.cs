/*
 * Reads files packed in the Android app's assets through the current Unity activity's
 * AssetManager, using JNI calls. GetStream opens a Java InputStream for a path. Each public method
 * opens its own stream and closes it before returning. When opening fails, the methods return
 * false, 0 or null.
 */
using UnityEngine;
using System;

public class AndroidAssets{
    static AndroidJavaObject GetStream(string path)
    {
        // Any exception while reaching the activity or opening the asset is swallowed and returned
        // as null, so callers see a missing or unreadable asset as absent.
        try
        {
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject assetManager = currentActivity.Call<AndroidJavaObject>("getAssets");

            return assetManager.Call<AndroidJavaObject>("open", new object[1] { path });
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static bool FileExists(string path)
    {
        AndroidJavaObject stream = GetStream(path);
        if (stream == null) return false;
        // Only opening matters here, so the stream is closed at once.
        stream.Call("close");
        return true;
    }

    public static long GetFileSize(string path)
    {
        AndroidJavaObject stream = GetStream(path);
        
        if (stream == null) return 0;

        // The size is whatever available() reports on a fresh stream, so a missing asset and an
        // empty one both give 0.
        int result = stream.Call<int>("available");
        stream.Call("close");

        return result;
    }

    public static byte[] ReadAllBytes(string path)
    {
        AndroidJavaObject stream = GetStream(path);

        if (stream == null) return null;

        // The buffer is sized from available() and filled by read calls until it is full or the
        // stream ends.
        int size = stream.Call<int>("available");
        IntPtr array = AndroidJNI.NewByteArray(size);

        AndroidJavaClass InputStream = new AndroidJavaClass("java.io.InputStream");

        // Looks up read(byte[], int, int) as a raw JNI method so each call fills the Java array in
        // place at the given offset.
        IntPtr methodID = AndroidJNIHelper.GetMethodID(InputStream.GetRawClass(), "read", "([BII)I");
        int offset = 0;
        while (offset < size)
        {
            int read = AndroidJNI.CallIntMethod(stream.GetRawObject(), methodID, new jvalue[3] { new jvalue { l = array }, new jvalue { i = offset }, new jvalue { i = size - offset } });
            // A return of -1 at end of stream, or 0, ends the loop; any unfilled tail of the array
            // stays zero.
            if (read <= 0) break;
            offset += read;
        }

        byte[] byteArray = AndroidJNI.FromByteArray(array);
        // Frees the JNI local reference after the copy so repeated reads don't pile up local
        // references.
        AndroidJNI.DeleteLocalRef(array);
        stream.Call("close");
        return byteArray;
    }
}
