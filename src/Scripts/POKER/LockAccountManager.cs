/*
 * Shows a dialog for a locked-account reply and, on confirm, may open the help center feedback
 * page. toShowLockTip parses the JSON, keeps state, nickname and uid in static fields, dismisses
 * the loading tip and builds the dialog. The positive button calls toJumpFeedBack, which opens
 * feedback only when the stored state is "2".
 */
using System;
using System.Collections;
using UnityEngine;

public class LockAccountManager
{

    private const string HELP_CENTER_URL = "http://www.helpcenter.example/mobile/";

    private static string uid = string.Empty;
    private static string nickName = string.Empty;
    private static string state = string.Empty;

    public static void toShowLockTip(string data)
    {
        // Each key read below must be present: the Hashtable indexer gives null for a missing key,
        // and ToString on it throws.
        Hashtable hashTable = MiniJSON.jsonDecode(data) as Hashtable;
        string error = hashTable["error"].ToString();
        string action = hashTable["action"].ToString();
        state = hashTable["state"].ToString();
        nickName = hashTable["nickname"].ToString();
        uid = hashTable["uid"].ToString();
        TipsLoading.onlyOne.Dismiss(false);
        AlertDialogBuilder.Builde(GameObject.Find("Panel").transform).SetContent(error+"\n"+action)
        .SetNegativeButton(true, null).SetPositiveButton(true, delegate(GameObject go) {
            toJumpFeedBack(nickName,uid);
        }).Show();
    }

    private static void toJumpFeedBack(string nickName, string uid)
    {
        // For any state other than "2", confirming just closes the dialog.
        if (state.Equals("2"))
        {
            feedbackClick(nickName, uid);
        }
    }

    public static void feedbackClick(string nickname,string uid)
    {
        string helpCenterHefUrl = HELP_CENTER_URL + "help";
        // The query combines fixed lang, gid and pf values with the given uid and nickname, is
        // passed through StringTools.EncryptLoginVars, and is appended after "?".
        string paramStr = StringTools.EncryptLoginVars(
                DataUtil.Hash("lang", "en_US", "gid", "31", "uid", uid,
                "uname", nickname, "pf", "facebook"));

        Debug.LogError("____________#:"+helpCenterHefUrl +  paramStr);
        ExternalInterface.StartFeedbackPage(helpCenterHefUrl + "?" + paramStr);
    }
}
