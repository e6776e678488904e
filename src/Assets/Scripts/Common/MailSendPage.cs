/*
 * Compose page for new mail. On show it clears the inputs, rebuilds the friend list as clickable
 * receiver rows and picks a receiver: the sender of a mail being replied to, otherwise the first
 * friend. SetupSenderList loads the friend list first when needed and runs again once loading
 * finishes. Each row maps to its Player in mCachedSenderList so a click can set curReceiverId.
 * SendMail checks title and content before handing off to MailController.SendMail.
 */
using UnityEngine;
using System.Collections.Generic;
public class MailSendPage : MonoBehaviour
{
    public GameObject receiverInfo;
    public UITexture toAvatar;
    public UILabel toName;
    public GameObject receiverChooser;
    public UIGrid receiverList;
    public WhirlyProgress loading;
    /// <summary>
    /// Maps each receiver row to its friend; it is cleared and refilled on every rebuild.
    /// </summary>
    private Dictionary<GameObject, Player> mCachedSenderList = new Dictionary<GameObject, Player>();
    public MailController mailCtrl;
    public UILabel noReceiverHint;
    public UIInput title;
    public UIInput content;
    public UIButton sendBtn;
    /// <summary>
    /// Uid of the chosen receiver, kept across rebuilds. While it is empty, a rebuild picks the
    /// first friend.
    /// </summary>
    private string curReceiverId;
    public void OnShowSendPage()
    {
        receiverChooser.SetActive(false);
        title.value = string.Empty;
        content.value = string.Empty;
        SetupSenderList();
        mailCtrl.enditObj.SetActive(false);
    }
    /// <summary>
    /// Besides toggling the hint, this disables the title, content and send-button colliders, so
    /// nothing can be typed or sent without a receiver.
    /// </summary>
    public void ShowNoReceiverHint(bool noReceiver)
    {
        Log.Error("ShowNoReceiverHint:"+noReceiver);
        noReceiverHint.gameObject.SetActive(noReceiver);
        receiverInfo.SetActive(!noReceiver);
        title.GetComponent<BoxCollider>().enabled = !noReceiver;
        content.GetComponent<BoxCollider>().enabled = !noReceiver;
        sendBtn.GetComponent<BoxCollider>().enabled = !noReceiver;
    }
    public void SetupSenderList()
    {
        loading.Show();
        // With no friend list yet, loading starts and this method runs again from its callback.
        // The spinner stays up until then.
        if (PlayerManager.friendList == null)
        {
            PlayerManager.LoadFriendList(
                delegate()
                {
                    this.SetupSenderList();
                });
            return;
        }
        if (loading.IsShowing())
            loading.Dismiss(false);
        int childCount = receiverList.transform.childCount;
        // Walks backwards so removing children doesn't shift indices still to visit.
        // DestroyImmediate clears the rows before new ones are added.
        for (int i = childCount - 1; i >= 0; i--)
        {
            Transform child = receiverList.transform.GetChild(i);
            child.gameObject.SetActive(false);
            DestroyImmediate(child.gameObject);
        }
        mCachedSenderList.Clear();

        // A pending reply takes priority: the receiver becomes that mail's sender, with the avatar
        // copied from its row. The request is then used up by setting it to null.
        if (mailCtrl.mailToReply != null)
        {
            ShowNoReceiverHint(false);
            toAvatar.mainTexture = mailCtrl.mailToReply.senderAvatar.mainTexture;
            toName.text = mailCtrl.mailToReply.MailInfo.senderNickName;
            curReceiverId = mailCtrl.mailToReply.MailInfo.senderId;
            mailCtrl.mailToReply = null;
        }
        // With no friends, the page stays usable only if a receiver was already set, for example
        // by a reply.
        if (PlayerManager.friendList.Count <= 0)
        {
            ShowNoReceiverHint(string.IsNullOrEmpty(curReceiverId));
            return;
        }
        Object obj = Resources.Load("Prefabs/Panels/Email/MailSenderItem");
        foreach (Player player in PlayerManager.friendList)
        {
            GameObject item = Instantiate(obj) as GameObject;
            GameUtils.InitTransform(item.transform, receiverList.transform);
            UILabel playerName = item.transform.FindChild("Receiver_Name").GetComponent<UILabel>();
            if (playerName != null)
            {
                playerName.text = player.nickname;
            }
            UITexture avatar = item.transform.FindChild("Receiver_Avatar").GetComponent<UITexture>();
            if (avatar != null)
            {
                // Avatars are cached on the Player, so each is fetched once and reused by
                // ChooserReceiver.
                if (player.cachedAvatar == null)
                {
                    GameUtils.GetAvatarByName(player.Username, 
                        delegate(Texture data)
                        {
                            player.cachedAvatar = data;
                            avatar.mainTexture = player.cachedAvatar;
                        });
                }
                else
                {
                    avatar.mainTexture = player.cachedAvatar;
                }
            }
            UIEventListener senderListener = item.GetComponent<UIEventListener>();
            senderListener.onClick += OnChooseSender;
            if (!mCachedSenderList.ContainsKey(item))
                mCachedSenderList.Add(item, player);
            else
                mCachedSenderList[item] = player;
        }
        // The first friend is only picked when no receiver is set, so a reply target or an earlier
        // choice survives the rebuild.
        if (string.IsNullOrEmpty(curReceiverId))
        {
            if (PlayerManager.friendList.Count > 0)
            {
                ShowNoReceiverHint(false);
                ChooserReceiver(PlayerManager.friendList[0]);
            }
        }
        receiverList.Reposition();
    }
    public void SendMail()
    {
        // An empty title blocks sending with a 5-second toast. Empty content only asks for
        // confirmation before sending.
        if (string.IsNullOrEmpty(title.value))
        {
            Toast.Build().SetContent(Localization.Get("mail_send_failed_without_title")).Show(5f);
        }
        else if (string.IsNullOrEmpty(content.value))
        {
            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                .SetContent(Localization.Get("mail_send_hint_without_content"))
                .SetNegativeButton(true, null)
                .SetPositiveButton(true,
                    delegate(GameObject go)
                    {
                        mailCtrl.SendMail(curReceiverId, title.value, content.value, OnSendMailSuccess); 
                    })
				.Show();
        }
        else
            mailCtrl.SendMail(curReceiverId, title.value, content.value, OnSendMailSuccess);
    }

