/*
 * Rating prompt. Each time it is activated it requests a code with the current session and
 * replaces the loading text with the returned "sign" value. PlaceToRae opens the configured rating
 * URL if one is set.
 */
using UnityEngine;
using System.Collections;

public class RateFrame : UIFrame 
{
	public const string Rate_Code_URL = "mobile/rateapp.php";
	
	public UILabel rateCode;

	public override void OnActive()
	{
		base.OnActive();
		rateCode.text = Localization.Get("rate_getting_code");
		
		string reqUrl = GameConfigs.sgHttpServerUrl + "/" + Rate_Code_URL + "?sk=" + PlayerManager.cachedSession;
		
		GameUtils.ExecQuery(reqUrl,(data) => {
			
			// With no response, bad JSON or an empty code, the loading text stays.
			if (data == null)
			{
				return;
			}
			
			Hashtable ret = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
			if (ret == null)
			{
				return;
			}
			
			string code = GameUtils.GetJsonStringSafely(ret, "sign", string.Empty);
			if (!string.IsNullOrEmpty(code))
			{
				rateCode.text = code;
			}
			
		}, BGHttpRequest.RequestType.TEXT, false);
	}
	
	public void PlaceToRae()
	{
		if (!string.IsNullOrEmpty(GameConfigs.sRateUrl))
		{
			Application.OpenURL(GameConfigs.sRateUrl);
		}
	}
	
}
