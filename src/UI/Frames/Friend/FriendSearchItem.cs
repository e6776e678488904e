/*
 * One search result row: FriendFrame fills it through write-only properties, and its add button
 * either sends an add request through frame or is disabled for the player's own uid and for uids
 * already in the friend list.
 */
using UnityEngine;

/**
 * 搜索用户item
 */
public class FriendSearchItem : MonoBehaviour 
{
    private string _userId;
    public string UserId
    {
        set
        {
            _userId = value;
            // 防止自己添加自己为好友
            if (PlayerManager.PlayerInfo.Uid.Equals(_userId))
            {
                DisableAddButton();
                return;
            }
            // The friend list check is skipped while friendList is still null.
            if (PlayerManager.friendList != null)
            {
                foreach (Player player in PlayerManager.friendList)
                {
                    if (player.Uid.Equals(_userId))
                    {
                        DisableAddButton();
                    }
                }
            }
        }
    }
        
    public string NickName
    {
        set
        {
            nickName.text = value;
        }
    }

    public string UserName
    {
        set
        {
            if (!string.IsNullOrEmpty(value))
            {
                userAvatar.url = GameConfigs.GetAvatarByUserName(value);
            }
        }
    }

    public string Sex
    {
        set
        {
            // Any value other than "m" shows the female icon.
            userSex.spriteName = "m".Equals(value) ? "img_male" : "img_female";
            userSex.MakePixelPerfect();
        }
    }

    public WebImage          userAvatar;

    public UILabel          nickName;

    public UISprite         userSex;

    public UIButton 		addButton;

    [HideInInspector]
    public FriendFrame frame;

    public void AddFriend()
    {
        // The button is disabled right after the request is sent, whatever the server replies, so
        // further clicks send no more requests.
        frame.AddFriend(_userId);

        // Disable Add Button
        DisableAddButton();
    }

    private void DisableAddButton()
    {
        addButton.SetState(UIButtonColor.State.Disabled, true);
        // Turning off the BoxCollider stops clicks from reaching the button, on top of its
        // disabled look.
        BoxCollider box = addButton.GetComponent<BoxCollider>();
        box.enabled = false;
    }
}
