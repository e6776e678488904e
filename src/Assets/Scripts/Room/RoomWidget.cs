/*
 * Shows one game room entry: setting roomInfo fills the ante and entry-limit labels, OnlineCount
 * and SetRoomOnLine drive the fill bars, head icons and hot marker, and OnClick either asks the
 * hall manager to enter the room or, in competition mode, shows an alert when the player's gold is
 * out of range. roomInfo must be set before OnlineCount or OnClick, because both read _roomInfo
 * with no null check. SetRoomOnLine calls GetFillAmount once per head slot, and both write the
 * shared lineHeadValue field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 游戏房间控件
public class RoomWidget : MonoBehaviour
{
    private const string ROOM_ICON_PREFIX = "icon_room_";
    /// <summary>
    /// Divisor for the online fill bar, so an online count of 100 alone fills it.
    /// </summary>
    public const int ROOM_CAPACITY = 100;

    public UILabel baseAnte;        // 底注
    public UILabel goldsLimit;      // 进入金币限制
    public UISprite recommondIcon;  //推荐图片
    public UISprite onlinePercent;  // 在线数量进度条
    public UILabel onlineNum;       // 在线人数
	public UISprite [] lineHeads;
    public GameObject hotObj;
    public GameObject competion_tag;//是否是比赛房间

    public bool is_competing = false;        //主要用于比赛

    RoomInfo _roomInfo = null;
    int mOnlineCount;   // 在线数量

    /// <summary>
    /// Scratch value shared by SetRoomOnLine and GetFillAmount; it keeps its last value between
    /// head slots.
    /// </summary>
    float lineHeadValue;

    public RoomInfo roomInfo
    {
        get { return _roomInfo; }
        set {
            _roomInfo = value;
            if (_roomInfo != null)
            {
                baseAnte.text = "BOOT VALUE : " + _roomInfo.baseAnte;
                goldsLimit.text = _roomInfo.enterConditionDesc;

                float len = 1 + _roomInfo.roomid * 0.5f;
                float multiple = UnityEngine.Random.Range(6f, 8f);
            }
        }
    }

    /// <summary>
    /// 是否显示推荐图片
    /// </summary>
    public bool IsRecommond
    {
        set { if (value) {
                recommondIcon.gameObject.SetActive(true);
            } else {
                recommondIcon.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 房间在线人数
    /// </summary>
    /// <value>The online count.</value>
    public int OnlineCount {
        set { mOnlineCount = value;
            // A per-room bonus is added to the ratio. For example, 50 online in room id 3 gives
            // 0.5 + 0.2 = 0.7.
            onlinePercent.fillAmount = mOnlineCount / (float)ROOM_CAPACITY + (5 - _roomInfo.roomid) * 0.1f;
            onlineNum.gameObject.SetActive(false);
        }
    }

    public float animDuration = 2.0f;          // 播放一次动画耗时
    void Start()
    {
    }

    public void OnClick()
    {
		
        // The room id is stored before the gold check, so it is set even when entry is refused.
        LoadingScene.currentRoomid = _roomInfo.roomid + "";
        LoadingScene.SetRoomId(_roomInfo.roomid + "", "1");
        Debug.LogError("____#:"+_roomInfo.roomidx);
        // In competition mode, entry is refused below lowGolds or above upGolds. An upGolds of 0
        // means there is no upper limit.
        if((is_competing && _roomInfo.lowGolds > PlayerManager.PlayerInfo.Golds) || (is_competing && PlayerManager.PlayerInfo.Golds > _roomInfo.upGolds && _roomInfo.upGolds != 0))
        {
            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
				.SetContent(Localization.Localize("competion_remind"))
                .SetPositiveButton(false)
                .SetNegativeButton(true)
                .Show();
        }else {
            GameApplication.sHallManager.PlaceEnterRoom(_roomInfo.roomid + "");
        }
    }

    void ShowRooomButton() {

        GameObject def =  transform.parent.parent.gameObject;

        if (def == null) {
            return;
        }
        
     
        
        // At 200000 gold or more, the grandparent panel moves 299 units left and its clip offset
        // moves 299 right.
        if (PlayerManager.PlayerInfo.Golds >= 200000) {


            def.transform.localPosition = new Vector3(-299, 0, 0);
            def.GetComponent<UIPanel>().clipOffset = new Vector2(299,0);

        } else {

            def.transform.localPosition = new Vector3(0, 0, 0);
			def.GetComponent<UIPanel>().clipOffset = new Vector2(0,0);
		}
    }

    /// <summary>
    /// Clears the sprite list.
    /// </summary>
    /// <param name="prefix">Prefix.</param>
    public void BuildSpriteList(string prefix)
    {
        mSpriteNames.Clear();
    }

    List<string> mSpriteNames = new List<string>();
    public void SetRoomOnLine(int lineCount) {

        // The count is raised by object name before the heads and the hot flag are worked out.
        if (gameObject.name.Equals("room1") || gameObject.name.Equals("room2")) {
            lineCount += 5;
        } 
        else if (gameObject.name.Equals("room3"))
        {
			lineCount += 1;
		}

		lineHeadValue = 0;
		// Slots 0 to 3 use steps of 5, slot 4 uses 10 and slot 5 uses 15. Slots past 5 keep the
		// previous slot's value.
		for (int i = 0; i < lineHeads.Length; i++)
		{
			if (i < 4)
			{
				lineHeadValue = GetFillAmount(lineCount, i, 5);
			}
			else if (i == 4)
			{
				lineHeadValue = GetFillAmount(lineCount, i, 10);
			}
			else if (i == 5)
			{
				lineHeadValue = GetFillAmount(lineCount, i, 15);
			}


			lineHeads[i].fillAmount = lineHeadValue;
		}

        // The hot flag uses the adjusted count.
        if (lineCount > 15)
        {
            hotObj.SetActive(true);
        }
        else
        {
            hotObj.SetActive(false);
        }

	}

    public float GetFillAmount(int lineCount, int i,int CValue)
    {

        // A slot is half full strictly between i*CValue and (i+1)*CValue, empty at or below
        // i*CValue, and full otherwise. For example, a count of 12 at i=2 with steps of 5 lies
        // between 10 and 15, so it gives 0.5.
        if (lineCount < (i + 1) * CValue && lineCount > i * CValue)
        {
            lineHeadValue = 0.5f;
        }
        else if (lineCount <= i * CValue)
        {
            lineHeadValue = 0;
        }
        else
        {
            lineHeadValue = 1;
        }


        return lineHeadValue;
    }


	void FireRoomIconAnim()
	{
		UITweener tweener = null;

		int count = mSpriteNames.Count;
		bool loop = false;
    }

}
