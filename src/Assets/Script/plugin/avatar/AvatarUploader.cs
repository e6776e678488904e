/*
 * Tracks the AvatarItem the player picked and changes the player's avatar in one of two ways. Item
 * clicks call SetSelection, which moves a shared indicator onto that item. ChangerAvatar posts the
 * item's PNG to the server, and on success it swaps the cached avatar and updates the hall and the
 * user info frame. UploadNewAvatar hands the upload to native code and updates the same places
 * from its JSON reply.
 */
using UnityEngine;
using System.Collections;
using System.Text;

/// <summary>
/// Avatar uploader.
/// </summary>
public class AvatarUploader : MonoBehaviour
{
    /// <summary>
    /// Null until an item is clicked and again after OnCancel; ChangerAvatar does nothing while it
    /// is null.
    /// </summary>
    private AvatarItem selectionAvatar;

    public UserInfoFrame userInfoFrame;

    public GameObject selectionIndicator;

    public void SetSelection(AvatarItem item)
    {
        selectionAvatar = item;
        // Parenting the indicator under the item and resetting its local position and scale places
        // it exactly over the selected item.
        selectionIndicator.transform.parent = item.transform;
        selectionIndicator.transform.localPosition = Vector3.zero;
        selectionIndicator.transform.localScale = Vector3.one;
        selectionIndicator.SetActive( true );
    }

    public void ChangerAvatar()
    {
        if (selectionAvatar == null)
            return;

        StartCoroutine("PlaceUploadAvatar");
    }

    public void UploadNewAvatar()
    {
        // The native side receives a JSON object holding the session key and an upload url built
        // the same way as in PlaceUploadAvatar. Its JSON reply uses status "-1" for failure and
        // "0" for success.
        ExternalInterface.callExtern(ExternalInterface.CMDID_UNITY_AND_IOS_UPLOAD_PICTURE, (data) =>
                                     {
                                         Hashtable info = MiniJSON.jsonDecode(data) as Hashtable;
                                         if(info != null && info.ContainsKey("status"))
                                         {
                                             string status = info["status"].ToString();
                                             if(status.Equals("-1"))
                                             {
                                                 AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                                                     .SetContent("Upload Failed")
                                                         .SetNegativeButton(false, null)
                                                         .SetPositiveButton(true, null).Show();
                                             }
                                             else if(status.Equals("0"))
                                             {
                                                 GameUtils.GetAvatarByName(PlayerManager.PlayerInfo.Username,(tex)=>
                                                                           {
                                                     PlayerManager.PlayerInfo.cachedAvatar = tex;
                                                    if(GameApplication.sHallManager != null)
                                                    {
                                                        GameApplication.sHallManager.RefreshUserInfo();
                                                    }
                                                    userInfoFrame.userAvatar.mainTexture = tex;
                                                 },false);
                                             }
                                         }
                                         
                                         // Runs for every reply, including unparseable JSON or
                                         // other status values, so the chooser closes in all
                                         // cases.
                                         userInfoFrame.CloseAvatarChooser();
                                     },MiniJSON.jsonEncode(DataUtil.Hash("sessionKey",PlayerManager.cachedSession,"uploadurl",GameConfigs.sgServerRequestUrl + "?ac=modify_avatar&sessionKey="+PlayerManager.cachedSession)));
    }

    private IEnumerator PlaceUploadAvatar()
    {
        // The request is deferred until the current frame has finished rendering.
        yield return new WaitForEndOfFrame();


        StringBuilder modifyInfoUrl = new StringBuilder().Append(GameConfigs.sgServerRequestUrl).Append("?");

        modifyInfoUrl.Append("ac=modify_avatar");
        modifyInfoUrl.Append("&").Append("sessionKey=").Append(PlayerManager.cachedSession);

        WWWForm form = new WWWForm();
        byte[] textureData = selectionAvatar.GetTextureData();
        // The PNG goes in the form field avatar, with the player's nickname plus _avatar as its
        // file name.
        form.AddBinaryData("avatar", textureData, PlayerManager.PlayerInfo.nickname + "_avatar", "image/png");

        Debug.LogError("________*****_____:" + GameConfigs.sgServerRequestUrl);
        WWW www = new WWW(modifyInfoUrl.ToString(), form);

        yield return www;

        if (www.error != null)
        {
            Toast.Build().SetContent("Upload Error:" + www.error).Show(5);
        }
        else
        {
            Texture2D imgTexture = new Texture2D(256, 256, TextureFormat.ARGB32, false);
            imgTexture.wrapMode = TextureWrapMode.Clamp;
            // LoadImage decodes the same PNG that was sent and resizes the texture to the image's
            // size, so the server's response body is not read.
            imgTexture.LoadImage(textureData);

            // The previous cached avatar is destroyed before its reference is replaced, which
            // frees its texture memory.
            Destroy(PlayerManager.PlayerInfo.cachedAvatar);
            PlayerManager.PlayerInfo.cachedAvatar = imgTexture;

            if (GameApplication.sHallManager != null && GameApplication.sHallManager.UIIsReady)
            {
                GameApplication.sHallManager.RefreshUserInfo();
            }

            if (userInfoFrame != null)
            {
                userInfoFrame.userAvatar.mainTexture = imgTexture;
                userInfoFrame.CloseAvatarChooser();
            }
        }
        // Reached on both the error path and the success path once the response has been handled.
        www.Dispose();
    }

    public void OnCancel()
    {
        selectionAvatar = null;
        // Moving the indicator back under this object means it is not destroyed if the previously
        // selected item is.
        selectionIndicator.transform.parent = transform ;
        selectionIndicator.SetActive( false );
    }
}
