using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// HTTP request in place of WWW. It starts at once as a coroutine on GNet.Instance, and the
/// callback runs on the engine's thread with the body, or with null after the error is logged.
/// </summary>
public class HTTPRequest
{
    public HTTPRequest(string url, string method, int timeout, Action<string> callback)
    {
        GNet.Instance.StartCoroutine(Send(url, method, timeout, (UnityWebRequest request) =>
        {
            callback(request == null ? null : request.downloadHandler.text);
        }));
    }

    public HTTPRequest(string url, string method, int timeout, Action<Texture2D> callback)
    {
        GNet.Instance.StartCoroutine(Send(url, method, timeout, (UnityWebRequest request) =>
        {
            Texture2D texture = new Texture2D(2, 2);
            if (request != null && !texture.LoadImage(request.downloadHandler.data))
            {
                Debug.LogError("HTTPRequest " + url + ": not an image");
                request = null;
            }
            callback(request == null ? null : texture);
        }));
    }

    /// <summary>
    /// timeout is in milliseconds; the engine's request counts whole seconds.
    /// </summary>
    IEnumerator Send(string url, string method, int timeout, Action<UnityWebRequest> done)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.method = method;
            request.timeout = timeout / 1000;
            yield return request.SendWebRequest();
            if (request.error != null)
            {
                Debug.LogError("HTTPRequest " + url + ": " + request.error);
                done(null);
            }
            else
            {
                done(request);
            }
        }
    }
}
