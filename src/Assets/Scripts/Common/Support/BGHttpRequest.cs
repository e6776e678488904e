using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Asynchronous HTTP GET requests over WWW.
/// Every request is polled by one hidden object ("_BGHttpRequest", kept across scenes), so results are
/// always reported on the main thread, from its Update. A cancelled request never reports.
/// </summary>
public class BGHttpRequest : MonoBehaviour
{
	public enum RequestType
	{
		TEXT,
		IMAGE
	}

	private const string HOLDER_NAME = "_BGHttpRequest";
	private const int DEFAULT_TIMEOUT = 30;  //unit: s, for simpleRequest
	private const string NO_CACHE_PARAM = "_nocache";

	private class Request
	{
		public int id;
		public string url;
		public RequestType type;
		public int timeoutSeconds;
		public System.Diagnostics.Stopwatch clock;
		public WWW www;

		// One of the two report targets is set.
		public BGIRequestResult listener;
		public int tag;
		public HttpRequestCallBack callback;
	}

	private static BGHttpRequest _holder;
	/// <summary>
	/// Locked on every access. Update works on a copy.
	/// </summary>
	private static List<Request> _requests = new List<Request>();
	private static int _lastId;
	/// <summary>
	/// Joined with the tick count, so two URLs built in the same tick still differ.
	/// </summary>
	private static long _noCacheSeq;

	/// <summary>
	/// Starts a request that reports to listener with tag: requestSuccessed(text, tag) for TEXT,
	/// requestSuccessedTexture(texture, tag) for IMAGE, requestFail(tag) on an error or when it has
	/// not finished after timeoutSeconds (0 or less: no time limit).
	/// dontDestroyOnLoad: the request outlives a scene change; every request here does, since the
	/// object that carries them is kept across scenes.
	/// noCache: a cache-busting parameter is added to the url.
	/// </summary>
	/// <returns>The request id, for cancelRequest.</returns>
	public static int newRequest(BGIRequestResult listener, string url, int tag, RequestType type,
		bool dontDestroyOnLoad, int timeoutSeconds, bool noCache)
	{
		Request request = new Request();
		request.listener = listener;
		request.tag = tag;
		return StartRequest(request, url, type, timeoutSeconds, noCache);
	}

	/// <summary>
	/// Starts a request whose result goes to callback: the text (string) for TEXT, the Texture for IMAGE,
	/// null on failure (an error, or no answer within 30 seconds).
	/// </summary>
	/// <returns>The request id, for cancelRequest.</returns>
	public static int simpleRequest(HttpRequestCallBack callback, RequestType type, string url,
		bool dontDestroyOnLoad, bool noCache)
	{
		Request request = new Request();
		request.callback = callback;
		return StartRequest(request, url, type, DEFAULT_TIMEOUT, noCache);
	}

	/// <summary>
	/// Drops the request; it will not report anything.
	/// </summary>
	public static void cancelRequest(int id)
	{
		Request request;
		lock (_requests)
		{
			request = _requests.Find(r => r.id == id);
			// An id that already reported, or never existed, is ignored.
			if (request == null)
			{
				return;
			}
			_requests.Remove(request);
		}
		if (request.www != null)
		{
			request.www.Dispose();
		}
	}

	private static int StartRequest(Request request, string url, RequestType type, int timeoutSeconds, bool noCache)
	{
		CreateHolderIfNeed();

		request.type = type;
		request.timeoutSeconds = timeoutSeconds;
		request.url = noCache ? AppendNoCacheParam(url) : url;
		request.clock = System.Diagnostics.Stopwatch.StartNew();
		try
		{
			request.www = new WWW(request.url);
		}
		catch (Exception e)
		{
			// Reported as a failure on the next Update, never before the caller has the id.
			Log.Error("BGHttpRequest => can not start request: " + url);
			Log.Exception(e);
			request.www = null;
		}

		lock (_requests)
		{
			// Ids start at 1. The counter is unchecked, so it wraps to negative after
			// int.MaxValue.
			request.id = ++_lastId;
			_requests.Add(request);
		}
		return request.id;
	}

	private static void CreateHolderIfNeed()
	{
		// Unity's == null is also true for a destroyed holder, so a new one is made.
		if (_holder != null)
		{
			return;
		}
		GameObject go = new GameObject(HOLDER_NAME);
		DontDestroyOnLoad(go);
		_holder = go.AddComponent<BGHttpRequest>();
	}

	private static string AppendNoCacheParam(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			return url;
		}
		_noCacheSeq++;
		string separator = url.IndexOf('?') >= 0 ? "&" : "?";
		if (url.EndsWith("?") || url.EndsWith("&"))
		{
			separator = string.Empty;
		}
		return url + separator + NO_CACHE_PARAM + "=" + DateTime.UtcNow.Ticks + "_" + _noCacheSeq;
	}

	void Update()
	{
		Request[] pending;
		lock (_requests)
		{
			if (_requests.Count == 0)
			{
				return;
			}
			// A snapshot, so callbacks may start or cancel requests during the loop.
			pending = _requests.ToArray();
		}

		foreach (Request request in pending)
		{
			bool failed = request.www == null;
			if (!failed && !request.www.isDone)
			{
				// The timeout runs on a Stopwatch from the start, so frame rate and Time.timeScale
				// do not affect it.
				if (request.timeoutSeconds <= 0 || request.clock.Elapsed.TotalSeconds < request.timeoutSeconds)
				{
					continue;
				}
				Log.Error("BGHttpRequest => time out(" + request.timeoutSeconds + "s): " + request.url);
				request.www.Dispose();
				failed = true;
			}

			// A callback run earlier in this loop may have cancelled it.
			if (!Remove(request))
			{
				continue;
			}

			try
			{
				// An exception from one callback is logged and does not stop the other reports
				// this frame.
				if (failed)
				{
					ReportFail(request);
				}
				else
				{
					ReportResult(request);
					// Disposed only after ReportResult has read the text or texture from it.
					request.www.Dispose();
				}
			}
			catch (Exception e)
			{
				Log.Exception(e);
			}
		}
	}

	private static bool Remove(Request request)
	{
		lock (_requests)
		{
			return _requests.Remove(request);
		}
	}

	private static void ReportResult(Request request)
	{
		WWW www = request.www;
		// An HTTP error is reported as a failure even if a body arrived.
		if (!string.IsNullOrEmpty(www.error))
		{
			Log.Error("BGHttpRequest => request failed(" + www.error + "): " + request.url);
			ReportFail(request);
			return;
		}

		if (request.type == RequestType.IMAGE)
		{
			Texture texture = www.texture;
			// An IMAGE reply that yields no texture counts as a failure.
			if (texture == null)
			{
				ReportFail(request);
				return;
			}
			if (request.listener != null)
			{
				request.listener.requestSuccessedTexture(texture, request.tag);
			}
			else if (request.callback != null)
			{
				request.callback(texture);
			}
		}
		else
		{
			// An empty body is still a success and reports "".
			string text = www.text;
			if (request.listener != null)
			{
				request.listener.requestSuccessed(text, request.tag);
			}
			else if (request.callback != null)
			{
				request.callback(text);
			}
		}
	}

	private static void ReportFail(Request request)
	{
		// The listener wins if both targets are set. newRequest and simpleRequest each set only
		// one.
		if (request.listener != null)
		{
			request.listener.requestFail(request.tag);
		}
		else if (request.callback != null)
		{
			request.callback(null);
		}
	}
}
