/*
 * Static helpers used across the game's UI and networking. ShowProgress creates a progress dialog
 * under the root panel, which GetRootPanel creates on demand, and InitTransform resets each
 * attached child. The GetJson*Safely readers all go through GetJsonStringSafely and
 * GetJsonValueSafely, and return a caller default for missing or unparsable values. ExecQuery and
 * CancelHttpQuery forward to BGHttpRequest, and GetAvatarByName builds on ExecQuery. The rest
 * format numbers, gold amounts, timestamps and durations, or do small vector and quaternion math.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public delegate void TextureDelegate(Texture data);

public class GameUtils : BaseTools  
{
	/// <summary>
	/// The Unix epoch shifted into the device's local time zone, computed once when the class
	/// initializes. NormalizeTimpStamp adds elapsed seconds to it.
	/// </summary>
	static System.DateTime dtStart = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
	
	/// <summary>
	/// Each style selects one prefab in ShowProgress.
	/// </summary>
	public enum ProgressStyle
	{
		STYLE_HORIZONTAL,
		STYLE_WHIRLY,
		STYLE_TIP,
	}

	#region Public static members
	/// <summary>
	/// Unit axes that CalDirectionVector projects onto to read a vector's components.
	/// </summary>
	public static Vector3 X_AXIS = new Vector3( 1f, 0f, 0f );
	public static Vector3 Y_AXIS = new Vector3( 0f, 1f, 0f );
	public static Vector3 Z_AXIS = new Vector3( 0f, 0f, 1f );
	#endregion


	#region Progress dialog help
	/// <summary>
	/// Returns null for an unrecognized style. Otherwise the dialog gets onCancel, is shown, has
	/// msg written to its first child UILabel, and is registered for the back key.
	/// </summary>
	public static ProgressDialog ShowProgress( ProgressStyle style, string msg, VoidDelegate onCancel)
	{
		GameObject dialogPrefab = null;
		ProgressDialog dialog = null;
		UIPanel rootPanel = GetRootPanel();
		
		if (style == ProgressStyle.STYLE_HORIZONTAL)
		{
			dialogPrefab = Res.LoadGameObject(Res.Prefabs.PREGRESS_HORIZONTAL, true);
		}
		else if (style == ProgressStyle.STYLE_WHIRLY)
		{
			dialogPrefab = Res.LoadGameObject(Res.Prefabs.PROGRESS_WHIRLY, true);
		}
		else if (style == ProgressStyle.STYLE_TIP)
		{
			dialogPrefab = Res.LoadGameObject(Res.Prefabs.PROGRESS_TIPS, true);
		}
		else
		{
			Log.Error("showProgress => unknow style");
			return dialog;
		}

		GameUtils.InitTransform(dialogPrefab.transform, rootPanel.transform);

		if (dialogPrefab != null)
		{
			dialog = dialogPrefab.GetComponent<ProgressDialog>();
			dialog.SetOnCancelListener( onCancel );
			dialog.Show();
			dialog.GetComponentInChildren<UILabel>().text = msg;
			MonoApplication.RegisteOnBackKeyListener(dialog.OnBackKey);
		}

		return dialog;
	}

	#endregion

	/// <summary>
	/// The parent is set first so the local rotation, scale and position assigned next are relative
	/// to it. The layer is copied from the parent because Unity cameras cull by layer.
	/// </summary>
	public static void InitTransform(Transform transform, Transform parent)
	{
		transform.parent = parent;
		transform.gameObject.layer = parent.gameObject.layer;

		transform.localRotation = Quaternion.Euler(Vector3.zero);
		transform.localScale = new Vector3(1f, 1f, 1f);
		transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Scans the loaded scene and returns the first UIRoot found, or null.
	/// </summary>
	public static UIRoot GetUIRoot()
	{
		return UnityEngine.Object.FindObjectOfType<UIRoot>();
	}

	/// <summary>
	/// Looks up the object tagged "RootPanel". In play mode a missing panel is created under the
	/// UIRoot and tagged, so later calls find it. Outside play mode it logs an error and returns
	/// null. Unity throws if the tag is not defined in the project.
	/// </summary>
	public static UIPanel GetRootPanel()
	{
		GameObject _panel = GameObject.FindGameObjectWithTag("RootPanel");
		if (_panel != null)
		{
			return _panel.GetComponent<UIPanel>();
		}
		else if(_panel == null && Application.isPlaying)
		{
			_panel = new GameObject("_rootPanel");
			InitTransform(_panel.transform, GetUIRoot().transform);
			_panel.tag = "RootPanel";
			return _panel.AddComponent<UIPanel>();
		}
		else
		{
			Log.Error("Can not get root panel of current scene.");
		}

		return null;
	}

	/// <summary>
	/// Returns null when the key is absent. A null table or an empty key returns string.Empty
	/// instead, which the typed readers below treat as missing.
	/// </summary>
	public static object GetJsonValueSafely( Hashtable data, string key )
	{
		if( data == null || string.IsNullOrEmpty(key) )
		{
			return string.Empty;
		}

		object retVal = null;
		if( data.Contains(key) )
		{
			retVal = data[key];
		}

		return retVal;
	}
	
	/// <summary>
	/// Any stored value is turned into text with ToString. defVal is used only when the lookup
	/// returned null.
	/// </summary>
	public static string GetJsonStringSafely( Hashtable data, string key, string defVal = "" )
    {
        object tO = GetJsonValueSafely( data, key );
        if( tO != null )
        {
            return tO.ToString();
        }

        return defVal;
    }

    /// <summary>
    /// Missing or empty text returns defVal. Text int.Parse rejects, such as "1.5", "abc" or an
    /// out-of-range number, is logged and also returns defVal. For example, "42" gives 42.
    /// </summary>
    public static int GetJsonIntSafely( Hashtable data, string key, int defVal = 0 )
    {
        int ret = defVal;
		string tS = GetJsonStringSafely( data, key, string.Empty );
		if( string.IsNullOrEmpty(tS) )
		{
			return ret;
		}

		try
		{
			ret = int.Parse( tS );
		}
		catch( Exception e )
		{
			Log.Error(e.StackTrace);
			ret = defVal;
		}

		return ret;
    }
	
	/// <summary>
	/// Same flow as GetJsonIntSafely, using float.Parse.
	/// </summary>
	public static float GetJsonFloatSafely( Hashtable data, string key, float defVal = 0 )
    {
        float ret = defVal;
		string tS = GetJsonStringSafely( data, key, string.Empty );
		if( string.IsNullOrEmpty(tS) )
		{
			return ret;
		}

		try
		{
			ret = float.Parse( tS );
		}
		catch( Exception e )
		{
			Log.Error(e.StackTrace);
			ret = defVal;
		}

		return ret;
    }	
	/// <summary>
	/// Same flow as GetJsonIntSafely, using long.Parse, but logs the whole exception.
	/// </summary>
	public static long GetJsonLongSafely( Hashtable data, string key, long defVal = 0 )
    {
        long ret = defVal;
		string tS = GetJsonStringSafely( data, key, string.Empty );
		if( string.IsNullOrEmpty(tS) )
		{
			return ret;
		}

		try
		{
			ret = long.Parse( tS );
		}
		catch( Exception e )
		{
			Log.Exception(e);
			ret = defVal;
		}

		return ret;
    }
	
	
	/// <summary>
	/// bool.Parse is tried first and accepts "true" or "False" in any case. If it fails, the text
	/// is read as an integer, so "1" gives true and "0" or "-3" give false. Anything else logs the
	/// first exception and returns defVal.
	/// </summary>
	public static bool GetJsonBoolSafely( Hashtable data, string key, bool defVal = false )
    {
        bool ret = defVal;
		string tS = GetJsonStringSafely( data, key, string.Empty );
		if( string.IsNullOrEmpty(tS) )
		{
			return ret;
		}
		
		try
		{
			ret = bool.Parse( tS );
		}
		catch( Exception e1 )
		{
			try
			{
				ret = int.Parse( tS ) > 0;
			}
			catch
			{
				Log.Error(e1.StackTrace);
				ret = defVal;
			}			
		}
		
		return ret;
    }

	/// <summary>
	/// Returns the handle that CancelHttpQuery takes. needCache is inverted before it is passed as
	/// the last argument of simpleRequest.
	/// </summary>
	public static int ExecQuery( string url, HttpRequestCallBack callback = null, 
		BGHttpRequest.RequestType type = BGHttpRequest.RequestType.TEXT, bool needCache = false )
	{
		return BGHttpRequest.simpleRequest( callback, type, url, false, !needCache );
	}
	
	/// <summary>
	/// Failures while cancelling are logged and never reach the caller.
	/// </summary>
	public static void CancelHttpQuery( int handlerid )
	{
		try
		{
			BGHttpRequest.cancelRequest( handlerid );
		}
		catch( Exception e )
		{
			Log.Exception( e );
		}
	}
	
	public static string GetQueryGameInfoUrl()
	{
		return GameConfigs.sgHttpServerUrl + PlayerManager.playerInfoQueryParam + "&debug=devtester";
	}

	/// <summary>
	/// Flattens nested JSON into dest. Every leaf key at any depth lands at the top level, and a
	/// repeated key keeps whichever value is written last in Hashtable enumeration order. Nested
	/// objects and array elements are re-encoded and decoded again, so a scalar array element is
	/// dropped because it does not decode to a Hashtable. Text that is not a JSON object leaves
	/// dest unchanged.
	/// </summary>
	public static void ExtractJsonToTable( string jsonStr, Hashtable dest )
	{
		Hashtable data = MiniJSON.jsonDecode( jsonStr ) as Hashtable;
		if( data == null )
		{
			return;
		}
		
		foreach( string key in data.Keys )
		{
			object value = data[key];
			if( value is Hashtable )
			{
				ExtractJsonToTable( MiniJSON.jsonEncode( value ), dest );
			}
			else if(value is ArrayList)
			{
				for( int i = 0; i < (value as ArrayList).Count; ++i )
				{
					ExtractJsonToTable( MiniJSON.jsonEncode( (value as ArrayList)[i] ), dest );
				}
			}
			else
			{
				if( dest.ContainsKey(key) )
				{
					dest[key] = value;
				}
				else 
				{
					dest.Add( key, value );
				}
			}
		}
	}
	
	/// <summary>
	/// Flattens through the Hashtable overload, then stores each non-null value as its ToString
	/// text. Null leaves are skipped.
	/// </summary>
	public static void ExtractJsonToTable( string jsonStr, Dictionary<string, string> dest )
	{
		Hashtable ht = new Hashtable();
		ExtractJsonToTable( jsonStr, ht );
		
		foreach( string key in ht.Keys )
		{
			if( ht[key] != null)
			{
			if( dest.ContainsKey(key) )
			{
				dest[key] = ht[key].ToString();
			}
			else 
			{
				dest.Add( key, ht[key].ToString() );
			}
 
		}		
	}
	}

	
	/// <summary>
	/// Writes two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF". Null gives an empty
	/// string.
	/// </summary>
	public static string BytesToHexString( byte[] bytes )
	{
		string retStr = string.Empty;
		if( bytes == null )
		{
			return string.Empty;
		}
		
		for( int i = 0; i < bytes.Length; ++i )
		{
			retStr += bytes[i].ToString("X2");
		}
		
		return retStr;
	}	
	
	/// <summary>
	/// Maps each byte to the char with the same code (0–255) without any multi-byte decoding, so
	/// the length is unchanged.
	/// </summary>
	public static string BytesToChatArray( byte[] bytes )
	{
		if( bytes == null )
		{
			return string.Empty;
		}
		
		char[] retStr = new char[bytes.Length];
		for( int i = 0; i < bytes.Length; ++i )
		{
			retStr[i] = Convert.ToChar(bytes[i]);
		}
		
		return new string(retStr);
	}
	
	/// <summary>
	/// The suffix is chosen by digit count. "123456" becomes 12345 after integer division by 10,
	/// then 123.45, giving "123.45K". "12345678" drops four digits to 1234, giving "123.4L".
	/// "1234567890" drops four digits to 123456, then 12345 and 123.45, giving "123.45C". Five
	/// digits or fewer get group separators, so "12345" gives "12,345" under the current culture.
	/// </summary>
	public static string formatLongNumberLooksBeautiful(string longnumber, int lenghLimit = 0)
	{
		string retstring = string.Empty;
		if(longnumber.Length > 9)
		{	
			retstring = longnumber.Substring(0, longnumber.Length - 4);
			retstring = (int.Parse(retstring)/10/100f).ToString();
			retstring = cutS(retstring, lenghLimit);
			retstring += "C";
		}
		else if(longnumber.Length > 7)
		{
			retstring = longnumber.Substring(0, longnumber.Length - 4);
			retstring = (int.Parse(retstring)/10f).ToString();
			retstring = cutS(retstring, lenghLimit);
			retstring += "L";
		}
		else if(longnumber.Length > 5)
		{
			retstring = (int.Parse(longnumber)/10/100f).ToString();
			retstring = cutS(retstring, lenghLimit);
			retstring += "K";
		}
		else
		{
			retstring += long.Parse(longnumber).ToString("#,##0");	
		}
		return retstring;
	}
	
	/// <summary>
	/// lengthLimit counts characters other than the decimal point, and 0 disables trimming. With
	/// "123.45", a limit of 4 gives "123.4" and a limit of 3 gives "123". A fraction that trims to
	/// all zeros is dropped entirely.
	/// </summary>
	static string cutS(string s, int lengthLimit)
	{
		if(lengthLimit != 0 && s.Length > lengthLimit && s.IndexOf(".") > 0)
		{
			string[] ss = s.Split('.');
			string dotleft = ss[1];	
			int leftindex = s.Length - lengthLimit - 1;
			if(leftindex >= dotleft.Length)
			{
				return ss[0];
			}
			dotleft = dotleft.Substring(0,dotleft.Length - leftindex);
			if(int.Parse(dotleft) == 0)
			{
				return ss[0];
			}
			s = ss[0] + "." + dotleft;
		}
		return s;
	}
	
	/// <summary>
	/// Values under 1000 are returned as plain digits. Larger values are split into
	/// hundred-million, ten-thousand and thousand parts, each followed by its localized suffix. The
	/// thousand part is an integer division, so hundreds are dropped. For example, 123456789 gives
	/// 1, 2345 and 6 with their suffixes, and 1500 gives 1 and the thousand suffix.
	/// </summary>
	public static string NormalizeGoldStr(long golds)
	{
		if(golds < 1000){ return golds.ToString(); }
		string theGold = string.Empty;
		string wan = string.Empty;
		string yi = string.Empty;
		int wanV = 10000;
		int qianV = 1000;
		int yiV = 10000 * 10000;
		if(golds >= yiV)
		{
			yi = ((golds - golds % yiV) / yiV) + Localization.Get("hundred_million");
		}
		
		golds %= yiV;
		if(golds >= wanV)
		{
			wan = ((golds - golds % wanV) / wanV) + Localization.Get("ten_thousand");
			
		}
		
		golds %= wanV;
		float qian = golds / qianV;
		if(qian > 0)
		{
			theGold = qian.ToString() + Localization.Get("thousand");
		}
		
		return yi + wan + theGold;
	}	
	
	/// <summary>
	/// Seconds are multiplied by 10,000,000 because a TimeSpan tick is 100 nanoseconds. The total
	/// is added to the local epoch and printed as year-month-day, so 86400 is one day after the
	/// epoch.
	/// </summary>
	public static string NormalizeTimpStamp(long timpStamp)
	{
		long lTime = timpStamp * 10000000;
        System.TimeSpan toNow = new System.TimeSpan(lTime);
        return dtStart.Add(toNow).ToString("yyyy-MM-dd");
	}
	
	/// <summary>
	/// Returns the existing component or adds one. Outside play mode nothing is added, so a missing
	/// component returns null.
	/// </summary>
	public static T GetAddComponentExt<T> (GameObject gObj) where T : Component
	{
		T comp = gObj.GetComponent<T>();
		if (comp == null && Application.isPlaying)
		{
			comp = gObj.AddComponent<T>();
		}
		
		return comp;
	}

	/// <summary>
	/// Eular angle to axis angle for estimate bone
	/// </summary>
	/// this is for estimate bone
	/// <param name="angle">Angle.</param>
	/// <param name="axis">Axis.</param>
	/// <returns>quaternion</returns>
	public static Quaternion QuatFromAngleAxis( float angle, Vector3 axis )
	{
		// angle is in radians because Mathf.Sin and Mathf.Cos take radians. The result is
		// (axis·sin(a/2), cos(a/2)) with the axis normalized, so π about the Y axis gives (0, 1,
		// 0, 0).
		Quaternion result = new Quaternion();
		float directionX, directionY ,directionZ;

		CalDirectionVector(axis, out directionX, out directionY, out directionZ);	

		float sinA = Mathf.Sin( angle / 2.0f );

		result.Set( 
			        directionX * sinA, 
		            directionY * sinA,
		            directionZ * sinA, 
		            Mathf.Cos( angle / 2.0f ) 
		          );

		return result;
	}

	/// <summary>
	/// The dot products with the unit axes are just the x, y and z of the normalized vector. A
	/// zero-length vector normalizes to zero, so all three come out 0.
	/// </summary>
	public static void CalDirectionVector( Vector3 vec, out float directionX, out float directionY, out float directionZ )
	{
		Vector3 norma = vec.normalized;
		directionX = Vector3.Dot(norma, X_AXIS);
		directionY = Vector3.Dot(norma, Y_AXIS);
		directionZ = Vector3.Dot(norma, Z_AXIS);
	}

	/// <summary>
	/// Moves the by. 
	/// </summary>
	/// this is for estimate bone
	/// <params name="target">Target.</params>
	/// <params name="direction">Direction.</params>
	/// <params name="offset">Offset.</params>
	public static Vector3 MoveBy( Transform target, Vector3 direction, float offset )
	{
		// Writes the moved position back to the transform and also returns it.
		return target.localPosition = MoveBy(target.localPosition, direction, offset);
	} 

	/// <summary>
	/// Moves the by.
	/// </summary>
	/// this is for estimate bone
	/// <param name="target">Target.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="offset">Offset.</param>
	/// <returns>vector3</returns>
	public static Vector3 MoveBy( Vector3 target, Vector3 direction, float offset )
	{
		Assertor.Assert( true );
		// Moves offset units along the normalized direction, and a negative offset moves the
		// opposite way. A zero direction normalizes to zero, so the position is unchanged.
		Vector3 destPos = target + offset * Vector3.Normalize( direction );

		return destPos;
	}

	//this is for estimate bone
	public static void MoveTo( Transform target, Vector3 destPos )
	{
		target.localPosition = destPos;
	}

	/// <summary>
	/// Angle the specified fromDirection and toDirection.
	/// </summary>
	/// this is for calculatiing holding item
	/// <param name="fromDirection">From direction.</param>
	/// <param name="toDirection">To direction.</param>
	/// <returns>the signed angle from fromDirection to toDirection.</returns>
	public static float Angle( Vector3 fromDirection, Vector3 toDirection )
	{
		// Vector3.Angle gives an unsigned angle in degrees from 0 to 180. Its sign here comes from
		// the z of the cross product, so the result runs from -180 to 180. From (1,0,0) to (0,1,0)
		// gives +90, and the reverse gives -90.
		fromDirection = Vector3.Normalize(fromDirection);
		toDirection = Vector3.Normalize(toDirection);

		int flag = ( Vector3.Cross(fromDirection, toDirection).z < 0 ? -1 : 1 );
		return flag * Vector3.Angle(fromDirection, toDirection);
	}
	
	
	public static void SetAlpha( GameObject gObj, float alpha)
	{
		// alpha is clamped to 0–1 first. The object's own UIRect is preferred, then the first one
		// in its children, and nothing changes if neither exists.
		alpha = Mathf.Clamp01(alpha);
		UIRect uiRect = gObj.GetComponent<UIRect>();
		if( uiRect == null )
		{
			uiRect = gObj.GetComponentInChildren<UIRect>();
		}
		
		if( uiRect != null )
		{
			uiRect.alpha = alpha;
		}
	}
	
	/// <summary>
	/// The URL comes from the user name and is fetched as an image. onGetTexture is called only
	/// when a Texture arrives; a null or non-texture reply is logged and the callback is not
	/// called.
	/// </summary>
	public static void GetAvatarByName( string username, TextureDelegate onGetTexture, bool needCache = false)
	{
		string url = GameConfigs.GetAvatarByUserName( username );
		Debug.LogError("_______________$$$$$$______:" + url);
		
		GameUtils.ExecQuery( url, 
			(object data)	
				=>
			 {
					if( data == null )
					{
						Log.Error("Can not get Avatar");
						return;
					}
			 
					Texture texture = data as Texture;
					if( texture == null )
					{
						Log.Error("Can not get Avatar");
						return;
					}
					
					if( onGetTexture != null )
					{
						onGetTexture( texture );
					}
					return;
				
			 }, BGHttpRequest.RequestType.IMAGE, needCache );
	}
	/// <summary>
	/// The elements of first come before those of second, and the inputs are left unchanged. A null
	/// argument throws when its Length is read.
	/// </summary>
	public static T[] MergeArray<T>(T[] first, T[] second)
	{
	    T[] ret = new T[first.Length + second.Length];
	    first.CopyTo(ret, 0);
	    second.CopyTo(ret, first.Length);
	    return ret;
	}
	
	/// <summary>
	/// Splits seconds into hours, minutes and seconds. Only seconds get zero padding and hours are
	/// not capped, so 3725 gives "1:2:05".
	/// </summary>
	public static string timeShow (long downTime)
	{
		int hour = (int)(downTime/3600);
		int min = (int)((downTime%3600)/60);
		int second = (int)((downTime%3600)%60);
		string timeShow;
		if(second < 10){
			timeShow = hour.ToString()+":"+min.ToString()+":0"+second.ToString();
		}else{
			timeShow = hour.ToString()+":"+min.ToString()+":"+second.ToString();
		}
		return timeShow;
	}
}
