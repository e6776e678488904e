/*
 * Shows a player's sideshow request and sends the reply to the server, then hides itself.
 */
using UnityEngine;

public class RequestCompare : MonoBehaviour
{
    public UILabel DESClabel;
    void Start()
    {

    }
    /// <summary>
    /// 设置显示文字。
    /// </summary>
    /// <param name="descValue">玩家名字</param>
    public void SetDESC(string descValue)
    {
        DESClabel.text = descValue + "  requested you for sideshow.";
    }

    public void OkClick()
    {
        Debug.LogError("________同意比牌CMD_BACKPARE");
        // The reply is sent as "1" to accept, while CancelClick sends "0" with the same command.
        GameApplication.SendCmdToServer(CmdType.CMD_BACKPARE, "1");
        HideRequest();


    }
    public void CancelClick()
    {
        Debug.LogError("________反对比牌");
        GameApplication.SendCmdToServer(CmdType.CMD_BACKPARE, "0");
        HideRequest();
    }
    private void HideRequest()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {

    }
}
