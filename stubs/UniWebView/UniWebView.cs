// Stand-in for UniWebView (native web view on the device): Load fetches the url and reports on
// the engine's thread, Show and Hide keep the view's state, and since no browser runs, the host
// hands a page's "uniwebview://path" message in through ReceiveMessage.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public enum UniWebViewTransitionEdge
{
    None
}

public class UniWebViewEdgeInsets
{
    public int top;
    public int left;
    public int bottom;
    public int right;

    public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
    {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
    }
}

public class UniWebViewMessage
{
    public string path;
}

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);

    public event LoadCompleteDelegate OnLoadComplete;
    public event ReceivedMessageDelegate OnReceivedMessage;

    public bool backButtonEnable;
    public bool toolBarShow;
    public string url;
    public UniWebViewEdgeInsets insets;
    public bool shown { get; private set; }

    public void Load()
    {
        StartCoroutine(Fetch());
    }

    IEnumerator Fetch()
    {
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();
            if (OnLoadComplete != null)
            {
                OnLoadComplete(this, request.error == null, request.error);
            }
        }
    }

    public void Show(bool fade, UniWebViewTransitionEdge direction, float duration)
    {
        shown = true;
        Debug.Log("UniWebView shows " + url);
    }

    public void Hide(bool fade, UniWebViewTransitionEdge direction, float duration)
    {
        shown = false;
        Debug.Log("UniWebView hides " + url);
    }

    public void CleanCache()
    {
        Debug.Log("UniWebView cleans its cache");
    }

    public void CleanCookie()
    {
        Debug.Log("UniWebView cleans its cookies");
    }

    /// <summary>The page sends "uniwebview://path?args"; the view hands its path on.</summary>
    public void ReceiveMessage(string rawMessage)
    {
        string rest = rawMessage.Substring(rawMessage.IndexOf("://", StringComparison.Ordinal) + 3);
        UniWebViewMessage message = new UniWebViewMessage { path = rest.Split('?')[0] };
        if (OnReceivedMessage != null)
        {
            OnReceivedMessage(this, message);
        }
    }
}
