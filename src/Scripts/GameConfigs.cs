/*
 * Holds static game configuration: identifiers, server and CDN base URLs with built-in defaults,
 * endpoint URLs composed from the HTTP base, and player settings persisted in PlayerPrefs. The
 * base URL getters write their defaults back into Configs fields when those are null or empty, so
 * every derived endpoint reflects whatever base was set or defaulted last. The call and fold
 * gesture setters also re-register the in-game screen's touch events when switched on during a
 * game.
 */
using UnityEngine;


using System.Text;

public class GameConfigs : Configs
{
    public const string SHOP_URL = "/mobile/shop.php";
	public static int game_id = 19;
	public static string version = "1.2.0";
	public static int is_ver = 0;
	public static string bunldid = "com.example.teenpattipro";
	public static int sDebugLevel = 1;
	public static string sRateUrl = string.Empty;

	private static string mChannel;
	private static string _language = null;

	public static Vector2 sScreenSize = new Vector2 (1136, 640);

	/// <summary>
	/// Read from Localization on first access and cached; a null or empty result is read again on
	/// the next access.
	/// </summary>
	public static string sLanguage {
		get {
			if (string.IsNullOrEmpty (_language)) {
                _language = Localization.language;
			}
			return _language;
		}
	}

	/// <summary>
	/// Fills Configs.sHttpServerUrl with a default on first read if unset, logging it as an error;
	/// the setter replaces the base used by every endpoint getter below.
	/// </summary>
	public static string sgHttpServerUrl {
		get {
			if (string.IsNullOrEmpty (Configs.sHttpServerUrl)) {
				Configs.sHttpServerUrl = "http://tp.game-server.example";
                Debug.LogError("_____@#:" + Configs.sHttpServerUrl);
			}
			return Configs.sHttpServerUrl;
		} set {
			Configs.sHttpServerUrl = value;
		}
	}

	public static string sgCdnServerUrl {
		get {
			if (string.IsNullOrEmpty (Configs.sCdnServer)) {
				Configs.sCdnServer = "http://cdn.game-assets.example/bj";
			}
			return Configs.sCdnServer;
		} set {
			Configs.sCdnServer = value;
		}
	}

	/// <summary>
	/// Rebuilt on every read, so a later change to the base URL is picked up; the result is the
	/// base, a slash and the script path.
	/// </summary>
	public static string sgServerRequestUrl {
		get {
		    return new StringBuilder().Append(sgHttpServerUrl).Append("/").Append("request.php").ToString();
		}
	}

	public static string sgServerFriendsUrl {
		get {
			return new StringBuilder().Append(sgHttpServerUrl).Append("/").Append("main/friendlist.php").ToString();
		}
	}

	public static string sgServerAvatarUrl {
		get {
			return new StringBuilder().Append(sgHttpServerUrl).Append("/").Append("main/avataragent.php").ToString();
		}
	}

	public static string sgServerDailyUrl {
		get {
			return new StringBuilder().Append(sgHttpServerUrl).Append("/").Append("main/daily.php").ToString();
		}
	}

    public static string sgGardeVioUrl { get { return "http://www.game-portal.example"; } }

	public class GameSetting {
		public GameSetting(){}

		/// <summary>
		/// Stored as 0 or 1 under a PlayerPrefs key and off by default; switching it on during a
		/// game re-registers the in-game screen's touch events, while switching it off does not.
		/// </summary>
		public static bool GestureCall
		{
			get {
				return (PlayerPrefs.GetInt("up_swipe_to_call",0) == 1);
			}
			set {
				PlayerPrefs.SetInt ("up_swipe_to_call", value ? 1 : 0);
                if (value && GameApplication.IsInGame)
                {
                    GameApplication.sInGameScreen.RegisterTouchEvent();
                }
			}
		}

		public static bool GestureFold
		{
			get {
			    return (PlayerPrefs.GetInt("down_swipe_to_fold",0) == 1);
			}
			set {
				PlayerPrefs.SetInt ("down_swipe_to_fold", value ? 1 : 0);
                if (value && GameApplication.IsInGame)
                {
                    GameApplication.sInGameScreen.RegisterTouchEvent();
                }
			}
		}

		/// <summary>
		/// Unlike the call and fold gestures, changing this only persists the flag and re-registers
		/// nothing.
		/// </summary>
		public static bool GestureCheck
		{
			get {
                return (PlayerPrefs.GetInt("double_click_to_check",0) == 1);
			}
			set {
				PlayerPrefs.SetInt ("double_click_to_check", value ? 1 : 0);
			}
		}

		public static bool GestureComp
		{
			get {
				return (PlayerPrefs.GetInt("double_click_to_comp",0) == 1);
			}
			set {
				PlayerPrefs.SetInt ("double_click_to_comp", value ? 1 : 0);
			}
		}

		/// <summary>
		/// Defaults to on when the key has never been saved.
		/// </summary>
		public static bool MusicOn
		{
			get {
				return (PlayerPrefs.GetInt("setting_music",1) == 1);
			}
			set {
		        PlayerPrefs.SetInt("setting_music", value ? 1 : 0);
			}
		}
			
		public static float AudioEffectVolumn {
			get {
				return PlayerPrefs.GetFloat("audio_effect_volumn",1.0f);
			}
			set {
				PlayerPrefs.SetFloat("audio_effect_volumn", value);
			}
		}

		/// <summary>
		/// The setter pushes the value to the audio controller before persisting it, whereas
		/// AudioEffectVolumn only persists.
		/// </summary>
		public static float  MusicVolumn
		{
			get {
				return PlayerPrefs.GetFloat("music_volumn",1.0f);
			}
			set {
				GameApplication.AudioController.Volumn = value;
				PlayerPrefs.SetFloat("music_volumn", value);
			}
		}

        public static bool EnableTouchEffect
        {
            get
            {
                return (PlayerPrefs.GetInt("enable_touch_effect",1) == 1);
            }
            set
            {
                PlayerPrefs.SetInt("enable_touch_effect",value?1:0);
            }
        }
		
	}

	public class CacheType {
		public const string CACHE_LABA = "laba";
	}

	/// <summary>
	/// Appends the cache key and the cached session as query parameters to the request endpoint,
	/// concatenated as given.
	/// </summary>
	public static string GetClearCacheUrl (string cacheType)
	{
		return sgServerRequestUrl + "?ac=del_mem&key=" + cacheType + "&sk=" + PlayerManager.cachedSession;
	}

	public static string GetAvatarByUserName (string username)
	{
		return sgServerAvatarUrl + "?id=" + username;
	}

	/// <summary>
	/// Width and height come from sScreenSize, truncated to int, so the defaults give 1136 by 640.
	/// </summary>
	public static int ConfigedWidth()
	{
		return (int)sScreenSize.x;
	}

	public static int ConfigedHeight()
	{
		return (int)sScreenSize.y;
	}

	/// <summary>
	/// Falls back to a fixed channel name whenever mChannel is null or empty.
	/// </summary>
	public static string channel {
		get {
			if (string.IsNullOrEmpty(mChannel)) {
				mChannel = "appstore";
			}
			return mChannel;
		}set {
		}
	}

	public static bool IsDebugMode ()
	{
		return false;
	}
}
