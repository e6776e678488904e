/*
 * Bridges the game to platform SDKs and the game's HTTP server for login, product lists and
 * payments. Each public call stores the platform type and the caller's callbacks in fields, then
 * either calls ExternalInterface or sends an HTTP request tagged with a TAG value. Results come
 * back through requestSuccessed and requestFail, which switch on that tag, or through the OnPF
 * methods. The callbacks live in single fields on one shared instance, so a new operation replaces
 * those of one still pending. Created orders are remembered by id, so a later payment check can
 * reach the callback that was current when the order was made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Passes itself to BGHttpRequest.newRequest as the receiver of results, so HTTP answers arrive in
/// requestSuccessed and requestFail.
/// </summary>
public class PlatformTools : BGIRequestResult
{
    /// <summary>
    /// The outer list holds one inner list per category, in the order pay, star, diamond, props. An
    /// inner list is null when its category is missing or empty.
    /// </summary>
    public delegate void PFGetProductListCallback( PlatformType type, List<List<PayItem>> data ) ;
    public delegate void PFOperationCallback( PlatformType type, string data ) ;

    public const string LOG_TAG = "PlatformTools => ";
    
    private const string SERVER_URL_FOR_DEBUG = "http://debug-server.example/";
    
    /// <summary>
    /// Base address for login and product list requests, read from GameConfigs when the instance is
    /// constructed.
    /// </summary>
    public string SERVER_URL = GameConfigs.sgHttpServerUrl;
    private string LOGIN_PAGE_URL = "/request.php";
    private string PRODUCT_LIST_URL = "/request.php";
    
    public const bool IS_UNITY_DEBUG = false;
    
    private PayInfo mPayInfo ;
    private PlatformType mPlatformType ;
    
    /// <summary>
    /// Finish callback for the current login or payment. Apart from normal results, it gets null
    /// for a rejected order and an empty string for a failed request.
    /// </summary>
    private PFOperationCallback mOnFinishCb;
    private PFGetProductListCallback mGetProListCb;
    /// <summary>
    /// Progress callback shared by login, product list and payment calls; the most recent call
    /// replaces it.
    /// </summary>
    private PFOperationCallback mOnProgressCb;
    /// <summary>
    /// Payment-check callback of the current payment. It is copied into mUnderCheckOrders once the
    /// server returns an order id.
    /// </summary>
    private PFOperationCallback mCurCheckOrderCb;
    /// <summary>
    /// Maps a server order id to the check callback that was current when that order was created.
    /// It is created on the first successful order.
    /// </summary>
    private Dictionary<string, Delegate> mUnderCheckOrders;
    /// <summary>
    /// Set when postGenerateOrder shows the Android progress view, so the order response knows to
    /// dismiss it.
    /// </summary>
    private bool mbShowProgress;
    private PayItem mNewbieSpecialProduct;
    
    private string request_url, callback_url, confirm_url;

    /// <summary>
    /// Tags passed to BGHttpRequest and mapped back in the response handlers. UNDEFINE stands for
    /// any tag value outside the first three.
    /// </summary>
    private enum TAG
    {
        HTTP_LOGIN_CHECK = 0,
        POST_GEN_ORDER   = 1,
        GET_PRODUCT_LIST = 2,
        UNDEFINE
    }

    #region Singleton
    private static PlatformTools mInstance = null ;
    /// <summary>
    /// The instance is created on first access.
    /// </summary>
    public static PlatformTools instance
    {
        get
        {
            if ( mInstance == null )
            {
                mInstance = new PlatformTools() ;
            }
            return mInstance ;
        }
    }
    #endregion
    
    #region Login logic
    /// <summary>
    /// Only stores the callbacks and calls the SDK. mOnProgressCb fires after OnPFLoginCallback
    /// forwards the SDK data to the server, and mOnFinishCb fires when the server answers.
    /// </summary>
    public void IssuePlatformLogin( PlatformType type, PFOperationCallback onLoginProgressCb, PFOperationCallback onLoginFinishCb )
    {
        Debuger.log( "PlatformTools => IssuePlatformLogin() :" + type );
        mPlatformType = type;
        mOnProgressCb = onLoginProgressCb;
        mOnFinishCb = onLoginFinishCb;

		ExternalInterface.PlacePlatformLogin( type );
	}
	
	public void IssuePlatformLogout( PlatformType type, PFOperationCallback onLogoutFinishCb = null )
	{
		mPlatformType = type;
        ExternalInterface.PlatcePlatformLogout( type );
    }
	
	public void OnPFLoginCallback( string data )
	{
		Debuger.log( "PlatformTools => OnAndroidLoginFinished :" + data );
		// Empty input, or JSON that is not an object, is dropped after logging, and no callback
		// fires.
		if( data == null || data == string.Empty )
		{
    		Debuger.log( "PlatformTools => data is empty, can not process http login.");
		    return;
		}
		var hash = MiniJSON.jsonDecode( data ) as Hashtable;
		if( hash == null )
		{
		    return;
		}
		OnPFLoginCallback( hash );
	}
	
    public void OnPFLoginCallback( Hashtable data )
    {
        Debuger.log( "PlatformTools => OnLoginFinished :" + data );
        if( data == null || data.Count <= 0 )
        {
            Debuger.log( "PlatformTools => data is empty, can not process http login.");
            return;
        }
		// A status of 0 means the SDK login failed: the error is only logged and no callback runs.
		// Any other value forwards the inner data object to the HTTP login.
		string status = GetJsonValueSafely (data, "status");
		if (int.Parse(status) == 0) 
		{
			Hashtable fail = data ["data"] as Hashtable;
			var error = fail["error"].ToString();
			Debuger.log ("PlatformTools => OnLoginCompleted : " + error);

		} else {
			InternalHttpLogin( data["data"] as Hashtable );
		}
    }
	
    private void InternalHttpLogin( Hashtable dataHash )
    {
        if( dataHash == null || dataHash.Count == 0 )
        {
            Debuger.log( "PlatformTools => data is empty, can not process http login.");
            return;
        }

		// Missing keys become empty strings, so the server request is still sent, with blank
		// fields.
		string token = dataHash.ContainsKey("token") ? dataHash["token"].ToString() : string.Empty;
		string userId = dataHash.ContainsKey("user_id") ? dataHash["user_id"].ToString() : string.Empty;
		string username = dataHash.ContainsKey("user_name") ? dataHash["user_name"].ToString() : string.Empty;
		string platform = dataHash.ContainsKey("platform") ? dataHash["platform"].ToString() : string.Empty;

        PlaceHttpLogin( userId, username, token, platform );

        // Progress is reported once the HTTP request has been issued, not when it completes.
        if( mOnProgressCb != null )
        {
            mOnProgressCb( mPlatformType, null ) ;
        }
    }

    #endregion
    
    #region Http interact
    
    private int PlaceHttpLogin( string userId, string username, string token, string platform )
    {
        // A platform string equal to the normalized Google name is sent to the separate facebook
        // endpoint instead of LOGIN_PAGE_URL.
        if( platform == PlatformExtension.NormalizePlatform(PlatformType.PLATFORM_GOOGLE) )
        {
            return PlaceFacebookHttpLogin( userId, username, token, platform );
        }

		StringBuilder uriBuilder = new StringBuilder();

		uriBuilder.Append( SERVER_URL );
		uriBuilder.Append( LOGIN_PAGE_URL ).Append("?");

		// DataUtil.Hash takes alternating key and value arguments. StringTools.EncryptLoginVars
		// turns the whole table into the query string, which is appended after the '?'.
		Hashtable hash = DataUtil.Hash(
			"device_id", BGTools.GetDeviceID(),
			"device_name", BGTools.GetDeviceName(),
			"mac", BGTools.GetMacAddress(),
			"user_id", userId,
			"avatar", string.Empty,
			"user_name", username,
			"token", token,
			"platform", platform,
			"bundleid", Configs.bundleid,
			"version", Configs.version,
			"gss",GameConfigs.game_id.ToString(),
			         "f",BGTools.GetDeviceLoginModel(),
			"extra", string.Empty
		);
		
		String loginVars = StringTools.EncryptLoginVars(hash);
		
        uriBuilder.Append(loginVars);//GET

        Debuger.log("PlaceHttpLogin => request uri:" + uriBuilder);

        // The HTTP_LOGIN_CHECK tag routes the answer to the login branch of requestSuccessed. The
        // method returns whatever newRequest returns.
        return BGHttpRequest.newRequest( this, uriBuilder.ToString(), 
        	(int)TAG.HTTP_LOGIN_CHECK, BGHttpRequest.RequestType.TEXT, true, 20, true );
    }

    private int PlaceFacebookHttpLogin( string userId, string username, string token, string platform )
    {
        Debuger.log( "PlatformTools => PlaceFacebookHttpLogin()");

        var deviceToken = BGTools.GetToken();

        var device = BGTools.GetDeviceModel();
        var deviceId = BGTools.GetDeviceID();
        var deviceName = BGTools.GetDeviceName();

        // The device id fills both pid and duid. Only the device name is URL-escaped here; the
        // other values go to EncryptLoginVars unchanged.
        var loginParams = DataUtil.Hash( 
                "device", device,
                "pid", deviceId,
                "duid", deviceId,
                "bundleid", Configs.bundleid,
                "ver", Configs.version,
                "access_token", token,
                "devicetoken", deviceToken,
                "gss", GameConfigs.game_id,
                "type", platform,
                "name", UnityEngine.WWW.EscapeURL(deviceName),
	        	"f",BGTools.GetDeviceLoginModel(),
                "platform", "facebook",
                "lang", "en_US");
        String loginVars = StringTools.EncryptLoginVars( loginParams );

        // Uses GameConfigs.sgHttpServerUrl directly rather than the SERVER_URL field, so changing
        // SERVER_URL on the instance does not affect this path.
        var uri = GameConfigs.sgHttpServerUrl + "/facebook/mobile.php?" + loginVars;
        Debuger.log("PlaceHttpLogin => request uri:" + uri);

        return BGHttpRequest.newRequest( this, uri.ToString(), 
            (int)TAG.HTTP_LOGIN_CHECK, BGHttpRequest.RequestType.TEXT, true, 20, true );
    }

    public void GetProductList( PlatformType type, PFOperationCallback onProgressCb, PFGetProductListCallback onFinishCb )
    {
        Debuger.log("PlatformTools => IssueGetProductList => " + PlatformExtension.NormalizePlatform(type) );
        
        // An undefined platform returns before any callback is stored or any request is sent.
        if( type == PlatformType.PLATFORM_UNDEFINE ) 
        {
            return;
        }

        mGetProListCb = onFinishCb;
        mOnProgressCb = onProgressCb;
        mPlatformType = type;
        // The cached player session goes in the sk parameter. The device value is always android,
        // whatever the type.
        String url = SERVER_URL + PRODUCT_LIST_URL + "?ac=getProductList&device=android&sk=" + PlayerManager.cachedSession;
        UnityEngine.Debug.LogError("+++++++_商品列表地址___@:" + SERVER_URL + PRODUCT_LIST_URL);
        BGHttpRequest.newRequest( this, url, (int)TAG.GET_PRODUCT_LIST, BGHttpRequest.RequestType.TEXT, true, 20, true );
        Log.Debug("Get Product List:" + SERVER_URL + PRODUCT_LIST_URL);

        // The argument is checked but the field is called; both hold the same delegate at this
        // point.
        if( onProgressCb != null )
        {
            mOnProgressCb( type, null );
        }
    }

    private void ParseProductList( string respStr )
    {
        Assertor.Assert( respStr != null );

        Hashtable respTable = MiniJSON.jsonDecode( respStr ) as Hashtable;

        // Four category lists are built in a fixed order: pay, star, diamond and props, tagged as
        // jetton, star, VIP card and prop.
        List<List<PayItem>> items = new List<List<PayItem>>();

        ArrayList catePay = null; ;
        catePay = GameUtils.GetJsonValueSafely( respTable, "pay" ) as ArrayList;
        items.Add( ParseItemList( PayItem.ProductCategory.PRO_JETTON, catePay ) );

        ArrayList cateStar = null; ;
        cateStar = GameUtils.GetJsonValueSafely( respTable, "star" ) as ArrayList;
        items.Add( ParseItemList( PayItem.ProductCategory.PRO_STAR, cateStar ) );

        ArrayList cateDiamond = null; ;
        cateDiamond = GameUtils.GetJsonValueSafely( respTable, "diamond" ) as ArrayList;
        items.Add( ParseItemList( PayItem.ProductCategory.PRO_VIP_CARD, cateDiamond ) );

        ArrayList cateProps = null; ;
        cateProps = GameUtils.GetJsonValueSafely( respTable, "props" ) as ArrayList;
        items.Add( ParseItemList( PayItem.ProductCategory.PRO_PROP, cateProps ) );


        // For Google, the list is delivered only after the native call answers. Its inventory data
        // is logged, not merged, so the callback still gets the server's items.
        if (mPlatformType == PlatformType.PLATFORM_GOOGLE)
        {
            var code = 1010;
            ExternalInterface.ExternalInterfaceCallback callback = delegate(string goodsData)
            {
                Debuger.log("PlatformTools => Check google inventory finished:" + goodsData);

                if (mGetProListCb != null)
                {
                    mGetProListCb(mPlatformType, items);
                }
            };

            var jsonobj = new Hashtable();
            jsonobj.Add("goods", respTable);
            ExternalInterface.callExtern( code, callback, jsonobj.toJson() );
        }
        else if( mGetProListCb != null )
        {
            mGetProListCb( mPlatformType, items );
        }
    }
    
    /// <summary>
    /// Returns null instead of an empty list for a missing or empty category. Each element's fields
    /// are flattened into a PayItem, which serves as the Hashtable destination, and the result is
    /// sorted by price.
    /// </summary>
    private List<PayItem> ParseItemList( PayItem.ProductCategory category, ArrayList data )
    {
        if( data == null || data.Count <= 0 )
        {
            return null;
        }
        else
        {
            List<PayItem> items = new List<PayItem>();
            foreach( object obj in data )
            {
            	Hashtable tb = obj as Hashtable;
                
                PayItem item = new PayItem();
                ExtractJsonToTable( tb, item );
                item.category = category;
                
                items.Add( item );
            }
            
            items.Sort( new PayItemComparer() );
            return items;
        }
    }

    private class PayItemComparer : IComparer<PayItem>
    {
        /// <summary>
        /// Compares prices parsed as floats, so "0.99" sorts before "4.99" and the list ends up in
        /// ascending price order.
        /// </summary>
        int IComparer<PayItem>.Compare( PayItem x, PayItem y )
        {
            float a = float.Parse( x.price );
            float b = float.Parse( y.price );
            if( a > b )
            {
                return 1;
            }
            else if( a == b ){
                return 0;
            }else
            {
                return -1;
            }
        }
    }

    /// <summary>
    /// Flattens nested JSON into one flat table. Nested objects and arrays of objects are merged
    /// recursively, and only leaf values are added under their own key. For example,
    /// {"id":1,"info":{"price":"0.99"}} yields id and price at the top level. Hashtable.Add throws
    /// on duplicate keys, so a leaf name that appears twice anywhere in the tree raises an
    /// exception.
    /// </summary>
    private void ExtractJsonToTable( Hashtable jsonHash, Hashtable dest )
    {
        if( jsonHash == null || jsonHash.Count <= 0 || dest == null )
        {
            return;
        }
        foreach( string key in jsonHash.Keys )
        {
            object objValue = jsonHash[key];

            if( objValue is Hashtable  )
            {
                ExtractJsonToTable( objValue as Hashtable, dest );
            }
            else if( objValue is ArrayList )
            {
                ArrayList list = objValue as ArrayList;
                if( list != null && list.Count > 0 )
                {
                    for( int k=0; k < list.Count; k++)
                    {
                        ExtractJsonToTable( list[k] as Hashtable, dest );
                    }
                }
            }
            else
            {
                dest.Add( key, objValue );
            }
        }
    }
    
    #endregion
    
    #region Pay logic
    public void IssuePlatformPay( PayInfo payInfo, PFOperationCallback onProgressCb, PFOperationCallback onFinishCb, PFOperationCallback onPaymentCheckedOverCb )
    {
        if( payInfo == null )
        {
            return;
        }
        // Google payments on a Google build get the server's Android pay callback path as their
        // notify URL.
        if (PlatformExtension.NormalizePlatform(PlatformType.PLATFORM_GOOGLE).Equals(payInfo.platform) && Configs.currPlatform == PlatformType.PLATFORM_GOOGLE)
        {
            payInfo.callbackUrl = GameConfigs.sgHttpServerUrl + "/mobile/payandroid.php?";
        }

        mPayInfo = payInfo;
        mPlatformType = PlatformExtension.ParsePlatformTypeFromName( payInfo.platform );
        mOnProgressCb = onProgressCb;
        mOnFinishCb = onFinishCb;
        
        mCurCheckOrderCb = onPaymentCheckedOverCb;

        // China MM and Google pay directly through the SDK. Every other platform first asks the
        // server for an order id, and requestSuccessed starts the SDK payment once that id
        // arrives.
        if( mPlatformType == PlatformType.PLATFORM_CHINA_MM )
        {
            ExternalInterface.PlacePlatformPayment( mPayInfo.ToJsonString() ); 
        }
        else if( mPlatformType == PlatformType.PLATFORM_GOOGLE )
        {
            ExternalInterface.PlacePlatformPayment( mPayInfo.ToJsonString() ); 
        }
        else
        {
		postGenerateOrder( payInfo.userId, payInfo.productId, payInfo.requestUrl );
        }
    }

    /// <summary>
    /// Tencent orders send payid and extra_params plus a signature from
    /// ExternalInterface.EncryptSHA over those parameters and a fixed suffix. Other platforms send
    /// productId and uid.
    /// </summary>
    private void postGenerateOrder( string uId, string productId, string url )
    {
        string trueUrl = null;
        if ( mPlatformType == PlatformType.PLATFORM_TENCENT ) 
        {
            string extraParams = "extra_params=" + uId;
            extraParams += "&payid=" + productId;

            String number2 = ExternalInterface.EncryptSHA( extraParams + "YOUR_ORDER_SIGN_SECRET" );
            trueUrl = url + "?payid=" +productId + "&extra_params=" + uId + "&s=" + number2;
        }
        else
        {
            trueUrl = url + "?productId=" + productId + "&uid=" +uId;
        }

        Debuger.log( "PlatformTools => Post generate order url:" + trueUrl );
        BGHttpRequest.newRequest( this, trueUrl, (int)TAG.POST_GEN_ORDER, BGHttpRequest.RequestType.TEXT, true, 20, true );

        // The progress view stays up until the POST_GEN_ORDER branch of requestSuccessed dismisses
        // it.
        ExternalInterface.showAndriodProgress();
        mbShowProgress = true;
    }
    
    /// <summary>
    /// Forwards the SDK's raw payment result unchanged to the finish callback.
    /// </summary>
    public void OnPFPayCallback( string jsonData )
    {
        Debuger.log( "PlatformTools => On SDK pay finished: " + jsonData );
        if( mOnFinishCb != null )
        {
            mOnFinishCb( mPlatformType, jsonData ) ;
        }
    }

    /// <summary>
    /// Uses the check callback registered for the response's order id and falls back to the latest
    /// payment's callback if none matches. Responses without a data field are ignored. The
    /// registered entry stays in the map after use.
    /// </summary>
    public void OnPFPaymentCheckedOver( string jsonData )
    {
        Debuger.log( "PlatformTools => On SDK checked payment:" + jsonData );
        var respHash = MiniJSON.jsonDecode( jsonData ) as Hashtable;
        if( respHash.Contains( "data" ) )
        {
            Hashtable dataHash = respHash["data"] as Hashtable;
            PFOperationCallback tmpCb = null;
            if( dataHash.Contains( "order_id" ) )
            {
                string orderId = GetJsonValueSafely( dataHash, "order_id" );
                if( !string.IsNullOrEmpty( orderId ) && mUnderCheckOrders != null 
                    && mUnderCheckOrders.ContainsKey( orderId ) )
                {
                    tmpCb = mUnderCheckOrders[orderId] as PFOperationCallback;
                }
            }
            if( tmpCb == null )
            {
                tmpCb =  mCurCheckOrderCb;
            }
            if( tmpCb != null )
            {
                tmpCb( mPlatformType, jsonData );
            }
        }
    }
    
    public void requestSuccessed( string responseStr, int requestTag )
    {
        // Unknown tags become UNDEFINE, so they reach the default branch.
        TAG reqTag = TAG.UNDEFINE;
        if( Enum.IsDefined( typeof(TAG), requestTag ) )
        {
            reqTag = (TAG)requestTag;
        }

        switch( reqTag )
        {
            // Login fails on an empty body, on JSON that is not an object, or on a response with
            // an error key. Failure is only logged and no callback runs.
            case TAG.HTTP_LOGIN_CHECK:
                bool loginSuccess = true;
                if( string.IsNullOrEmpty( responseStr ) )
                {
                    loginSuccess = false;
                }
                Hashtable respTable = MiniJSON.jsonDecode( responseStr ) as Hashtable;
                if( loginSuccess && ( respTable == null || respTable.Contains( "error" ) ) )
                {
                    loginSuccess = false;
                }
                
                if( !loginSuccess )
                {
                    Debuger.log( "PlatformTools => login checking failed." );
                    return;
                }
                Debuger.log( "PlatformTools => Successfully request http login checking." + responseStr );
                // The finish callback gets the raw server response before the result is rebuilt
                // for the native side.
                if( mOnFinishCb != null )
                {
                    mOnFinishCb( mPlatformType, responseStr );
                }
                
                // The server fields pid, name, access_token and expires are renamed to the
                // user_id, user_name, token and expire_at keys that InternalHttpLogin reads. The
                // inner table is sent as a JSON string inside the outer object.
                string userId = GetJsonValueSafely( respTable, "pid" );
                string username = GetJsonValueSafely( respTable, "name" );
                string access_token = GetJsonValueSafely( respTable, "access_token" );
                string expires = GetJsonValueSafely( respTable, "expires" );

                Hashtable htable = new Hashtable();
                // loginSuccess is always true at this point, so the status is 1.
                htable.Add( "status", loginSuccess?1:0 );
                
                Hashtable data = new Hashtable();
                data.Add("user_id", userId);
                data.Add("user_name", username);
                data.Add("platform", PlatformExtension.NormalizePlatform(mPlatformType));
                data.Add("token", access_token);
                data.Add("expire_at", expires);
                
                htable.Add( "data", data.toJson() );
                ExternalInterface.CallOnLoginFinished( htable.toJson() );
                break;
            case TAG.POST_GEN_ORDER:
                if ( mbShowProgress )
                {
                    ExternalInterface.dismissAndroidProgress();
                }
                
                Debuger.log( "PlatformTools => Get order succeed:" + responseStr );
                // The order fails on JSON that is not an object, on an error key, or on a status
                // other than "0". The id is looked up as a top-level orderId first, then inside
                // result under orderId, orderNo and orderid, in that order.
                Hashtable hash = MiniJSON.jsonDecode( responseStr ) as Hashtable;
                bool failed = false;
                string orderId = null;
                if( hash == null || hash.Contains( "error" ) )
                {
                    failed = true;
                }
                if( hash != null && hash.ContainsKey( "status" ) && !"0".Equals( GetJsonValueSafely( hash, "status" ) ) )
                {
                    failed = true;
                }

                if( !failed )
                {
                    if( hash.Contains( "orderId" ) )
                    {
                        orderId = hash["orderId"].ToString();
                    }
                    else
                    {
                        Hashtable result = hash["result"] as Hashtable;
                        if( result.Contains( "orderId" ) )
                        {
                            orderId = result["orderId"].ToString();
                        }
                        else
                        {
                            orderId = GetJsonValueSafely( result, "orderNo" );
                            if ( string.IsNullOrEmpty( orderId ) )
                            {
                                orderId = GetJsonValueSafely( result, "orderid" );
                            }
                        }
                    }
                }
                
                // A response that passed the checks but carries no usable id still fails.
                if( string.IsNullOrEmpty( orderId ) )
                {
                    failed = true;
                }
                if( failed )
                {
                    if( mOnFinishCb != null )
                    {
                        // A rejected order is reported to the finish callback as a null result.
                        mOnFinishCb( mPlatformType, null );
                    }
                    Debuger.log( "PlatformTools => Error when generate buy order." );
                }
                else
                {
                    Debuger.log( "PlatformTools => Get order succeed:" + orderId );

                    mPayInfo.order_id = orderId;
                    if( mUnderCheckOrders == null )
                    {
                        mUnderCheckOrders = new Dictionary<string, Delegate>();
                    }
                    // Dictionary.Add throws if the server returns an order id that is already
                    // registered.
                    mUnderCheckOrders.Add( orderId, ( mCurCheckOrderCb ) );
                    

					// For Tencent or the telecom pay type, number and cmd from the result object
					// go into extra, which ToJsonString sends as extra_data.
					if( mPlatformType == PlatformType.PLATFORM_TENCENT 
					   || "pt_china_teltcom".Equals( mPayInfo.payType ) || "pt_china_teltcom".Equals( mPayInfo.payType ) )
					{
						Hashtable result = hash["result"] as Hashtable;
						var number = GetJsonValueSafely( result, "number" );
						var cmd = GetJsonValueSafely( result, "cmd" );
						
						mPayInfo.extra.Add( "number", number );
						mPayInfo.extra.Add( "cmd", cmd );
					}

                    // The SDK payment starts only after order_id has been stored in mPayInfo, so
                    // the JSON carries it.
                    ExternalInterface.PlacePlatformPayment( mPayInfo.ToJsonString() );
                }
                break;
            case TAG.GET_PRODUCT_LIST:
                Debuger.log( "PlatformTools => Successfully get product list:" + responseStr );
                ParseProductList( responseStr );
                break;

            default:
                Debuger.log( "PlatformTools => Unknow requestTag when request successed." );
                break;
        }
    }

    /// <summary>
    /// Every failed request, login and product list included, reports an empty string to
    /// mOnFinishCb. A rejected order in requestSuccessed reports null instead.
    /// </summary>
    public void requestFail( int requestTag )
    {
        TAG reqTag = TAG.UNDEFINE;
        if( Enum.IsDefined( typeof(TAG), requestTag ) )
        {
            reqTag = (TAG)requestTag;
        }

        if( reqTag == TAG.POST_GEN_ORDER )
        {
            Debuger.log( "PlatformTools => Generate order failed." );
        }
        else if( reqTag == TAG.GET_PRODUCT_LIST )
        {
            Debuger.log( "PlatformTools => Get product list failed." );
        }
        if( mOnFinishCb != null )
        {
            mOnFinishCb( mPlatformType, string.Empty );
        }
    }

    public void requestSuccessedTexture( UnityEngine.Texture texure, int requestTag )
    {}
    
    #endregion
    
    #region Util
    /// <summary>
    /// Returns an empty string for a missing key or a null value, never null. data itself must not
    /// be null.
    /// </summary>
    public static string GetJsonValueSafely( Hashtable data, string key )
    {
        if( data.Contains( key ) )
        {
            Object temp = data[key];
            if( temp != null )
            {
                return temp.ToString() ;
            }
        }
        return string.Empty;
    }
    
    /// <summary>
    /// Maps the SIM operator name from the Android helper class to a pay type string. Any other
    /// value, null included, gives pt_unknow. Needs an Android runtime where that Java class
    /// exists.
    /// </summary>
    public static string GetSimPayType()
    {
        String simType = null;
        UnityEngine.AndroidJavaClass obj = new UnityEngine.AndroidJavaClass( "com.gardevio.tools.ExternalCall" );
        simType = obj.CallStatic<string>( "getSimType" );
        string payType = "pt_unknow";
        if( "mobile".Equals( simType ) )
        {
            payType = "pt_china_mm";
        }
        else if( "unicom".Equals( simType ) )
        {
            payType = "pt_china_unicom";
        }
        else if( "telecom".Equals( simType ) )
        {
            payType = "pt_china_teltcom";
        }
        return payType;
    }
    #endregion
    
    #region Inner class
    /// <summary>
    /// Payment details handed to the SDK as JSON by ToJsonString. order_id and extra are filled in
    /// later from the order response.
    /// </summary>
    public class PayInfo
    {
        public string productId ;
        public string productName ;
        public string productIcon ;
        public string userName ;
        public string userId ;
        public string pfUserName ;
        public string pfUserId ;
        public string requestUrl ;
        public string callbackUrl ;
        public string confirmUrl ;
        public string price ;
        public string platform ;
        public string order_id ;
        public string payCode ;
        public string payType ;
        public Hashtable extra = new Hashtable();
		public string description;
        
        public PayInfo()
        {
        }
        
        /// <summary>
        /// The player's name and uid fill both the app and the platform identity fields.
        /// </summary>
        public PayInfo( PlatformType platformType, Player info, PayItem payItem )
        : this( platformType, info.Username, info.Uid, info.Username, info.Uid, payItem )
        {}
        
        public PayInfo( PlatformType platformType, string uname, string uid, string p_uname, string p_uid, PayItem payItem )
        {
			this.productId = ( string.IsNullOrEmpty(payItem.productId) ? payItem.productId : payItem.productId );
			productName = payItem.name;
            productIcon = payItem.icon;
            userName = uname;
            userId = uid;
            pfUserName = p_uname;
            pfUserId = p_uid;
            requestUrl = payItem.requestUrl;
            callbackUrl = payItem.callbackUrl;
            confirmUrl = payItem.confirmUrl;
            price = payItem.price;
            platform = PlatformExtension.NormalizePlatform(platformType);
            payCode = payItem.payCode;
            payType = payItem.payType;
			description = ( string.IsNullOrEmpty(payItem.description) ? payItem.description : payItem.description );
        }

        /// <summary>
        /// Keys are renamed for the SDK; for example, callbackUrl becomes notify_uri and confirmUrl
        /// becomes confirm_uri. extra is nested as a JSON string, and pay_code is added only for
        /// Tencent, China MM and YINGYH.
        /// </summary>
        public string ToJsonString()
        {
            Hashtable hash = new Hashtable();
            hash.Add( "product_id", productId );
            hash.Add( "product_name", productName );
            hash.Add( "product_icon", productIcon );
            hash.Add( "platform", platform );
            hash.Add( "app_user_id", userId );
            hash.Add( "app_user_name", userName );
            hash.Add( "pf_user_id", pfUserId );
            hash.Add( "pf_user_name", pfUserName );
            
            hash.Add( "notify_uri", callbackUrl );
            hash.Add( "confirm_uri", confirmUrl );
            
            hash.Add( "price", price );
            hash.Add( "order_id", order_id );
            
            hash.Add( "pay_type", payType );
            hash.Add( "extra_data", extra.toJson() );
			hash.Add( "description", description );

            switch( PlatformExtension.ParsePlatformTypeFromName( platform ) )
            {
                case PlatformType.PLATFORM_TENCENT:
                case PlatformType.PLATFORM_CHINA_MM:
                case PlatformType.PLATFORM_YINGYH:
                    hash.Add( "pay_code", payCode );
                    break;
                default:
                    break;
            }
            
            return hash.toJson();
        }
    }
    #endregion
}
