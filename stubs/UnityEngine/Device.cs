// Stand-in for the Android device: the Java side that AndroidJavaClass/AndroidJavaObject reach
// (UnityPlayer.currentActivity.unityCall and the static class com.gardevio.tools.ExternalCall), and SystemInfo.
// A plain stand-in, not a rebuilt device: sign-in answers with this device's account (a stable id from the
// machine and user name), the photo picker holds one blank picture and uploads it to the address it is handed,
// billing answers unpaid (only a test may set AndroidDevice.billingPaid; a paid bill is
// first notified to its notify_uri, over HTTP routed as WWW routes it), and device
// functions such as encryptSHA do the real computation. Answers come back as Android sends them: on the main
// thread, at the next frame, through SendMessage to the GameObject "_EXTERN_AGENT" (androidCallBack for
// commands that carry a callback id, ExternalCall for the SDK results 1003-1005). The engine's frame calls
// AndroidDevice.DeliverPending() to hand them over.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string mClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            mClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            AndroidDevice.Invoke(mClassName, methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidDevice.Invoke(mClassName, methodName, args);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Convert<ReturnType>(AndroidDevice.Invoke(mClassName, methodName, args));
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Convert<FieldType>(AndroidDevice.GetField(mClassName, fieldName));
        }

        public void Dispose() { }

        static T Convert<T>(object value)
        {
            if (value == null) return default(T);
            if (value is T) return (T)value;
            return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public sealed class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS 4.4.2 / API-19 (stand-in on " + Environment.OSVersion + ")"; } }
        public static string deviceUniqueIdentifier { get { return AndroidDevice.DeviceId; } }
        public static string deviceModel { get { return "Stand-in Android device"; } }
        public static string deviceName { get { return Environment.MachineName; } }
    }

    public static class AndroidDevice
    {
        const string AgentName = "_EXTERN_AGENT";
        const string PlayerClass = "com.unity3d.player.UnityPlayer";
        const string ExternalCallClass = "com.gardevio.tools.ExternalCall";
        const string PackageName = "com.example.teenpattipro";

        // Set only by a test's own call: then a purchase (command 1001) succeeds instead of coming back unpaid.
        public static bool billingPaid = false;

        static readonly object gate = new object();
        static List<KeyValuePair<string, string>> pending = new List<KeyValuePair<string, string>>();
        static int orderCount;

        // Called by the engine once a frame, on the main thread: sends the answers queued since the last frame to
        // "_EXTERN_AGENT". Answers queued while these are handled wait for the next frame.
        public static void DeliverPending()
        {
            List<KeyValuePair<string, string>> batch;
            lock (gate)
            {
                if (pending.Count == 0) return;
                batch = pending;
                pending = new List<KeyValuePair<string, string>>();
            }
            foreach (KeyValuePair<string, string> message in batch)
            {
                GameObject agent = GameObject.Find(AgentName);
                if (agent == null)
                {
                    Debug.LogError("Device: SendMessage " + message.Key + ": object " + AgentName + " not found");
                    continue;
                }
                agent.SendMessage(message.Key, message.Value);
            }
        }

        // This device's account: a stable id from the machine and the user.
        internal static string DeviceId { get { return Sha1Hex(Environment.MachineName + "|" + Environment.UserName); } }
        static string UserId { get { return "dev" + DeviceId.Substring(0, 12); } }
        static string UserName { get { return Environment.UserName; } }
        static string Token { get { return "tok" + Sha1Hex(UserId + "|token"); } }

        internal static object GetField(string className, string fieldName)
        {
            if (className == PlayerClass && fieldName == "currentActivity")
            {
                return new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            }
            Debug.Log("Device: unknown field " + className + "." + fieldName);
            return null;
        }

        internal static object Invoke(string className, string method, object[] args)
        {
            if (args == null) args = new object[0];
            if (method == "unityCall")
            {
                UnityCall(args);
                return null;
            }
            if (className == ExternalCallClass)
            {
                return ExternalCall(method, args);
            }
            Debug.Log("Device: unknown call " + className + "." + method);
            return null;
        }

        // unityCall(cmd, cmdid, data) for commands that wait for an answer, unityCall(cmd, data) for the others.
        static void UnityCall(object[] args)
        {
            int cmd = ToInt(args.Length > 0 ? args[0] : null);
            int cmdid = args.Length >= 3 ? ToInt(args[1]) : 0;
            string data = args.Length >= 3 ? args[2] as string : (args.Length == 2 ? args[1] as string : null);
            Debug.Log("Device: unityCall(" + cmd + (args.Length >= 3 ? ", " + cmdid : "") + ", " + data + ")");

            switch (cmd)
            {
                case 5:     // pick and upload an avatar picture: the device's one photo
                    UploadPhoto(cmdid, JsonField(data, "uploadurl") ?? "");
                    break;
                case 6:     // GET_IAP_LIST: the store's prices
                    AnswerCallback(cmdid, PriceList());
                    break;
                case 100:   // ANDROID_DOWNLOAD: open the update page
                    if (!string.IsNullOrEmpty(data)) Application.OpenURL(data);
                    AnswerCallback(cmdid, "");
                    break;
                case 1000:  // platform sign-in
                    SignIn(data);
                    break;
                case 1001:  // pay
                    Pay(data);
                    break;
                case 1010:  // Google inventory check: nothing owned
                    AnswerCallback(cmdid, "{\"status\":1,\"data\":[]}");
                    break;
                case 1002:  // the game's own login finished
                case 1006:  // product list request (its answer, 1007, is not read by the game)
                case 1008:  // share
                case 1009:  // sign-out
                    break;
                default:
                    Debug.Log("Device: unknown command " + cmd + ", ignored");
                    break;
            }
        }

        static object ExternalCall(string method, object[] args)
        {
            string arg = args.Length > 0 && args[0] != null ? args[0].ToString() : null;
            switch (method)
            {
                case "getPackageName": return PackageName;
                case "encryptSHA": return Sha1Hex(arg ?? "");
                case "getChannelId": return "google";
                case "getFakePlatform": return 0;
                case "getSimType": return "unknown";
                case "startUserFeedbackPage":
                    if (!string.IsNullOrEmpty(arg)) Application.OpenURL(arg);
                    return null;
                case "showAndriodProgress":
                case "dismissAndroidProgress":
                case "setJPushAliasAndTags":
                case "requestOrientation":
                    return null;
                default:
                    Debug.Log("Device: unknown call " + ExternalCallClass + "." + method + ", ignored");
                    return null;
            }
        }

        static void SignIn(string data)
        {
            string platform = JsonField(data, "platform") ?? "";
            string account = "{\"token\":" + Quote(Token) + ",\"user_id\":" + Quote(UserId)
                + ",\"user_name\":" + Quote(UserName) + ",\"platform\":" + Quote(platform) + "}";
            AnswerExternal(1003, "{\"status\":1,\"data\":" + account + "}");
        }

        static void Pay(string data)
        {
            string productId = JsonField(data, "product_id") ?? "";
            string orderId = JsonField(data, "order_id");
            if (string.IsNullOrEmpty(orderId))
            {
                lock (gate) orderCount++;
                orderId = "device-order-" + orderCount;
            }
            string order = "\"order_id\":" + Quote(orderId) + ",\"product_id\":" + Quote(productId);

            if (!billingPaid)
            {
                AnswerExternal(1004, "{\"status\":-1,\"data\":{" + order + ",\"error\":\"payment not completed\"}}");
                return;
            }
            // Paid: the billing notifies the bill's notify_uri (the game's server) of the order, then answers.
            string notify = JsonField(data, "notify_uri") ?? "";
            notify += (notify.IndexOf('?') < 0 ? "?" : notify.EndsWith("?") ? "" : "&")
                + "product_id=" + Uri.EscapeDataString(productId) + "&order_id=" + Uri.EscapeDataString(orderId) + "&uid=" + Uri.EscapeDataString(JsonField(data, "app_user_id") ?? "");
            var notifier = new Thread(() =>
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        if (WWW.MapUrl(notify) != notify) client.Proxy = null;
                        client.DownloadString(WWW.MapUrl(notify));
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Device: payment notice to " + notify + " failed: " + e.Message);
                    AnswerExternal(1004, "{\"status\":-1,\"data\":{" + order + ",\"error\":\"payment notice failed\"}}");
                    return;
                }
                AnswerExternal(1004, "{\"status\":1,\"data\":{" + order + "}}");
                AnswerExternal(1005, "{\"status\":1,\"data\":{" + order + "}}");
            });
            notifier.IsBackground = true;
            notifier.Start();
        }

        // The device's one photo, a blank PNG, POSTed as the game posts an avatar (a multipart form, routed as WWW
        // routes it): status "0" when the server took it, "-1" when the upload failed.
        static void UploadPhoto(int cmdid, string uploadUrl)
        {
            var uploader = new Thread(() =>
            {
                string status = "0";
                try
                {
                    var form = new WWWForm();
                    form.AddBinaryData("avatar", new Texture2D(48, 48).EncodeToPNG(), "photo.png", "image/png");
                    using (var client = new WebClient())
                    {
                        if (WWW.MapUrl(uploadUrl) != uploadUrl) client.Proxy = null;
                        foreach (KeyValuePair<string, string> header in form.headers) client.Headers[header.Key] = header.Value;
                        client.UploadData(WWW.MapUrl(uploadUrl), "POST", form.data);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Device: photo upload to " + uploadUrl + " failed: " + e.Message);
                    status = "-1";
                }
                AnswerCallback(cmdid, "{\"status\":\"" + status + "\"}");
            });
            uploader.IsBackground = true;
            uploader.Start();
        }

        static string PriceList()
        {
            string[,] products =
            {
                { "com.example.teenpattipro.chips_small", "chips_small", "$", "0.99", "USD" },
                { "com.example.teenpattipro.chips_large", "chips_large", "$", "4.99", "USD" },
            };
            var sb = new StringBuilder("[");
            for (int i = 0; i < products.GetLength(0); i++)
            {
                if (i > 0) sb.Append(',');
                sb.Append("{\"ProductIdentifier\":").Append(Quote(products[i, 0]))
                  .Append(",\"ProductID\":").Append(Quote(products[i, 1]))
                  .Append(",\"PriceSymbol\":").Append(Quote(products[i, 2]))
                  .Append(",\"Price\":").Append(Quote(products[i, 3]))
                  .Append(",\"Currency\":").Append(Quote(products[i, 4])).Append('}');
            }
            return sb.Append(']').ToString();
        }

        // androidCallBack({"cmdid":n,"data":"<text>"}): runs the handler callExtern stored under cmdid.
        static void AnswerCallback(int cmdid, string text)
        {
            if (cmdid == 0) return;
            Queue("androidCallBack", "{\"cmdid\":" + cmdid + ",\"data\":" + Quote(text) + "}");
        }

        // ExternalCall({"cmdid":code,"data":{...}}): the SDK results.
        static void AnswerExternal(int code, string dataObject)
        {
            Queue("ExternalCall", "{\"cmdid\":" + code + ",\"data\":" + dataObject + "}");
        }

        static void Queue(string method, string message)
        {
            lock (gate)
            {
                pending.Add(new KeyValuePair<string, string>(method, message));
            }
        }

        static int ToInt(object value)
        {
            if (value == null) return 0;
            try { return System.Convert.ToInt32(value, CultureInfo.InvariantCulture); }
            catch (Exception) { return 0; }
        }

        static string Sha1Hex(string text)
        {
            using (var sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                var sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s ?? "")
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.Append('"').ToString();
        }

        // The value of a top-level key of a JSON object, as text (strings unescaped); null if absent or no object.
        static string JsonField(string json, string key)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                int i = 0;
                Skip(json, ref i);
                if (i >= json.Length || json[i] != '{') return null;
                i++;
                while (true)
                {
                    Skip(json, ref i);
                    if (json[i] == '}') return null;
                    string name = ReadString(json, ref i);
                    Skip(json, ref i);
                    i++;  // ':'
                    Skip(json, ref i);
                    int start = i;
                    string value = json[i] == '"' ? ReadString(json, ref i) : null;
                    if (value == null)
                    {
                        SkipValue(json, ref i);
                        value = json.Substring(start, i - start).Trim();
                        if (value == "null") value = null;
                    }
                    if (name == key) return value;
                    Skip(json, ref i);
                    if (json[i] == ',') i++;
                }
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }
        }

        static void Skip(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        static string ReadString(string s, ref int i)
        {
            var sb = new StringBuilder();
            i++;  // opening quote
            while (s[i] != '"')
            {
                char c = s[i++];
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                char e = s[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
                        i += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            i++;  // closing quote
            return sb.ToString();
        }

        // Steps over a number, literal, object or array.
        static void SkipValue(string s, ref int i)
        {
            int depth = 0;
            while (true)
            {
                char c = s[i];
                if (c == '"')
                {
                    ReadString(s, ref i);
                    if (depth == 0) return;
                    continue;
                }
                if (c == '{' || c == '[') depth++;
                else if (c == '}' || c == ']')
                {
                    if (depth == 0) return;
                    depth--;
                    if (depth == 0)
                    {
                        i++;
                        return;
                    }
                }
                else if (c == ',' && depth == 0) return;
                i++;
            }
        }
    }
}
