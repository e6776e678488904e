using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 为平台提供一个外部调用接口类
// 如果你知道你在做啥，就不要直接使用这个接口
public class ExternalInterface : MonoBehaviour
{
    #region ios extern command

    //iso extern command
    public const string CMD_UNITY_AND_IOS_FACEBOOK_LOGIN = "facebooklogin";
    public const string CMD_UNITY_AND_IOS_FACEBOOK_INVITE_ALL = "inviteall";
    public const string CMD_UNITY_AND_IOS_FACEBOOK_INVITE = "invite";
    public const string CMD_UNITY_AND_IOS_FACEBOOK_SEND_FEED = "publish_feed";
    #endregion // ios extern command

    #region extern command id

    //优先级最高的
    public const int CMDID_UNITY_AND_IOS = 0;

    //使用javascript插件的
    public const int CMDID_UNITY_AND_IOS_FACEBOOK_LOGIN = 1;
    public const int CMDID_UNITY_AND_IOS_FACEBOOK_INVITE_ALL = 2;
    public const int CMDID_UNITY_AND_IOS_FACEBOOK_INVITE = 3;
    public const int CMDID_UNITY_AND_IOS_FACEBOOK_SEND_FEED = 4;

    //使用native代码的部分
    public const int CMDID_UNITY_AND_IOS_UPLOAD_PICTURE = 5;
    public const int CMDID_UNITY_AND_IOS_GET_IAP_LIST = 6;
    public const int CMDID_UNITY_AND_IOS_PAY_ITEM = 7;
    public const int CMDID_UNITY_AND_IOS_PAY_ITEM_CHECK = 8;
    public const int CMDID_UNITY_AND_IOS_STAT = 9;
    public const int CMDID_UNITY_AND_IOS_QQ_LOGIN = 10;
    public const int CMDID_UNITY_AND_IOS_QQ_INVITE = 11;
    public const int CMDID_UNITY_AND_IOS_QQ_QZONE_SHARE = 12;
    public const int CMDID_UNITY_AND_IOS_QQ_WEIBO_SHARE = 13;
    public const int CMDID_UNITY_AND_IOS_GET_CURRENT_LOCAL_COUNTRY = 14;

    public const int CMDID_UNITY_AND_IOS_SV_HUD_SHOW = 15;
    public const int CMDID_UNITY_AND_IOS_SV_HUD_DISMISS = 16;

    public const int CMDID_UNITY_AND_IOS_APPURL_CHECK = 17;
    public const int CMDID_UNITY_AND_IOS_RUN_APP = 18;

    public const int CMDID_UNITY_AND_IOS_FACEBOOK_SHARE = 21;
    public const int CMDID_UNITY_AND_IOS_SINA_WEIBO_SHARE = 22;
    public const int CMDID_UNITY_AND_IOS_TENCENT_WEIBO_SHARE = 23;
    public const int CMDID_UNITY_AND_IOS_WECHAT_SHARE = 24;
    public const int CMDID_UNITY_AND_IOS_EMAIL_SHARE = 25;
    public const int CMDID_UNITY_AND_IOS_WECHATFRIEND_SHARE = 26;

    public const int CMDID_UNITY_AND_IOS_GET_BATTERY = 27;

    public const int CMDID_UNITY_AND_IOS_RATE_APP = 30;
    public const int CMDID_UNITY_AND_IOS_CALL_ADDTHIS = 37;
    public const int CMDID_UNITY_AND_IOS_PUSH_TAG = 40;

    public const int CMDID_UNITY_AND_ANDROID_DOWNLOAD = 100;
    public const int CMDID_UNITY_AND_ANDROID_SMS_PAY = 101;
    public const int CMDID_UNITY_AND_ANDROID_BAIDU_LOGIN = 102;
    public const int CMDID_UNITY_AND_ANDROID_BAIDU_PAY = 103;


    public const int CMDID_UNITY_AND_IOS_JPUSH_TAG = 110;
    public const int CMDID_UNITY_AND_IOS_GET_DEVICEID = 122;

    #endregion // extern command id

    private const string LOG_TAG = "ExternalInterface => ";

    /// <summary>
    /// Filled on first read of BundleID and then reused.
    /// </summary>
    protected static string m_bundleId = null;
    protected static string m_openid = null;

    //回调代理
    public delegate void ExternalInterfaceCallback(string data);

    //回调id计数
    static int idcount = 0;

    //回调队列
    static Dictionary<int, Delegate> cmdTable = new Dictionary<int, Delegate>();

    //为了接收ios调用函数的消息体，必须是个non-static单体，所以必须是个GameObject
    static GameObject mInstance = null;

