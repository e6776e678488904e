/*
 * One row of the mail list. Assigning MailInfo fills the labels, ticks the toggle for unread mail,
 * shows the attachment icon when golds are attached and fetches the sender avatar. Clicks and
 * delete presses are passed to the owning MailController.
 */
using UnityEngine;
using System;
public class MailItem : MonoBehaviour
{
    private MailController.MailBean _mailInfo;
    public MailController mailController;
    public UIToggle stateToggle;
    public UITexture senderAvatar;
    public UILabel senderName;
    public UILabel mailTitle;
    public UISprite attachmentIcon;
    public UILabel senderDate;
    public UILabel senderTime;
    public MailController.MailBean MailInfo
    {
        get { return _mailInfo; }
        set
        {
            _mailInfo = value;
            if (_mailInfo != null)
            {
                senderName.text = _mailInfo.senderNickName;
                mailTitle.text = _mailInfo.mailTitle;
                stateToggle.value = (_mailInfo.state == 0);
                attachmentIcon.gameObject.SetActive(_mailInfo.glods > 0);

				// sendTime is in seconds and a second is 10,000,000 ticks, so 86400 lands exactly
				// one day after dtStart.
				long nticks = _mailInfo.sendTime * 10000000;  
				TimeSpan toNow = new TimeSpan(nticks);  
				DateTime gmt = dtStart.Add(toNow);
                senderDate.text = gmt.ToString("yyyy-MM-dd");
                senderTime.text = gmt.ToString("T");

                GameUtils.GetAvatarByName(_mailInfo.senderName, 
                    delegate(Texture data)
                    {
                        senderAvatar.mainTexture = data;
                    });
            }
        }
    }
	public GameObject deleteObj;
	public void ShowDeleteButton(bool enableDel)
	{
		if(enableDel)
		{
			deleteObj.SetActive(true);
			// Delete mode shifts the date group and icon 60 units left. Calls must alternate, or
			// the shifts add up.
			GameUtils.MoveBy(senderDate.transform.parent, Vector3.left, 60f);
			GameUtils.MoveBy(attachmentIcon.transform, Vector3.left, 60f);
		}
		else
		{
			deleteObj.SetActive(false);
			GameUtils.MoveBy(senderDate.transform.parent, Vector3.right, 60f);
			GameUtils.MoveBy(attachmentIcon.transform, Vector3.right, 60f);
		}
	}
    void OnClick()
    {
        mailController.ReadMail(MailInfo);
    }
    public void DeleteMail()
    {
        mailController.DeleteMail(this);
    }
    /// <summary>
    /// The 1970 epoch converted to local time once per row, so the shown date and time are local.
    /// </summary>
    System.DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
}
