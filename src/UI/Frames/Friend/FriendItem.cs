/*
 * One row of the friend grid: assigning PlayerInfo fills the name, sex icon and avatar, and a
 * click hands the row to FriendFrame.SetCurSelectFriend.
 */
using UnityEngine;

public class FriendItem : MonoBehaviour 
{
    private Player _playerInfo;
    public Player PlayerInfo
    {
        get 
        {
            return _playerInfo;
        }
        set
        {
            _playerInfo = value;
            if(_playerInfo != null)
            {
                friendName.text = _playerInfo.nickname; 
                // Any value other than "m" shows the female icon.
                bool isMale = _playerInfo.Sex.Equals("m");
                friendSex.spriteName = isMale ? "img_male" : "img_female";
                friendSex.MakePixelPerfect();
                // The avatar is fetched once per Player and stored in cachedAvatar, so later rows
                // for the same Player reuse the texture without a new request.
                if (_playerInfo.cachedAvatar == null)
                {
                    GameUtils.GetAvatarByName(_playerInfo.Username, delegate(Texture data){

                        friendAvatar.mainTexture = data;
                        _playerInfo.cachedAvatar = data;
                        
                    }, false);
                }
                else
                {
                    friendAvatar.mainTexture = _playerInfo.cachedAvatar;
                }
            }
        }
    }

    /// <summary>
    /// Set by FriendFrame when it creates the row; OnClick needs it.
    /// </summary>
    public FriendFrame friendFrame;


    public UITexture    friendAvatar;

    public UILabel      friendName;

    public UISprite     friendSex;

    void OnClick()
    {
        friendFrame.SetCurSelectFriend(this);
    }
}