    /// <summary>
    /// Each handler runs at most once, because its entry is removed after the call. Unknown ids are
    /// ignored. If the handler throws, the entry is not removed.
    /// </summary>
    public static void iosCallBack(int cmdid, string data)
    {
        Debuger.log(string.Format("ioscallback:cmdid:{0},data:{1}", cmdid, data));
        if (cmdTable.ContainsKey(cmdid))
        {

            Debuger.log("foundCmd");
            Delegate d = cmdTable[cmdid];
            // A null handler is allowed; its entry is still removed when the reply arrives.
            ExternalInterfaceCallback func = d as ExternalInterfaceCallback;
            if (func != null)
            {
                func(data);
            }
            cmdTable.Remove(cmdid);
        }
    }

    static string _GetCFBundleID()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.gardevio.tools.ExternalCall");
        return jc.CallStatic<String>("getPackageName");
    }

    /// <summary>
    /// Always returns an empty string here.
    /// </summary>
    public static string OpenID { get { return string.Empty; } }

    public static string BundleID
    {
        get
        {
            // This is retried on later reads if the Java side returns null.
            if (m_bundleId == null)
            {
                m_bundleId = _GetCFBundleID();
            }
            return m_bundleId;
        }
    }


    // 调用Android原生代码
    public static void callExtern(int cmd, ExternalInterfaceCallback handler)
    {
        // The agent must exist before the native call, so the reply has a receiver.
        checkAgent();
        // Ids start at 1 and only increase, so a pending id is never reused within int range.
        int cmdid = ++idcount;
        cmdTable.Add(cmdid, handler);
        // An empty string is sent rather than null.
        string data = string.Empty;
        Debuger.log("CallExterncmd=" + cmd + "  cmdid=" + cmdid + "  data=" + data);
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            if (jc != null)
            {
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call("unityCall", cmd, cmdid, data);
            }
        }

    }


    // 调用Android原生代码 和描述文件
    public static void callExtern(int cmd, ExternalInterfaceCallback handler, string data)
    {
        checkAgent();
        int cmdid = ++idcount;
        cmdTable.Add(cmdid, handler);
        Debuger.log("CallExtern" + cmd + "  " + cmdid + "  " + data);
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        if (jc != null)
        {
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("unityCall", cmd, cmdid, data);
        }

    }

    /// <summary>
    /// No cmdid is sent and nothing goes into cmdTable, so any reply cannot reach a handler through
    /// iosCallBack. data may be null.
    /// </summary>
    public static void CallExtern(int cmd, string data = null)
    {
        Debuger.log(LOG_TAG + "CallExternal(" + cmd + ")");
        checkAgent();
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        if (jc != null)
        {
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("unityCall", cmd, data);
        }
    }


    //当unity调用这个
    public static void checkAgent()
    {
        // An existing "_EXTERN_AGENT" is reused, which avoids duplicate agents across scenes. A
        // reused object is not given the component.
        if (mInstance == null)
        {
            GameObject agent = GameObject.Find("_EXTERN_AGENT");
            if (agent != null)
            {
                mInstance = agent;
            }
            else
            {
                mInstance = new GameObject("_EXTERN_AGENT");
                // The object is kept across scene loads so replies still find it.
                DontDestroyOnLoad(mInstance);
                mInstance.AddComponent<ExternalInterface>();
            }
        }
    }

    /// <summary>
    /// Input must be a JSON object with "cmdid" and "data"; a missing key throws. MiniJSON decodes
    /// numbers as double, so cmdid is unboxed as double and then narrowed to int.
    /// </summary>
    public void androidCallBack(string data)
    {
        Hashtable recvData = MiniJSON.jsonDecode(data) as Hashtable;
        iosCallBack((int)(double)recvData["cmdid"], recvData["data"].ToString());
    }

    #region 安卓平台的支持，迁移自CallExternalManager
    private static AndroidJavaClass mExternalCall = null;
    private static AndroidJavaClass GetExternalCall()
    {
        if (mExternalCall == null)
        {
            mExternalCall = new AndroidJavaClass("com.gardevio.tools.ExternalCall");
        }
        return mExternalCall;
    }

    public void ExternalCall(string data)
    {
        if (data == null)
        {
            return;
        }
        Debuger.log(LOG_TAG + "ExternalCall(" + data);
        Hashtable recvData = MiniJSON.jsonDecode(data) as Hashtable;
        // This line expects the same double unboxing as androidCallBack.
        int commandId = (int)(double)recvData["cmdid"];
        // For the ids handled below, "data" must decode to a JSON object. It is re-encoded to JSON
        // before being passed on.
        Hashtable cmdData = recvData["data"] as Hashtable;

        Debuger.log(LOG_TAG + "ExternalCall(" + commandId + "," + cmdData + ")");
        // Any other command id is ignored.
        switch (commandId)
        {
            case Constants.CMDID_ACU_SDK_LOGIN_FINISH:
                NotifySDKLoginCallback(cmdData.toJson());
                break;
            case 1004:
                NotifySDKPayCallBack(cmdData.toJson());
                break;
            case 1005:
                NotifyPayCheckedOver(cmdData.toJson());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// With no platform given, no data is sent. Otherwise the normalized platform name goes out as
    /// {"platform": ...}.
    /// </summary>
    public static void PlacePlatformLogin(PlatformType platformType = PlatformType.PLATFORM_UNDEFINE)
    {
        Debuger.log("ExternallInterface => PlaceLogin:" + platformType);
        if (platformType == PlatformType.PLATFORM_UNDEFINE)
        {
            CallExtern(Constants.CMDID_UCA_LOGIN);
            return;
        }
        var platformData = new Hashtable();
        platformData.Add("platform", platformType.NormalizePlatform());
        CallExtern(Constants.CMDID_UCA_LOGIN, platformData.toJson());
    }

    public static void PlatcePlatformLogout(PlatformType platformType = PlatformType.PLATFORM_UNDEFINE)
    {
        Debuger.log("ExternallInterface => PlatcePlatformLogout:" + platformType);
        if (platformType == PlatformType.PLATFORM_UNDEFINE)
        {
            CallExtern(Constants.CMDID_UCA_LOGOUT);
            return;
        }
        var platformData = new Hashtable();
        platformData.Add("platform", platformType.NormalizePlatform());
        CallExtern(Constants.CMDID_UCA_LOGOUT, platformData.toJson());
    }

    public static void PlacePlatformPayment(string billData)
    {
        // Sent without a cmdid, so the result arrives through ExternalCall, as id 1004 or 1005,
        // rather than through cmdTable.
        CallExtern(1001, billData);
    }

    public static void GetPlatformPrudocts(PlatformType platformType)
    {
        Debuger.log("ExternallInterface => Get platform products:" + platformType);
        if (platformType == PlatformType.PLATFORM_UNDEFINE)
        {
            CallExtern(Constants.CMDID_UCA_GET_PRODUCT);
            return;
        }
        var platformData = new Hashtable();
        platformData.Add("platform", platformType.NormalizePlatform());
        CallExtern(Constants.CMDID_UCA_GET_PRODUCT, platformData.toJson());
    }

    public static void CallOnLoginFinished(string data)
    {
        CallExtern(Constants.CMDID_UCA_HTTP_LOGIN_FINISHED, data);
    }

    // 下一步通知
    // -------------

    private static void NotifySDKLoginCallback(string data)
    {
        PlatformTools.instance.OnPFLoginCallback(data);
    }

    private static void NotifySDKPayCallBack(string data)
    {
        PlatformTools.instance.OnPFPayCallback(data);
    }

    private static void NotifyPayCheckedOver(string data)
    {
        PlatformTools.instance.OnPFPaymentCheckedOver(data);
    }
    #endregion 平台调用

    #region NativeCallback

    public static string EncryptSHA(String content)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.gardevio.tools.ExternalCall");
        if (jc != null)
        {

            System.Object[] args = new System.Object[1];
            args[0] = content;
            return jc.CallStatic<String>("encryptSHA", args);
        }
        return content;
    }

    public static int GetFakePlatform()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.gardevio.tools.ExternalCall");
        return jc.CallStatic<int>("getFakePlatform");
    }

    public static void showAndriodProgress()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.gardevio.tools.ExternalCall");
        jc.CallStatic("showAndriodProgress");
    }

    public static void dismissAndroidProgress()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.gardevio.tools.ExternalCall");
        jc.CallStatic("dismissAndroidProgress");
    }

    public static string getChannelId()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.gardevio.tools.ExternalCall");
        return jc.CallStatic<String>("getChannelId");
    }

    public static void StartFeedbackPage(string url)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.gardevio.tools.ExternalCall");
        if (jc != null)
        {

            System.Object[] args = new System.Object[1];
            args[0] = url;
            jc.CallStatic("startUserFeedbackPage", args);
        }
    }

    public static void SetJPushAliasAndTags(string user_id, string lang, PlatformType platform, string version)
    {
        Debug.Log("ExternalInterface => SetJPushAliasAndTags()");
        var data = new Hashtable();
        data.Add("user_id", user_id);
        data.Add("language", lang);
        data.Add("platform", platform.NormalizePlatform());
        data.Add("version", version);
        // The JSON text is passed as the single Java argument.
        object[] args = { data.toJson() };
        GetExternalCall().CallStatic("setJPushAliasAndTags", args);
    }

    public static void ToShareApplication(string shareData, ExternalInterfaceCallback callback = null)
    {
        Debuger.log(LOG_TAG + "Share Application." + shareData);
        // callback may be null; its entry is still dropped when the reply arrives.
        callExtern(Constants.CMDID_UCT_SHARE_APPLICATION, callback, shareData);
    }

    public static void RequestOrientation(int orientation)
    {
        Debuger.log(LOG_TAG + "RequestOrientation:" + orientation);
        GetExternalCall().CallStatic("requestOrientation", orientation);
    }
    #endregion NativeCallback
}
