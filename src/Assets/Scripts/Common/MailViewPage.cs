/*
 * Detail view for one mail. Assigning MailItem copies the row's shown texts and avatar, the bean's
 * content and the gold attachment, and stores the mail id. Later delete, accept and reply actions
 * all use that stored id. Accepting golds calls the getgolds action and updates the player's gold
 * when it succeeds.
 */
using System;
using UnityEngine;
using System.Collections;
public class MailViewPage : MonoBehaviour
{
    private MailItem _mailItem;
    private string _mailId; // the mail shown: the list's poll may give its item another mail
    public MailController mailController;
    public UITexture senderAvatar;
    public UILabel senderName;
    public UILabel mailTitle;
    public UILabel senderDate;
    public UILabel senderTime;
    public UILabel mailContent;
    public UILabel mailGolds;
    public GameObject acceptBtn;
    public GameObject replyBtn;
    public MailItem MailItem
    {
        get { return _mailItem; }
        set 
        { 
            _mailItem = value;
            if (_mailItem != null)
            {
                _mailId = _mailItem.MailInfo.mailId;
                senderAvatar.mainTexture = _mailItem.senderAvatar.mainTexture;
                senderName.text = _mailItem.senderName.text;
                mailTitle.text = _mailItem.mailTitle.text;
                senderDate.text = _mailItem.senderDate.text;
                senderTime.text = _mailItem.senderTime.text;
                mailContent.text = _mailItem.MailInfo.mailContent;
                long golds = _mailItem.MailInfo.glods;
                // The attachment text and accept button appear only for a positive gold amount.
                if (golds > 0)
                    mailGolds.text = string.Format(Localization.Get("email_attachment_golds"), golds.ToString());
                mailGolds.gameObject.SetActive(golds > 0);
                acceptBtn.SetActive(golds > 0);
                // Reply is hidden when the sender id is "0".
                replyBtn.SetActive(!"0".Equals(_mailItem.MailInfo.senderId));
            }
        }
    }
    public void BackToMailLIst()
    {
        mailController.ViewMailList();
    }
    public void DeleteMail()
    {
        // Looks the row up again by the stored id, then returns to the list while the row animates
        // out.
        mailController.DeleteMail(mailController.GetMailItemById(_mailId));
        mailController.ViewMailList();
    }
    public void AcceptGolds()
    {
        string acceptGoldUrl = MailController.GetActionUrl(MailController.EmailAction.AC_ACCEPT_GOLD, 
            "pid=" + _mailId);
        GameUtils.ExecQuery(acceptGoldUrl, (System.Object data) =>
        {
            Log.Debug("On Get Gold From Email:" + data);
            System.Collections.Hashtable jsonMap = data == null ? null : MiniJSON.jsonDecode(data.ToString()) as System.Collections.Hashtable;
            // Any status other than 0 counts as failure, including the -1 fallback passed for a
            // missing value or a failed decode.
            int status = GameUtils.GetJsonIntSafely(jsonMap, "status", -1);
            if (status == 0)
            {
                // Player gold is overwritten only when the reply carries usergolds; a user-info
                // sync is requested on every success.
                if (jsonMap.Contains("usergolds"))
                {
                    PlayerManager.PlayerInfo.Golds = GameUtils.GetJsonLongSafely(jsonMap, "usergolds", 0);
                }
                AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                    .SetContent(Localization.Get("email_accept_gold"))
                    .SetPositiveButton(true, delegate(GameObject go)
                        {
                            // The attachment UI is hidden only after the dialog is confirmed, and
                            // only for this view.
                            mailGolds.gameObject.SetActive(false);
                            acceptBtn.SetActive(false);
                        })
                        .SetNegativeButton(false, null)
					.Show();
                PlayerManager.AsyncUserInfoIfNeed(null);
            }
            else
            {
                Log.Error("Get Golds from Email Failed(" + status + ")");
                // Status 1 shows the first failure text; every other code shows the second.
                AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                    .SetContent(Localization.Get(status == 1 ? "email_accept_failed1" : "email_accept_failed2"))
                    .SetNegativeButton(false, null)
					.SetPositiveButton(true, null)
					.Show();
            }
        }, BGHttpRequest.RequestType.TEXT, false);
    }

    /// <summary>
    /// Hands the shown mail's id to the controller to start a reply.
    /// </summary>
    public void Replay()
    {
        mailController.ReplyMail(_mailId);
    }
}
