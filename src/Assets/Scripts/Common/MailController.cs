/*
 * Polls the mail server every 30 seconds and keeps the decoded mails in a sorted list. While the
 * panel is open, it mirrors that list into pooled MailItem rows. RefreshMails fills mailList from
 * the reply's maillist, counts unread mails (state 0) for the new-mail hint and sorts the list. It
 * rebuilds the rows only while _isShowingMailPanel is set. ShowMailPanel and Dismiss tween the
 * panel in and out and register or remove the back-key handler. Read, delete, accept-gold and send
 * requests all build their URL with GetActionUrl, which carries the cached session. MailItem,
 * MailViewPage and MailSendPage call back into this controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
public class MailController : MonoBehaviour
{
    /// <summary>
    /// GetActionUrl turns each value into the ac parameter: read, delete, getgolds or sendout.
    /// </summary>
    public enum EmailAction
    {
        AC_READ = 0,
        AC_DELETE,
        AC_ACCEPT_GOLD,
        AC_SEND
    }
    /// <summary>
    /// Seconds of frame time between background list polls in Update.
    /// </summary>
    private const float MAIL_QUERY_INTERVAL = 30f;
    public GameObject mailIcon;
    public UIGrid mailContainer;
    public GameObject mailPanel;
    public MailViewPage mailViewer;
    public GameObject noMailHint;
    public GameObject newMailHint;
    public WhirlyProgress loadingProgress;
	/// <summary>
	/// Hidden while a mail is open, while the send page shows or during a reply, and shown again on
	/// the list tab.
	/// </summary>
	public GameObject enditObj; //编辑的按钮
    /// <summary>
    /// Time gathered since the last poll. Update subtracts the interval instead of resetting to
    /// zero, so leftover time carries over.
    /// </summary>
    private float _mailQueryDelta;
    /// <summary>
    /// Count of state-0 mails in the last decoded list; it drives the new-mail hint.
    /// </summary>
    private int unreadCount = 0;
    /// <summary>
    /// Set by ShowMailPanel and cleared by Dismiss. A poll reply rebuilds the rows only while this
    /// is true.
    /// </summary>
    private bool _isShowingMailPanel = false;
    /// <summary>
    /// Local position captured in Start. Dismiss tweens back to it, while ShowMailPanel tweens to
    /// Vector3.zero.
    /// </summary>
    private Vector3 _originPos;
    private Transform _transform;
    /// <summary>
    /// Rebuilt on every read by joining the configured HTTP server base and main/mail.php with a
    /// slash.
    /// </summary>
    public static string MAIL_OPT_URL
    {
        get
        {
            return new StringBuilder().Append(GameConfigs.sgHttpServerUrl).Append("/").Append("main/mail.php").ToString();
        }
    }
    /// <summary>
    /// Builds MAIL_OPT_URL?sk=&lt;session&gt;&amp;ac=&lt;action&gt;, then adds each extra
    /// argument's ToString after an '&amp;', so callers pass finished key=value pairs. For example,
    /// AC_READ with "pid=7" gives ...?sk=S&amp;ac=read&amp;pid=7. Values go in as given, so callers
    /// escape them themselves, as SendMail does for title and content.
    /// </summary>
    public static string GetActionUrl(EmailAction action, params System.Object[] args)
    {
        StringBuilder urlBuilder = new StringBuilder();
        urlBuilder.Append(MAIL_OPT_URL).Append("?").Append("sk=").Append(PlayerManager.cachedSession);
        urlBuilder.Append("&").Append("ac=");
        // The switch has no default, so a value outside the four cases leaves ac empty.
        switch (action)
        {
            case EmailAction.AC_READ:
                urlBuilder.Append("read");
                break;
            case EmailAction.AC_DELETE:
                urlBuilder.Append("delete");
                break;
            case EmailAction.AC_ACCEPT_GOLD:
                urlBuilder.Append("getgolds");
                break;
			case EmailAction.AC_SEND:
				urlBuilder.Append("sendout");
				break;
        }
        // A null args array adds nothing after ac.
        if (args != null)
        {
            foreach (System.Object obj in args)
            {
                urlBuilder.Append("&").Append(obj.ToString());
            }
        }
        return urlBuilder.ToString();
    }
	/// <summary>
	/// Typed view over the string-keyed DependencyBean store. Each property reads and writes one
	/// server field; for example, mailId maps to pid and glods maps to golds.
	/// </summary>
	public class MailBean :DependencyBean
	{
        public string mailId
        {
            get { return GET("pid", string.Empty); }
            set { SET("pid", value); }
        }
        public string mailTitle
        {
            get { return GET("title", string.Empty); }
            set { SET("title", value); }
        }
        public string mailContent
        {
            get { return GET("ps", string.Empty); }
            set { SET("ps", value); }
        }
        public string senderId
        {
            get { return GET("fromid", string.Empty); }
            set { SET("fromid", value); }
        }
        public string senderName
        {
            get { return GET("username", string.Empty); }
            set { SET("username", value); }
        }
        public string senderNickName
        {
            get { return GET("nickname", string.Empty); }
            set { SET("nickname", value); }
        }
        public string senderSex
        {
            get { return GET("gender", "m"); }
            set { SET("gender", value); }
        }
        /// <summary>
        /// MailItem reads this as seconds since 1 January 1970.
        /// </summary>
        public long sendTime
        {
            get { return GET("sendtime", (long)0); }
            set { SET("sendtime", value); }
        }
		public long readTime
        {
            get { return GET("readtime", (long)0); }
            set { SET("readtime", value); }
        }
        public long glods
        {
            get { return GET("golds", (long)0); }
            set { SET("golds", value); }
        }
        /// <summary>
        /// RefreshMails counts 0 as unread and sorts it first, and MailItem ticks its toggle for 0.
        /// </summary>
        public int state
        {
            get { return GET("state", 0); }
            set { SET("state", value); }
        }
    }
    /// <summary>
    /// Mails from the last decoded poll, kept in display order after the sort.
    /// </summary>
    private List<MailBean> mailList = new List<MailBean>();
    /// <summary>
    /// One row component per shown mail. ReBuildMailList makes row i show mailList[i], and it only
    /// creates or destroys rows to match the count.
    /// </summary>
    private List<MailItem> mailItemList = new List<MailItem>();
    /// <summary>
    /// Caches the transform and its starting local position, which Dismiss tweens back to.
    /// </summary>
    void Start()
    {
        _transform = transform;
        _originPos = _transform.localPosition;
    }
    /// <summary>
    /// Polls once per 30 seconds of frame time, whether or not the panel is shown. For example,
    /// deltas summing to 30.02 fire one poll and leave 0.02.
    /// </summary>
    void Update()
    {
        _mailQueryDelta += Time.deltaTime;
        if (_mailQueryDelta >= MAIL_QUERY_INTERVAL)
        {
            _mailQueryDelta -= MAIL_QUERY_INTERVAL;
            RefreshMails();
        }
    }
    /// <summary>
    /// Requests the list from the general request URL, not MAIL_OPT_URL, with the session key and a
    /// refresh parameter. It then replaces mailList with the decoded maillist entries.
    /// </summary>
    public void RefreshMails()
    {
        string queryUrl = (GameConfigs.sgServerRequestUrl + "?ac=mailList&sk=" + PlayerManager.cachedSession + "&refresh=12");
		UnityEngine.Debug.LogError ("Email url: " + GameConfigs.sgServerRequestUrl + "?ac=mailList");
        GameUtils.ExecQuery(queryUrl, (System.Object data) =>
            {
                // A null reply leaves the previous list, count and hint untouched.
                if (data == null)
                {
                    return;
                }
                System.Collections.Hashtable response = MiniJSON.jsonDecode(data.ToString()) as System.Collections.Hashtable;
                // If decoding fails, mailList and unreadCount stay as they were, but the hint
                // update, sort and rebuild below still run on the old data.
                if (response != null)
                {
                    // A missing or non-array maillist still clears the list and the count, so an
                    // open panel shows the no-mail hint.
                    System.Collections.ArrayList mails = GameUtils.GetJsonValueSafely(response, "maillist") as System.Collections.ArrayList;
                    //Clear Old Maildata
                    mailList.Clear();
                    //Clear the Mail Unread Count
                    unreadCount = 0;
                    //Add All the Mails to MailList
                    if (mails != null)
                    {
                        foreach (System.Object mObj in mails)
                        {
                            System.Collections.Hashtable m = mObj as System.Collections.Hashtable;
                            MailBean mb = new MailBean();
                            // Copies every JSON field into the bean as its string form,
                            // overwriting keys already present. Fields that have no MailBean
                            // property are kept too.
                            foreach(string key in m.Keys)
                            {
                                if(mb.ContainsKey(key))
                                {
                                    mb[key] = m[key].ToString();
                                }
                                else
                                {
                                    mb.Add(key, m[key].ToString());
                                }
                            }
                            // Counts unread mails while filling, so the count matches the new list
                            // exactly.
                            if (mb.state == 0)
                                unreadCount++;
                            mailList.Add(mb);
                        }
                    }
                }
                ShowUnReadIcon(unreadCount > 0);
                if (mailList.Count>0)
                {
                    // Puts unread (state 0) before read, then newer sendTime first. For example,
                    // unread@100, read@300 and unread@200 sort to unread@200, unread@100,
                    // read@300.
                    mailList.Sort(delegate(MailBean x, MailBean y)
                        {
                            if (x.state == 0 && y.state != 0)
                                return -1;
                            else if (x.state != 0 && y.state == 0)
                                return 1;
                            if (x.sendTime > y.sendTime)
                                return -1;
                            else if (x.sendTime < y.sendTime)
                                return 1;
                            return 0;
                        });
                }
                // When the panel is closed, rows are left alone; ShowMailPanel rebuilds them later
                // from the stored list.
                if (_isShowingMailPanel)
                {
                    ReBuildMailList();
                }
            }, BGHttpRequest.RequestType.TEXT, false);
    }
    /// <summary>
    /// Resizes the row pool to mailList.Count by destroying rows from the end or creating MAIL_ITEM
    /// prefabs under the grid. It then binds row i to mailList[i] and repositions the grid. For
    /// example, 5 rows and 3 mails destroys rows 4 and 3 (0-based) and rebinds rows 0 to 2.
    /// </summary>
    private void ReBuildMailList()
    {
        // Closes the spinner that ShowMailPanel opens while the first list loads.
        if (loadingProgress.IsShowing())
            loadingProgress.Dismiss(false);
        while (mailItemList.Count > mailList.Count)
        {
            MailItem surplus = mailItemList[mailItemList.Count - 1];
            // Deactivated first so it disappears this frame, since Destroy only takes effect at
            // the end of the frame.
            surplus.gameObject.SetActive(false);
            mailItemList.Remove(surplus);
            GameObject.Destroy(surplus.gameObject);
        }
        // With no mails, every row is gone by now and only the hint remains.
        if (mailList.Count <= 0)
        {
            noMailHint.SetActive(true);
            return;
        }
        noMailHint.SetActive(false);
        for (int i = 0; i < mailList.Count; i++)
        {
            MailItem mailItem = null;
            if (mailItemList.Count < (i+1))
            {
                GameObject obj = Res.LoadGameObject(Res.Prefabs.MAIL_ITEM);
                GameUtils.InitTransform(obj.transform, mailContainer.transform);
                mailItem = obj.GetComponent<MailItem>();
                mailItemList.Add(mailItem);
            }
            else
            {
                mailItem = mailItemList[i];
            }
            // The back reference lets the row's click and delete calls reach this controller.
            mailItem.mailController = this;
            // Assigning MailInfo redraws the row's labels, toggle, attachment icon and avatar.
            mailItem.MailInfo = mailList[i];
        }
        mailContainer.Reposition();
    }
    /// <summary>
    /// Activates the panel, tweens this object to the origin and registers the back key. It then
    /// either loads the list behind a spinner or rebuilds rows from the cached list.
    /// </summary>
    public void ShowMailPanel()
    {
        mailPanel.SetActive(true);
		TweenPosition _tw = TweenPosition.Begin(gameObject, Common.Constants.COMMON_FRAME_ANIM_DURATION, Vector3.zero);
		_tw.method = UITweener.Method.EaseInOut;
        _tw.SetOnFinished(
            delegate
        {
            gameObject.SetActive(true);
        });
        _isShowingMailPanel = true;
        MonoApplication.RegisteOnBackKeyListener(OnBackKey);
        // The empty-list request is sent after _isShowingMailPanel is set above, so its reply
        // rebuilds the rows.
        if (mailList.Count <= 0)
        {
            loadingProgress.Show();
            RefreshMails();
        }
        else
        {
            ReBuildMailList();
        }
    }
    /// <summary>
    /// The Android-style back key closes the panel through Dismiss.
    /// </summary>
    private bool OnBackKey()
    {
        Dismiss();
        return false;
    }
    /// <summary>
    /// Clears the showing flag at once so polls stop rebuilding rows. It then tweens back to the
    /// start position and hides the panel and any spinner when the tween ends.
    /// </summary>
    public void Dismiss()
    {
        _isShowingMailPanel = false;
        MonoApplication.UnregisteOnBackKeyListener(OnBackKey);
		TweenPosition _tw = TweenPosition.Begin(gameObject, Common.Constants.COMMON_FRAME_ANIM_DURATION, _originPos);
		_tw.method = UITweener.Method.EaseInOut;
        _tw.SetOnFinished(
            delegate
        {
            mailPanel.SetActive(false);
            if (loadingProgress.IsShowing())
                loadingProgress.Dismiss(false);
        });
    }
    /// <summary>
    /// The hint is only changed while in the hall with its UI ready. Otherwise the call does
    /// nothing and the hint keeps its last state.
    /// </summary>
    public void ShowUnReadIcon(bool show)
    {
        if (GameApplication.IsInHall && GameApplication.sHallManager.UIIsReady)
            newMailHint.SetActive(show);
    }
    /// <summary>
    /// Asks the server to mark the mail read and return its full data, showing the spinner and
    /// hiding the edit button while waiting. When a read object arrives, its fields are merged into
    /// the bean, the list is hidden and the viewer opens on this mail's row.
    /// </summary>
    public void ReadMail(MailBean mail)
    {
        string readMailUrl = GetActionUrl(EmailAction.AC_READ, "pid="
            + mail.mailId);
        GameUtils.ExecQuery(readMailUrl, (System.Object data) =>
            {
                if (loadingProgress.IsShowing())
                    loadingProgress.Dismiss(false);
                Log.Debug("On Read Mail:" + data.ToString());
                System.Collections.Hashtable response = MiniJSON.jsonDecode(data.ToString()) as System.Collections.Hashtable;
                if (response != null)
                {
                    System.Collections.Hashtable m = GameUtils.GetJsonValueSafely(response, "read") as System.Collections.Hashtable;
                    // Without a read object, the spinner is closed but the list stays shown.
                    if (m == null)
                        return;
                    foreach(string key in m.Keys)
                    {
                        if(mail.ContainsKey(key))
                        {
                            mail[key] = m[key].ToString();
                        }
                        else
                        {
                            mail.Add(key, m[key].ToString());
                        }
                    }
                    mailContainer.gameObject.SetActive(false);
                    mailViewer.gameObject.SetActive(true);
                    // The row is found by id, and reassigning MailInfo redraws it with the merged
                    // fields, such as a changed state.
                    MailItem item = GetMailItemById(mail.mailId);
                    item.MailInfo = mail;
                    mailViewer.MailItem = item;
                }
            }, BGHttpRequest.RequestType.TEXT, false);

		
        // Shown after the request is queued; the reply callback dismisses it.
        if (!loadingProgress.IsShowing())
            loadingProgress.Show();
		enditObj.SetActive(false);
    }
    /// <summary>
    /// Returns from the viewer to the list and shows the edit button again.
    /// </summary>
    public void ViewMailList()
    {
		enditObj.SetActive(true);
        mailContainer.gameObject.SetActive(true);
        mailViewer.gameObject.SetActive(false);
    }
	/// <summary>
	/// Edit-mode flag that each EditMails call flips.
	/// </summary>
	private bool isEditMode = false;
	//编辑
    public void EditMails()
    {
		isEditMode = !isEditMode;
		foreach(MailItem item in mailItemList)
		{
			item.ShowDeleteButton(isEditMode);
		}
    }
    /// <summary>
    /// Fades and shrinks the row for 0.5 s, then removes the row and its bean from both lists,
    /// repositions the grid and destroys the row. The delete request goes out at once and its reply
    /// is only logged.
    /// </summary>
    public void DeleteMail(MailItem mail)
    {
        // The row shrinks to 30% width and height while alpha goes from 1 to 0. For example, at
        // factor 0.5 the scale is 0.65 and alpha is 0.5.
        Vector3 toScale = new Vector3(0.3f, 0.3f, 1.0f);
        UIRect rect = mail.GetComponentInChildren<UIRect>();
        TweenFunc.Begin(mail.gameObject, 0.5f, delegate(float factor, bool isFinished)
        {
            if (isFinished)
            {
                mail.gameObject.SetActive(false);
                mailItemList.Remove(mail);
                mailList.Remove(mail.MailInfo);
                mailContainer.Reposition();
                GameObject.Destroy(mail.gameObject, 0.1f);
            }
            else
            {
                // Without a UIRect child, neither alpha nor scale is animated, but the removal
                // still runs when the tween finishes.
                if (rect == null)
                    return;
                rect.alpha = Mathf.Lerp(1.0f, 0.0f, factor);
                mail.transform.localScale = Vector3.Lerp(Vector3.one, toScale, factor);
            }
        });
        // pids carries the id as a one-element JSON array, so mail id "42" gives pids=["42"].
        System.Collections.ArrayList list = new System.Collections.ArrayList();
        list.Add(mail.MailInfo.mailId);
		string delMailUrl = GetActionUrl(EmailAction.AC_DELETE, "pids="
            + MiniJSON.jsonEncode(list));
		GameUtils.ExecQuery(delMailUrl, (System.Object data) =>
            {
                Log.Debug("On Delete Email:" + data.ToString());
            }, BGHttpRequest.RequestType.TEXT, false);
    }
    /// <summary>
    /// Sends to toId with title and content URL-escaped, where null becomes empty. onFinish gets
    /// true only for a reply status of 0; any other status, including the -1 fallback passed for a
    /// missing value, gives false.
    /// </summary>
    public void SendMail(string toId, string title, string content, BoolDelegate onFinish)
    {
        string sendMailUrl = GetActionUrl(EmailAction.AC_SEND, "toid=" + toId, "title=" + Uri.EscapeDataString(title ?? string.Empty), "ps=" + Uri.EscapeDataString(content ?? string.Empty));
        GameUtils.ExecQuery(sendMailUrl, (System.Object data) =>
            {
                System.Collections.Hashtable response = data == null ? null : MiniJSON.jsonDecode(data.ToString()) as System.Collections.Hashtable;
                int status = GameUtils.GetJsonIntSafely(response, "status", -1);
                if (status == 0)
                {
                    if (onFinish != null)
                        onFinish(true);
                }
                else
                {
                    if (onFinish != null)
                        onFinish(false);
                }
            }, BGHttpRequest.RequestType.TEXT, false);
    }
    /// <summary>
    /// Linear search of the rows by their bean's mailId; returns null when no row matches.
    /// </summary>
    public MailItem GetMailItemById(string mailId)
    {
        foreach (MailItem m in mailItemList)
        {
            if (m != null)
            {
                if(m.MailInfo.mailId.Equals(mailId))
                {
                    return m;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Same search over the beans in mailList.
    /// </summary>
    private MailBean GetMailBeanById(string mailId)
    {
        foreach (MailBean m in mailList)
        {
            if (m != null)
            {
                if (m.mailId.Equals(mailId))
                {
                    return m;
                }
            }
        }
        return null;
    }
	/// <summary>
	/// Row picked for a reply. MailSendPage.SetupSenderList uses it to preset the receiver and then
	/// sets it back to null.
	/// </summary>
	public MailItem mailToReply;
    /// <summary>
    /// Stores the row, switches the child selector to its second selection if a selector exists,
    /// and hides the edit button.
    /// </summary>
    public void ReplyMail(string mailId)
    {
        mailToReply = GetMailItemById(mailId);
        SelectorWidget selector = GetComponentInChildren<SelectorWidget>();
        if (selector != null)
        {
			selector.Selections[1].SelectThis();
        }
		enditObj.SetActive(false);
    }
	/// <summary>
	/// Shows the edit button again when the list tab is chosen.
	/// </summary>
	public void OnSelectViewMailTab()
	{
		enditObj.SetActive(true);
	}
}
