// Stand-in for Unity's WWW, WWWForm and Ping. WWW does real HTTP on a background thread (a coroutine waits
// for it through isDone). One setting points every request at this machine, as a device's proxy would: when
// the environment variable GAME_HTTP_SERVER is set (e.g. "http://127.0.0.1:8080"), the scheme, host and port
// of each http(s) URL are replaced by it, path and query kept; when it is unset the URL is used as it is.
// Ping measures a TCP connection attempt (no ICMP): an answer, accepted or refused, means the host is there.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        const string ServerVariable = "GAME_HTTP_SERVER";

        readonly string mUrl;
        readonly byte[] mPostData;
        readonly Dictionary<string, string> mRequestHeaders;
        readonly object gate = new object();

        volatile bool mDone;
        volatile bool mDisposed;
        string mError;
        byte[] mBytes = new byte[0];
        string mText;
        Encoding mEncoding = Encoding.UTF8;
        WebRequest mRequest;
        Texture2D mTexture;

        public WWW(string url) : this(url, (byte[])null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            mUrl = url;
            mPostData = postData;
            mRequestHeaders = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            var worker = new Thread(Run);
            worker.IsBackground = true;
            worker.Name = "WWW " + url;
            worker.Start();
        }

        public bool isDone { get { return mDone; } }

        // null while loading and on success; the HTTP status ("404 Not Found") or the failure's message otherwise.
        public string error { get { return mDone ? mError : null; } }

        public string text
        {
            get
            {
                CheckDone();
                if (mText == null)
                {
                    string s = mEncoding.GetString(mBytes);
                    if (s.Length > 0 && s[0] == '\uFEFF') s = s.Substring(1);
                    mText = s;
                }
                return mText;
            }
        }

        // A new texture from the downloaded image (an 8x8 blank one when the data is no image it can read).
        public Texture2D texture
        {
            get
            {
                CheckDone();
                if (mTexture == null)
                {
                    mTexture = new Texture2D(2, 2);
                    if (!mTexture.LoadImage(mBytes)) mTexture.Resize(8, 8);
                }
                return mTexture;
            }
        }

        public void Dispose()
        {
            mDisposed = true;
            WebRequest request = mRequest;
            if (request != null && !mDone)
            {
                try { request.Abort(); }
                catch (Exception) { }
            }
        }

        void CheckDone()
        {
            if (!mDone) throw new InvalidOperationException("WWW is not ready downloading yet");
        }

        // The URL the request really goes to: GAME_HTTP_SERVER's scheme, host and port with the URL's path and query.
        internal static string MapUrl(string url)
        {
            string server = Environment.GetEnvironmentVariable(ServerVariable);
            if (string.IsNullOrEmpty(server)) return url;

            Uri target, baseUri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out target)) return url;
            if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps) return url;
            if (!Uri.TryCreate(server, UriKind.Absolute, out baseUri)) return url;
            return baseUri.Scheme + "://" + baseUri.Authority + target.PathAndQuery;
        }

        void Run()
        {
            string error = null;
            try
            {
                bool redirected = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable(ServerVariable));
                WebRequest request = WebRequest.Create(MapUrl(mUrl));
                mRequest = request;
                var http = request as HttpWebRequest;
                if (http != null)
                {
                    if (redirected) http.Proxy = null;  // the address is on this machine: go there directly
                    http.AllowAutoRedirect = true;
                    http.UserAgent = "UnityPlayer/4.7.2 (http://unity3d.com)";
                }
                foreach (KeyValuePair<string, string> header in mRequestHeaders)
                {
                    SetHeader(request, header.Key, header.Value);
                }

                if (mPostData != null)
                {
                    request.Method = "POST";
                    if (string.IsNullOrEmpty(request.ContentType)) request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = mPostData.Length;
                    using (Stream body = request.GetRequestStream())
                    {
                        body.Write(mPostData, 0, mPostData.Length);
                    }
                }

                WebResponse response;
                try
                {
                    response = request.GetResponse();
                }
                catch (WebException e)
                {
                    if (e.Response == null) throw;
                    response = e.Response;
                    var failed = response as HttpWebResponse;
                    error = failed != null ? (int)failed.StatusCode + " " + failed.StatusDescription : e.Message;
                }

                using (response)
                {
                    ReadResponse(response);
                }
            }
            catch (Exception e)
            {
                error = mDisposed ? "aborted" : e.Message;
            }
            finally
            {
                mRequest = null;
            }

            lock (gate)
            {
                mError = error;
                mDone = true;
            }
        }

        void ReadResponse(WebResponse response)
        {
            mEncoding = CharsetOf(response.ContentType);

            var buffer = new MemoryStream();
            using (Stream body = response.GetResponseStream())
            {
                body.CopyTo(buffer);
            }
            mBytes = buffer.ToArray();
        }

        static Encoding CharsetOf(string contentType)
        {
            if (!string.IsNullOrEmpty(contentType))
            {
                foreach (string part in contentType.Split(';'))
                {
                    string p = part.Trim();
                    if (p.StartsWith("charset=", StringComparison.OrdinalIgnoreCase))
                    {
                        try { return Encoding.GetEncoding(p.Substring(8).Trim('"', ' ')); }
                        catch (Exception) { }
                    }
                }
            }
            return Encoding.UTF8;
        }

        // HttpWebRequest keeps a few headers as properties and refuses them in its Headers collection.
        static void SetHeader(WebRequest request, string name, string value)
        {
            var http = request as HttpWebRequest;
            switch (name.ToLowerInvariant())
            {
                case "content-type": request.ContentType = value; return;
                case "content-length": return;
                case "host": return;
            }
            if (http != null)
            {
                switch (name.ToLowerInvariant())
                {
                    case "user-agent": http.UserAgent = value; return;
                    case "accept": http.Accept = value; return;
                    case "referer": http.Referer = value; return;
                    case "connection": return;
                    case "expect": return;
                }
            }
            request.Headers[name] = value;
        }

        // Unity's URL escaping: '+' for a space, "%xx" (lowercase hex) for every byte outside printable ASCII
        // and for the characters that mean something in a URL.
        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return string.Empty;
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            const string hex = "0123456789abcdef";
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                if (b == (byte)' ') sb.Append('+');
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
                {
                    sb.Append('%').Append(hex[b >> 4]).Append(hex[b & 15]);
                }
                else sb.Append((char)b);
            }
            return sb.ToString();
        }
    }

    // Form fields for a POST: application/x-www-form-urlencoded, or multipart/form-data once binary data is added.
    public sealed class WWWForm
    {
        readonly List<string> mNames = new List<string>();
        readonly List<byte[]> mValues = new List<byte[]>();
        readonly List<string> mFileNames = new List<string>();
        readonly List<string> mTypes = new List<string>();
        readonly string mBoundary;
        bool mMultipart;

        public WWWForm()
        {
            mBoundary = "----UnityWWWForm" + Guid.NewGuid().ToString("N");
        }

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

        public void AddField(string fieldName, string value, Encoding e)
        {
            mNames.Add(fieldName);
            mValues.Add(e.GetBytes(value ?? string.Empty));
            mFileNames.Add(null);
            mTypes.Add("text/plain; charset=\"" + e.WebName + "\"");
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            mMultipart = true;
            mNames.Add(fieldName);
            mValues.Add(contents ?? new byte[0]);
            mFileNames.Add(fileName ?? fieldName + ".dat");
            mTypes.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var h = new Dictionary<string, string>();
                h["Content-Type"] = mMultipart
                    ? "multipart/form-data; boundary=" + mBoundary
                    : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                var output = new MemoryStream();
                if (mMultipart)
                {
                    for (int i = 0; i < mNames.Count; i++)
                    {
                        var part = new StringBuilder();
                        part.Append("--").Append(mBoundary).Append("\r\n");
                        part.Append("Content-Disposition: form-data; name=\"").Append(mNames[i]).Append('"');
                        if (mFileNames[i] != null) part.Append("; filename=\"").Append(mFileNames[i]).Append('"');
                        part.Append("\r\n");
                        part.Append("Content-Type: ").Append(mTypes[i]).Append("\r\n\r\n");
                        Write(output, part.ToString());
                        output.Write(mValues[i], 0, mValues[i].Length);
                        Write(output, "\r\n");
                    }
                    Write(output, "--" + mBoundary + "--\r\n");
                }
                else
                {
                    for (int i = 0; i < mNames.Count; i++)
                    {
                        if (i > 0) Write(output, "&");
                        Write(output, WWW.EscapeURL(mNames[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(mValues[i])));
                    }
                }
                return output.ToArray();
            }
        }

        static void Write(Stream output, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            output.Write(b, 0, b.Length);
        }
    }

    public sealed class Ping
    {
        const int ProbePort = 80;
        const int TimeoutMs = 5000;

        readonly string mIp;
        volatile bool mDone;
        int mTime = -1;

        public Ping(string address)
        {
            mIp = address;
            var worker = new Thread(Probe);
            worker.IsBackground = true;
            worker.Name = "Ping " + address;
            worker.Start();
        }

        // True once the host answered; a host that never answers leaves it false (callers time out).
        public bool isDone { get { return mDone; } }

        // Round trip in milliseconds, -1 until done.
        public int time { get { return mDone ? mTime : -1; } }

        public void DestroyPing() { }

        void Probe()
        {
            Stopwatch watch = null;
            bool answered = false;
            try
            {
                IPAddress address;
                if (!IPAddress.TryParse(mIp, out address)) return;
                using (var socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                {
                    watch = Stopwatch.StartNew();
                    IAsyncResult attempt = socket.BeginConnect(new IPEndPoint(address, ProbePort), null, null);
                    if (!attempt.AsyncWaitHandle.WaitOne(TimeoutMs)) return;
                    try
                    {
                        socket.EndConnect(attempt);
                        answered = true;
                    }
                    catch (SocketException e)
                    {
                        answered = e.SocketErrorCode == SocketError.ConnectionRefused;
                    }
                }
            }
            catch (Exception)
            {
                answered = false;
            }
            finally
            {
                if (answered)
                {
                    mTime = (int)watch.ElapsedMilliseconds;
                    mDone = true;
                }
            }
        }
    }
}
