/*
 * Names the string keys used to read and write login, common response, product list, payment,
 * share and push-registration fields. It also declares the callback interfaces that HTTP requests
 * and sockets report through, and the enums for socket state, platform and share target. Shared
 * delegate shapes for passing data, flags, numbers, objects or no arguments are defined here too.
 * The key holders are structs with only const members, so they carry no instance data and are read
 * as LoginDataKey.token or PayType.PAY_TYPE_ALIPAY.
 */
using UnityEngine;

public struct LoginDataKey
{
	public const string status = "status";
	public const string data = "data";
	public const string error = "error";
	public const string token = "token";
	public const string user_id = "user_id";
	public const string user_name = "user_name";
	public const string platform = "platform";
	public const string expire_at = "expire_at";
}

/// <summary>
/// STATUS, DATA and ERROR hold the same strings as LoginDataKey.status, data and error, so either
/// set reads the same field.
/// </summary>
public struct CommonKey
{
	public const string STATUS = "status";
	public const string DATA = "data";
	public const string ERROR = "error";
	public const string EXTRA_DATA = "extra_data";
}

public struct ProListDataKey
{
	public const string REQUEST_URL = "request_url";
	public const string CALLBACK_URL = "callback_url";
	public const string ITEMS = "items";
	public const string ITEM_PAYID = "payid";
	public const string ITEM_PRICE = "price";
	public const string ITEM_ICON = "icon";
	public const string ITEM_PAYCODE = "paycode";
	public const string ITEM_NAME = "name";
	public const string ITEM_DESC = "description";
	public const string ITEM_EXTRA = "extra";
}

public struct PayDataKey
{
	public const string PRODUCT_NAME = "product_name";
	public const string PRODUCT_ID = "product_id";
	public const string PRODUCT_ICON = "product_icon";
	public const string PRICE = "price";
	public const string NOTIFY_URI = "notify_uri";
	public const string CONFRIM_URI = "confirm_uri";
	public const string APP_USER_ID = "app_user_id";
	public const string APP_USER_NAME = "app_user_name";
	public const string PLATFORM_USER_ID = "pf_user_id";
	public const string PLATFORM_USER_NAME = "pf_user_name";
	public const string PLATFORM = "platform";
	public const string DESCRIPTION = "description";
	public const string ORDER_ID = "order_id";
	public const string EXCHAGE_RATE = "exchange_rate";
	public const string EXTRA_DATA = "extra_data";
	public const string PAY_CODE = "pay_code";
	public const string PAY_TYPE = "pay_type";
	public const string MESSAGE = "msg";
	public const string MSG_EMAIL_FOR_GOODS = "email_for_goods";
}

/// <summary>
/// KEY_FOR_PAY_TYPE holds the same string as PayDataKey.PAY_TYPE. The PAY_TYPE_* constants are the
/// values that key can take.
/// </summary>
public struct PayType
{
	public const string KEY_FOR_PAY_TYPE = "pay_type";
	
	public const string PAY_TYPE_CHINA_MM = "pt_china_mm";
	public const string PAY_TYPE_CHINA_UNICOM = "pt_china_unicom";
	public const string PAY_TYPE_CHINA_TELECOM = "pt_china_teltcom";
	public const string PAY_TYPE_ALIPAY = "pt_alipay";
	public const string PAY_TYPE_UNKNOW = "pt_unknow";
}

public struct ShareDataKey
{
	public const string SHARE_TYPE = "share_type";
	public const string SHARE_TITLE = "share_title";
	public const string SHARE_SUMMARY = "share_summary";
	public const string SHARE_TARGET_URL = "target_url";
	public const string SHARE_IMAGE_URL = "image_url";
}

public struct JPushDataKey
{
	public const string USER_ID = "user_id";
	public const string LANGUAGE = "language";
	public const string PLATFORM = "platform";
	public const string VERSION = "version";
}

////// convenient delegate type for anoymous delegate function
public delegate void HttpRequestCallBack(object data);

/// <summary>
/// Every callback carries the requestTag, so one implementer serving several requests can match
/// each result to its request. Text replies arrive through requestSuccessed and image replies
/// through requestSuccessedTexture.
/// </summary>
public interface BGIRequestResult
{
	void requestSuccessed(string responeStr, int requestTag);
	
	void requestSuccessedTexture(UnityEngine.Texture texture, int requestTag);
	
	void requestFail(int requestTag);
}

/// <summary>
/// Receives raw bytes as they arrive and the connect, disconnect and connect-failure events.
/// </summary>
public interface BGISocket
{
	void receiveData(byte[] receiveData);
	
	void socketConnected();
	
	void scoketDiconnected();
	
	void socketConnectFail();
}

/// <summary>
/// idle is 0, so an unassigned field of this type starts as idle.
/// </summary>
public enum BGSocketState
{
	idle = 0,
	connected,
	received,
	disconnected,
	pleaseDisconnect,
	connectFail,
}

/// <summary>
/// Every value is numbered explicitly, so reordering members keeps each number. PLATFORM_UNDEFINE
/// is 0, the default of an unset field.
/// </summary>
public enum PlatformType
{
	PLATFORM_UNDEFINE = 0,
	PLATFORM_GOOGLE = 1,
	PLATFORM_BAIDU = 2,
	PLATFORM_91_GAME = 3,
	PLATFORM_ANDROID_MK = 4,
	PLATFORM_QIHOO_360 = 5,
	PLATFORM_TENCENT = 6,
	PLATFORM_CHINA_MM = 7,
	PLATFORM_MMY = 8,
	PLATFORM_ANZHI = 9,
	PLATFORM_YINGYH = 10,
	PLATFORM_JIFENG = 11,
	PLATFORM_MEIZU = 12,
	PLATFORM_DANGLE = 13,
	PLATFORM_PP = 14,
	PLATFORM_VIVO = 15,
	PLATFORM_OPPO = 16,
	PLATFORM_YIYH = 17,
	PLATFORM_APP_STORE = 18,
}

/// <summary>
/// Numbered explicitly like PlatformType. SHARE_UNDEFINE is 0 and is the default of an unset field.
/// </summary>
public enum ShareType
{
	SHARE_UNDEFINE = 0,
	SHARE_TO_FACEBOOK = 1,
	SHARE_TO_QQ = 2,
	SHARE_TO_QZONE = 3,
	SHARE_TO_WECHAT = 4,
	SHARE_TO_WECHAT_TIMELINE = 5,
	SHARE_TO_MAIL = 6,
	SHARE_TO_CONTACTS = 7,
}

public delegate void ObjectDelegate( object data );

public delegate void BoolDelegate( bool data );

public delegate void IntDelegate( int data );

public delegate void VoidDelegateExt( GameObject gObj );

public delegate void VoidDelegate();

/// <summary>
/// Takes its inputs as one object array; the caller and callee must agree on order and types.
/// </summary>
public delegate void WorkRunnable( object[] args );
