/*
 * Lets the player send a bug report or open an online help page. SendBugReport rejects empty text
 * with an alert; otherwise it shows the loading object and starts the PostBug coroutine. PostBug
 * posts a form of fixed fields plus the player's id and nickname and waits for the reply. It then
 * hides the loading object and shows a success or failure alert. GoToFeedbackCenter builds a query
 * from a similar set of fields through StringTools.EncryptLoginVars and hands the full URL to
 * ExternalInterface.
 */
using System.Collections;
using UnityEngine;

public class HelpFrame : UIFrame {
    private const string HELP_CENTER_URL = "http://www.feedback-site.example/mobile/";

    public UIInput bugContent;
    public GameObject Loading;

    public void SendBugReport() {
        if(string.IsNullOrEmpty(bugContent.value)) {
            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform).SetContent(Localization.Get("empty_bug_hint")).SetNegativeButton(false).SetPositiveButton(true).Show();

            return ;
        }

        // Shown here and hidden again by PostBug on both the success and failure paths.
        Loading.SetActive(true);

        StartCoroutine(PostBug());
    }

    private IEnumerator PostBug() {
        string url = "http://www.feedback-site.example/mobile/feedback_post";

        WWWForm fm = new WWWForm();
        fm.AddField("lang", "en_US");
        fm.AddField("gid", 31);
        fm.AddField("uid", PlayerManager.PlayerInfo.Uid);
        fm.AddField("uname", PlayerManager.PlayerInfo.nickname);
        fm.AddField("pf", "facebook");
        fm.AddField("cboType", 4);
        fm.AddField("txtText", bugContent.text);

        WWW postReq = new WWW(url, fm);

        // Yielding the WWW suspends the coroutine until the request finishes, so error and text
        // are read only after completion.
        yield return postReq;

        string backError = string.Empty;
        bool successed = false;

        // A report succeeds only when there is no transport error, the reply decodes to a JSON
        // object and its "status" is 1. A missing status counts as 0, which is failure.
        if(postReq.error == null) {
            Hashtable result = MiniJSON.jsonDecode(postReq.text.Trim()) as Hashtable;

            Debug.Log("Report Bug result:" + postReq.text);

            if(result != null) {
                int status = GameUtils.GetJsonIntSafely(result, "status", 0);
                if(status == 1) {
                    successed = true;
                } else {
                    successed = false;
                    //fail, get error message
                    if(result.ContainsKey("msg")) {
                        // A server "msg" becomes the failure alert text. Without one, the
                        // localized generic failure text is used below.
                        backError = result["msg"].ToString();
                    }
                }
            } else {
                successed = false;
            }
        } else {
            Log.Error("Report Bug Failed:" + postReq.error);

            successed = false;
        }

        if(successed) {
            Loading.SetActive(false);
            // Only the success alert clears the report text, and only once OK is pressed, so a
            // failed report keeps the typed text for another try.
            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform).SetContent(Localization.Get("bug_report_succ")).SetNegativeButton(false).SetPositiveButton(true, (obj) =>
            {
                bugContent.value = string.Empty;
            }).Show();
        } else {
            if(backError.Equals(string.Empty)) {
                backError = Localization.Get("bug_report_failed");
            }

            Loading.SetActive(false);
            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform).SetContent(backError).SetNegativeButton(false).SetPositiveButton(true).Show();
        }
    }

    /// <summary>
    /// UI Action:Jump to online QA center
    /// </summary>
    public void GoToFeedbackCenter() {   
        string url = "http://www.feedback-site.example/mobile/help";
        Hashtable sign = DataUtil.Hash("lang", "en_US", "gid", "31", "uid", PlayerManager.PlayerInfo.Uid, "uname", PlayerManager.PlayerInfo.nickname, "pf", "facebook");
        // The field table is turned into the query string by EncryptLoginVars and appended after
        // "?".
        string requestUrl = url + "?" + StringTools.EncryptLoginVars(sign);

        ExternalInterface.StartFeedbackPage(requestUrl);
    }
}
