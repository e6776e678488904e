/*
 * Turns a click on one prop into a server request: it folds the fan away, then sends the prop only
 * if the owner's in-game gold is above the room's lowGolds and no all-in is in progress, otherwise
 * it shows a toast.
 */
using UnityEngine;

/// <summary>
/// 道具分类器。负责将点击操作转发给道具的持有者
/// </summary>
/// <seealso cref="UnityEngine.MonoBehaviour" />
public class GamePropItem : MonoBehaviour
{
    public GameProp gameProp;
    public GamePropAnim.PropCategory category;

    void OnClick()
    {
        Log.Error("User Prop to:" + ((int)category).ToString().PadLeft(2, '0') + "|" + (gameProp.player != null ? gameProp.player.Player.Uid : null));
        gameProp.Collapsing();
        //发道具要条件
        InGamePlayerWidget p = gameProp.player;
        if (p == null) return;
        if (gameProp.player.Player.goldInGame <= GameApplication.sInGameNotifier.Room.lowGolds)
        {
            Toast.Build().SetContent(Localization.Get("prop_send_limit_1")).Show(5f);
        }
        else
        {
            if (GameApplication.sInGameScreen.HasAllIn)
            {
                Toast.Build().SetContent(Localization.Get("prop_send_limit_2")).Show(5f);

            }
            else
            {
                // The payload is the category padded to two digits, a pipe, then the owner's Uid;
                // category 3 gives "03|" followed by the Uid.
                GameApplication.SendCmdToServer(CmdType.CMD_PROP, ((int)category).ToString().PadLeft(2, '0') + "|" + gameProp.player.Player.Uid);
                Debug.LogError("__________#_____#___向谁发送道具啊:" + gameProp.player.Player.Uid);
            }

        }
    }
}
