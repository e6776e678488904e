/*
 * Shows the cards each player revealed as rows that slide in one after another. RecordPokerData
 * stores the hands and winner, Show fills one row per stored player and starts a staggered tween
 * moving the title and rows to x = -200, and Dismiss plays that tween back, after which its finish
 * hides the rows through Reset. mIsShowing keeps Show and Dismiss alternating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PokerRecorder : MonoBehaviour
{

    public Transform title;
    public Transform[] pokerObjs;
    public UIGrid container;

    private PokerItem[] mPokers;
    private bool mIsShowing;

    public float singleDuration = 0.2f;
    public float showInterval = 0.1f;

    //记录玩家摊牌后的牌值
    private Dictionary<Player, string[]> mPokerRecord = new Dictionary<Player, string[]>();

    private UITweener showTween;

    private string winnerId;

    public class PokerItem
    {
        public GameObject gameObject;
        public Transform transform;
        public UILabel name;
        public UITexture avatar;
        public UISprite[] pokers;

        public bool isWinner
        {
            // Winner rows use the win background in white; every other row uses the plain
            // background tinted black.
            set
            {
                UISprite bg = transform.GetComponent<UISprite>();
                if (value)
                {
                    bg.spriteName = "bg_poker_recorde_win";
                    bg.color = Color.white;
                }
                else
                {
                    bg.spriteName = "bg_poker_type";
                    bg.color = Color.black;
                }
            }
        }

        public void SetName(string na)
        {
            name.text = na;
        }

        public void SetAvatar(Texture tex)
        {
            avatar.mainTexture = tex;
        }

        public void SetPokers(string[] cards)
        {
            // Each row shows exactly three cards; a null hand shows three unknown backs, otherwise
            // cards must hold at least three sprite names.
            if (cards == null)
            {
                for (int i = 0; i < 3; i++)
                {
                    pokers[i].spriteName = "poker_unknow";
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    pokers[i].spriteName = cards[i];
                }
            }
        }
    }

    public void Awake()
    {
        int pokerObjCount = pokerObjs.Length;
        mPokers = new PokerItem[pokerObjCount];
        for (int i = 0; i < pokerObjCount; i++)
        {
            mPokers[i] = new PokerItem();
            mPokers[i].gameObject = pokerObjs[i].gameObject;
            mPokers[i].transform = pokerObjs[i];
            mPokers[i].name = pokerObjs[i].FindChild("Name").GetComponent<UILabel>();
            mPokers[i].avatar = pokerObjs[i].FindChild("Avatar").GetComponent<UITexture>();
            // Inactive sprites are included so the card sprites are found even while their objects
            // are hidden.
            mPokers[i].pokers = pokerObjs[i].FindChild("PokerType").GetComponentsInChildren<UISprite>(true);
        }
    }

    private void Start()
    {
        Reset();
    }

    public void Show()
    {
        //避免动画冲突
        if (mIsShowing)
        {
            return;
        }
        int length = 0;
        //更新数据
        foreach (Player p in mPokerRecord.Keys)
        {
            if (p != null)
            {
                // Rows are filled in dictionary order, so the record must hold no more non-null
                // players than pokerObjs; rows past length stay hidden from Reset.
                mPokers[length].gameObject.SetActive(true);
                mPokers[length].SetName(p.nickname);
                mPokers[length].SetAvatar(p.cachedAvatar);
                mPokers[length].SetPokers(mPokerRecord[p]);
                mPokers[length].isWinner = p.Uid.Equals(winnerId);
                length++;
            }
        }
        container.Reposition();

        // With 3 rows, 0.2 and 0.1: duration 0.5, interOffset 0.2, showOffset 0.4; the title moves
        // over factor 0 to 0.4, row i starts at (i+1)*0.2, and the last row ends exactly at 1.
        float duration = singleDuration + length * showInterval;
        float interOffset = showInterval / duration;
        float showOffset = singleDuration / duration;
        Vector3 toPos = Vector3.zero;
        Vector3 srcPos = Vector3.zero;

        //动态显示
        showTween = TweenFunc.Begin(gameObject, duration, delegate (float factor, bool isFinished) {
            float subFactor = 0.0f;
            Transform trans = null;
            for (int i = length; i >= 0; i--)
            {
                if (i == length)
                {
                    subFactor = Mathf.Clamp01(factor / showOffset);
                    trans = title;
                }
                else
                {
                    subFactor = Mathf.Clamp01((factor - (i + 1) * interOffset) / showOffset);
                    trans = mPokers[i].transform;
                }
                srcPos = trans.localPosition;
                // Only x is driven, always from 0 to -200 wherever the row was, so y and z keep
                // the grid layout.
                srcPos.x = 0;
                toPos = srcPos;
                toPos.x = -200;
                trans.localPosition = Vector3.Lerp(srcPos, toPos, subFactor);
            }
            // On a forward finish mIsShowing is true and nothing resets; when the tween finishes
            // after Dismiss, rows are moved back and hidden.
            if (isFinished && !mIsShowing)
            {
                Reset();
            }
        });

        mIsShowing = true;
    }

    //动画完成前，再次调用该函数，会自动还原
    public void Dismiss()
    {
        if (!mIsShowing)
        {
            return;
        }
        if (showTween != null)
        {
            // Toggle turns the running tween back from its current point, so a dismiss mid-show
            // slides back from wherever the rows are.
            showTween.Toggle();
        }
        else
        {
            Reset();
        }
        mIsShowing = false;
    }

    private void Reset()
    {
        Vector3 pos = title.localPosition;
        pos.x = 0;
        title.localPosition = pos;
        for (int i = 0; i < mPokers.Length; i++)
        {
            pos = mPokers[i].transform.localPosition;
            pos.x = 0;
            mPokers[i].transform.localPosition = pos;
            mPokers[i].gameObject.SetActive(false);
        }
    }

    public void RecordPokerData(Dictionary<Player, string[]> pokerData, Player winner)
    {
        if (pokerData == null)
        {
            return;
        }
        // A null argument keeps the previous record; otherwise the record is replaced, and
        // winnerId is cleared first so no Uid from an earlier round lingers.
        mPokerRecord.Clear();
        winnerId = null;
        if (winner != null)
        {
            winnerId = winner.Uid;
        }
        foreach (Player p in pokerData.Keys)
        {
            if (mPokerRecord.ContainsKey(p))
            {
                mPokerRecord[p] = pokerData[p];
            }
            else
            {
                mPokerRecord.Add(p, pokerData[p]);
            }
        }
    }
}
