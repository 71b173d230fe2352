/*
 * Links Unity scripts to the Android activity: most public methods get a handle to the UnityPlayer
 * class, fetch currentActivity and call a named Java method for login, payment, sharing, quitting
 * or screen adaptation. Awake keeps the first instance across scene loads and destroys any later
 * copy. The sharing paths either write a given texture to a JPG file under persistentDataPath or
 * capture the screen or a UI rect at the end of the frame, then pass the file path to WXShare.
 * OpenWebView holds at most one UniWebView in mCurrentView, which is cleared when the page sends
 * "close" or CloseWebView runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;
using UnityEngine.Networking;

public class UnityBridge : MonoBehaviour
{
    /// <summary>
    /// Set only by the first Awake; later copies never replace it.
    /// </summary>
    public static UnityBridge Instance = null;
    /// <summary>
    /// Static, so it survives scene loads and marks that an instance is already kept; a copy
    /// created by reloading a scene sees it set and destroys itself.
    /// </summary>
    private static bool extra=false;
    private UniWebView mCurrentView;
    public float OffsetX=80;

    void Awake() {
        if (extra)
        {
            Destroy(this.gameObject);
        }
        else
        {
            Instance=this;
            extra=true;
            //在切换场景时也保留该对象
            DontDestroyOnLoad(this.gameObject);
        }
        // This is outside the if/else, and Destroy only takes effect after the current frame, so
        // the activity's ScreenAdaptation is called on every Awake, including that of a copy being
        // destroyed.
        AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
        jObject.Call("ScreenAdaptation");
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    public static void initIAP(){
        
    }

    /// <summary>
    /// The size string is only logged; LCC.NotchSize is set to 80 whatever value arrives.
    /// </summary>
    public void ScreenAdaptation(string size){
        Debug.Log("ScreenAdaptation:"+Screen.orientation);
        Debug.Log("size:"+size);
        LCC.NotchSize=80;
    }
    public void BridgeTOLua(string content){
        // The content string is passed on unchanged to GNet.Instance.bridgeToLua.
        GNet.Instance.bridgeToLua(content);
    }
    public void ThirdLogin(string platform){
        // Only "WX" and "QQ" start a login; any other platform string does nothing.
        if (platform=="WX")
        {
            AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
            jObject.Call("weiLogin");
        }
        if (platform=="QQ")
        {
            AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
            jObject.Call("QQLogin");
        }
    }
     public void ThirdPay(string platform,string jsonStr){
        // Only "WX" and "ALIPAY" are handled, with jsonStr passed through unchanged; other
        // platforms do nothing.
        if (platform=="WX")
        {
            AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
            jObject.Call("weChatPay",jsonStr);
        }
        if (platform=="ALIPAY")
        {
            AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
            jObject.Call("AliPay",jsonStr);
        }
    }

    public  void Share(int shareType,string title,string desc,string transaction,int scene,Texture2D texture)
    {
        // Type 1 shares an image and type 0 shares without one; any other type does nothing.
        if (shareType==1)
        {
            if (texture==null)
            {
                // With no texture, the coroutine runs on GNet.Instance and captures the whole
                // screen at the end of the frame.
                GNet.Instance.StartCoroutine(GetScreenshot(title,desc,transaction,scene,null));
            }
            else{
                // Slashes, spaces and colons in the current time text become underscores so the
                // text can be a file name; two shares within the same second get the same name,
                // and the second write replaces the file.
                string name = System.DateTime.Now.ToString().Replace(@"/", "_");
                name = name.Replace(@" ", "_");
                name = name.Replace(@":", "_");
                string imgPath=Path.Combine(Application.persistentDataPath, name + ".jpg");
                File.WriteAllBytes(imgPath, texture.EncodeToJPG());
                AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
                jObject.Call("WXShare", shareType,title,desc,transaction,scene, imgPath);
            }
        }
        else if (shareType==0)
        {
            AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
            // Type 0 carries no image, so the path argument is empty.
            jObject.Call("WXShare", shareType,title,desc,transaction,scene, string.Empty);
        }
    }
   
    public void ShareTexture(string transaction,int scene,RectTransform rect){
        // An inactive rect is switched on and the whole screen is captured, after which
        // GetScreenshot switches it off again; an active rect is captured on its own area only.
        if (!rect.gameObject.activeInHierarchy)
        {
            rect.gameObject.SetActive(true);
            GNet.Instance.StartCoroutine(GetScreenshot(string.Empty,string.Empty,transaction,scene,rect));
        }
        else{
            GNet.Instance.StartCoroutine(CaptureByUI(string.Empty,string.Empty,transaction,scene,rect));
        }
    }

    public  void ShareWebUrl(string title,string desc,string transaction,int scene,string url,Texture2D texture)
    {
        if (texture!=null)
        {
            string name = System.DateTime.Now.ToString().Replace(@"/", "_");
            name = name.Replace(@" ", "_");
            name = name.Replace(@":", "_");
            string imgPath=Path.Combine(Application.persistentDataPath, name + ".jpg");
            File.WriteAllBytes(imgPath, texture.EncodeToJPG());
            AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
            jObject.Call("WXShareWebUrl", title,desc,transaction,scene,url, imgPath);
        }                
        else{
            AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
            // With no thumbnail, the URL goes through WXShare as type 2, placed where the image
            // path would be.
            jObject.Call("WXShare", 2,title,desc,transaction,scene, url);
        }  
    }

    public System.Collections.IEnumerator CaptureByUI(string title,string desc,string transaction,int scene, RectTransform UIRect)
    {
        // ReadPixels copies from the current render target, so waiting for the end of the frame
        // makes sure the UI has been drawn first.
        yield return new WaitForEndOfFrame();
        string name = System.DateTime.Now.ToString().Replace(@"/", "_");
        name = name.Replace(@" ", "_");
        name = name.Replace(@":", "_");
        string imgPath=Path.Combine(Application.persistentDataPath, name + ".jpg");
        // With pivot (0.5, 0.5) and sizeDelta 200×100, these corners are (-100, -50) and (100, 50)
        // around the pivot; the far corner lies at size × (1 - pivot).
        Vector3 pos1 = UIRect.gameObject.transform.TransformPoint((-UIRect.sizeDelta.x * UIRect.pivot.x), (-UIRect.sizeDelta.y * UIRect.pivot.y), 0);
        Vector3 pos4 = UIRect.gameObject.transform.TransformPoint((UIRect.sizeDelta.x * (1 - UIRect.pivot.x)), (UIRect.sizeDelta.y * (1 - UIRect.pivot.y)), 0);
      
        Vector3 vect1 = RectTransformUtility.WorldToScreenPoint(Camera.main, pos1);
        Vector3 vect4 = RectTransformUtility.WorldToScreenPoint(Camera.main, pos4);

        int x = Mathf.FloorToInt(vect1.x);
        int y = Mathf.FloorToInt(vect1.y);
        // Corners at screen points (100, 200) and (500, 400) give x 100, y 200, width 400 and
        // height 200.
        int width = Mathf.FloorToInt(vect4.x - vect1.x);
        int height = Mathf.FloorToInt(vect4.y - vect1.y);

        Rect targetRect= new Rect(x, y, width, height);
        // The texture has exactly the size of the captured area, in RGB24 with no alpha or
        // mipmaps.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(targetRect, 0, 0);
        tex.Apply();
        byte[] bytes = tex.EncodeToPNG();
        // The encoded bytes are kept in their own array, so the texture can be destroyed before
        // the file is written.
        Destroy(tex);
        File.WriteAllBytes(imgPath, bytes);
        AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
        jObject.Call("WXShare",1,title,desc,transaction,scene, imgPath);
    }
      
    /// <summary>
    /// The rect is used only to switch it off again after the capture.
    /// </summary>
    IEnumerator GetScreenshot(string title,string desc,string transaction,int scene ,RectTransform rect = null)
    {
        yield return new WaitForEndOfFrame();
        string name = System.DateTime.Now.ToString().Replace(@"/", "_");
        name = name.Replace(@" ", "_");
        name = name.Replace(@":", "_");
        string imgPath=Path.Combine(Application.persistentDataPath, name + ".jpg");
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // The full screen is read into the texture, starting at the bottom-left pixel.
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
        tex.Apply();
        File.WriteAllBytes(imgPath, tex.EncodeToJPG());
        Destroy(tex);
        // Switching the rect off only after ReadPixels keeps it in the captured image.
        if (rect!=null)
        {
            rect.gameObject.SetActive(false);
        }

        AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
        jObject.Call("WXShare",1,title,desc,transaction,scene , imgPath);
    }
         

    public void OnApplicationQuit()
    {
        AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jObject = jClass.GetStatic<AndroidJavaObject>("currentActivity");
        // Tells the Java activity that the application is quitting.
        jObject.Call("ApplicationQuit");
    }

    public void IOSBuy(string Id)
    {

    }

    /// <summary>
    /// 充值产品成功回调
    /// </summary>
    /// <param name="str"></param>
    public void BuyProcuctSucessCallBack(string str)
    {
    }

    /// <summary>
    /// 充值产品失败回调
    /// </summary>
    /// <param name="str"></param>
    public void BuyProcuctFailedCallBack(string str)
    {
    }

    public void OpenWebView(string url,Rect edge){
        // Only one web view can exist at a time, so calls made while mCurrentView is set are
        // ignored.
        if (mCurrentView!=null)
        {
            return;
        }
        // An existing "WebView" GameObject is reused; closing destroys only the UniWebView
        // component, so the object remains to be found on the next call.
        GameObject go = GameObject.Find("WebView");
        if (go==null)
        {
            go=new GameObject("WebView");
        }
        mCurrentView = go.AddComponent<UniWebView>();
        mCurrentView.backButtonEnable = false;
        mCurrentView.OnLoadComplete += OnLoadComplete;
        mCurrentView.toolBarShow = false;
        mCurrentView.url = url;
        mCurrentView.OnReceivedMessage += OnReceivedMessage;
		// The Rect's x, y, width and height are passed in that order as the four inset values,
		// with fractions cut off.
		mCurrentView.insets = new UniWebViewEdgeInsets((int)edge.x,(int)edge.y,(int)edge.width,(int)edge.height);	
        mCurrentView.Load();
        // The view is shown at once, and OnLoadComplete shows it again when loading succeeds.
        mCurrentView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
       
    }

    void OnReceivedMessage(UniWebView webView, UniWebViewMessage message){
        // Only a message with path "close" is handled; other messages are ignored.
        if(message.path == "close")
        {
            if(mCurrentView!=null)
            {
                mCurrentView.CleanCache();
                mCurrentView.CleanCookie();
            }
            // This destroys the UniWebView component that sent the message, not its GameObject;
            // clearing mCurrentView lets OpenWebView open a new view.
            Destroy(webView);
            mCurrentView=null;            
        }
    }

     void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        if(success)
        {
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f);
        }
        else
        {
            Debug.Log("Something wrong in webview loading: " + errorMessage);
        }
    }

    public void CloseWebView()
    {
        if(mCurrentView!=null)
        {
            mCurrentView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
            mCurrentView.CleanCache();
            mCurrentView.CleanCookie();
            // Destroys the component only; clearing the field afterwards lets OpenWebView create a
            // new one.
            Destroy(mCurrentView);
            mCurrentView=null;
        }
    }
}