    /// <summary>
    /// Only success is reported. On true, a dialog confirms and clears both inputs on OK; false
    /// does nothing here.
    /// </summary>
    public void OnSendMailSuccess(bool result)
    {
        if (result)
        {
            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                .SetContent(Localization.Get("mail_send_suc"))
                .SetNegativeButton(false, null)
                .SetPositiveButton(true, delegate(GameObject go) { title.value = string.Empty; content.value = string.Empty; })
                .Show();
        }
    }
    public void ShowReceiverChooser()
    {
        // Repositions on every open so the rows laid out while hidden line up.
        if (!receiverChooser.active)
            receiverChooser.SetActive(true);
        receiverList.Reposition();
    }
    public void CloseReceiverChooser()
    {
        receiverChooser.SetActive(false);
    }
    /// <summary>
    /// Clicks from rows not in the map are ignored. A known row sets the receiver and closes the
    /// chooser.
    /// </summary>
    public void OnChooseSender(GameObject gObj)
    {
        if (mCachedSenderList.ContainsKey(gObj))
        {
            Player player = mCachedSenderList[gObj];
            ChooserReceiver(player);
            receiverChooser.SetActive(false);
        }
    }
    /// <summary>
    /// Sets the receiver id and name, then uses the cached avatar or fetches and caches it.
    /// </summary>
    private void ChooserReceiver(Player player)
    {
        if (player == null)
            return;
        curReceiverId = player.Uid;
        toName.text = player.nickname;
        if (player.cachedAvatar == null)
        {
            GameUtils.GetAvatarByName(player.Username, 
                delegate(Texture data)
                {
                    player.cachedAvatar = data;
                    toAvatar.mainTexture = player.cachedAvatar;
                });
        }
        else
        {
            toAvatar.mainTexture = player.cachedAvatar;
        }
    }
}
