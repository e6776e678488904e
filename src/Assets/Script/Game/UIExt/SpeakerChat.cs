/*
 * Drives the broadcast speaker chat window. It shows the player's remaining speaker count, sends a
 * typed message to the server, and appends received broadcasts to a text list. Start registers
 * ReceiverMessage with the game proxy for both the send and the receive tag and replays the static
 * history, and OnDestroy removes both registrations. Close only deactivates the object, so the
 * handlers stay registered while the window is hidden.
 */
using System.Collections;


using UnityEngine;

public class SpeakerChat : MonoBehaviour
{
    public enum TYPE { SERVER = 0, USER = 1 }

    public UILabel speakerCount;

    public UIInput inputMessage;

    public UITextList chatList;

    /// <summary>
    /// Static, so it outlives any window instance; Start copies its entries into the list.
    /// </summary>
    public static BetterList<string> cachedChatHistory = new BetterList<string>();

    void Start()
    {

        speakerCount.text = PlayerManager.PlayerInfo.Speakers.ToString();
        GameApplication.sGameProxy.RegisterSendSpeakerMsg((int)GameNativeProxy.SpeakMessageTag.SEND_MSG , ReceiverMessage);

        GameApplication.sGameProxy.RegisterReceiveSpeakerMsg((int)GameNativeProxy.SpeakMessageTag.RECEIVE_MSG, ReceiverMessage);

        //initial
        for (int i = 0; i < cachedChatHistory.size; i++)
        {
            chatList.Add(cachedChatHistory[i]);
        }
    }

    /// 发送喇叭消息
    public void SendSpeakerMessage(string msg)
    {
        // Empty input, and a speaker count of zero or less, are each rejected with a five-second
        // toast before anything is sent.
        if (string.IsNullOrEmpty(msg))
        {
            Toast.Build().SetContent(Localization.Get("empty_chat_content_hint")).Show(5);
            return;
        }

        if (PlayerManager.PlayerInfo.Speakers <=0)
        {
            Toast.Build().SetContent(Localization.Get("send_speaker_failed")).Show(5);
            return;
        }

        // The local speaker count is not changed here; the label is refreshed when the proxy
        // reports the send.
        GameApplication.SendCmdToServer(CmdType.CMD_LABA, msg);

        //清空输入栏
        inputMessage.value = string.Empty;
       

        //关闭窗口
        Close();
    }
    public void ReceiverMessage(int tag , object[] data )
    {

        if (tag == (int)GameNativeProxy.SpeakMessageTag.SEND_MSG)
        {
            //不管是自己发送，还是收到的广播消息，都更新一次喇叭数量
            speakerCount.text = PlayerManager.PlayerInfo.Speakers.ToString();
        }
        else if (tag == (int)GameNativeProxy.SpeakMessageTag.RECEIVE_MSG)
        {

            // The first data item must be a Hashtable; anything else is ignored.
            var msgObj = data[0] as Hashtable;
            if (msgObj != null)
            {
                int type = GameUtils.GetJsonIntSafely(msgObj,"type", 0);
                string info = GameUtils.GetJsonStringSafely(msgObj, "info", string.Empty);
                string username = string.Empty;

                // Type 0 is shown as GM, and type 1 uses the URL-decoded nn field. Any other type
                // leaves the name empty, which gives lines such as ": text".
                if (type == (int)TYPE.SERVER)
                {
                    username = "GM";
                }
                else if (type == (int)TYPE.USER)
                {
                    username = StringTools.urlDecode(GameUtils.GetJsonStringSafely(msgObj, "nn", string.Empty));
                }

                Log.RichDebug("Speaker:" + username + "|" + type + "|" + info);
                
                //添加一条信息到列表
                string concat = username + ": " + info;
                
                chatList.Add(concat);
                speakerCount.text = PlayerManager.PlayerInfo.Speakers.ToString();
            }

        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        GameApplication.sGameProxy.UnRegisterSendSpeakerMsg(ReceiverMessage);
        GameApplication.sGameProxy.UnRegisterReceiveSpeakerMsg(ReceiverMessage);
    }
}
