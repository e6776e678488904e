/*
 * Update prompt frame: ShowGameUpdate opens it under the root panel, fills both labels, and stores
 * the URL and force flag that the two button handlers read.
 */
using UnityEngine;

public class VersionUpdator : UIFrame
{
	public UILabel newVersion;
	public UILabel updateInfo;
	[HideInInspector]
	public string updateUrl = string.Empty;
	[HideInInspector]
	public bool forceUpdate;

	public void GoUpdate()
	{
		// With no URL, the download is requested from the native side; otherwise the URL is
		// opened.
		if(string.IsNullOrEmpty(updateUrl))
		{
			ExternalInterface.callExtern(ExternalInterface.CMDID_UNITY_AND_ANDROID_DOWNLOAD,null,updateUrl);
		}
		else
		{
			Application.OpenURL(updateUrl);
		}
	}

	public void UpdateLatelly()
	{
		// A forced update cannot be postponed: the dialog's positive button quits the app.
		if(forceUpdate)
		{
			AlertDialogBuilder
				.Builde(GameUtils.GetRootPanel().transform)
					.SetContent(Localization.Get("force_update_hint"))
						.SetNegativeButton(true,null)
							.SetPositiveButton(true,(g) => {
								Application.Quit();
							})
									.Show();
		}
		else
		{
			CloseFrame(false);
		}
	}

	public static VersionUpdator ShowGameUpdate(string newVersion,string updateInfo,string updateUrl = null,bool isForceUpdate = false)
	{
		VersionUpdator ret = (VersionUpdator)ShowFrame(Res.Prefabs.GAME_UPDATOR,GameUtils.GetRootPanel().transform,ShowStyle.STYLE_DROP_DOWN_UP);
		ret.newVersion.text = "ver " + newVersion;
		ret.updateInfo.text = updateInfo;
		ret.updateUrl = updateUrl;
		ret.forceUpdate = isForceUpdate;
		return ret;
	}
}
