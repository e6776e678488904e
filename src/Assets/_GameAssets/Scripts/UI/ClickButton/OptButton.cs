/*
 * Drives the table's action buttons. Each button registers itself on init in a static map keyed by
 * its action, and the static methods look buttons up there to enable, disable or relabel them.
 * Enabling and disabling go through SetActive into the optState setter, which recolours child
 * widgets, swaps the all-in and show buttons with a sibling background, or toggles the collider. A
 * click sends the button's action to the game screen, turning a call into a double raise when the
 * player's own call amount exceeds the current one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OptButton : UIButton
{
    /// <summary>
    /// 操作动作
    /// </summary>
    public enum Action
    {
        /// <summary>
        /// Values are powers of two, but the code here uses each one only as a single key in
        /// sOptButtons, never combined.
        /// </summary>
        ACT_NULL = 0,
        ACT_RAISE = 1, // 加注
        ACT_CALL = 2, // 跟注
        ACT_CHECK = 4, // 让牌
        ACT_COMPARE = 8, // 比牌
        ACT_SHOW = 16, // 开牌
        ACT_ALL_IN = 32, // 孤注一掷
        ACT_FOLD = 64, // 弃牌
        ACT_SWITCH = 128, // 切牌
        ACT_AUTO_CALL = 256, //自动跟注
        ACT_RAISEx2 = 512,
        ACT_RAISEx4 = 1024,
    }

    public Action action;

    public UISprite indicatorIcon;

    public UIAtlas indicatorAtlas;

    public string normalIcon;

    public string disableIcon;

    /// <summary>
    /// Holds one button per action; a later button with the same action replaces the earlier one in
    /// OnInit.
    /// </summary>
    public static Dictionary<Action, OptButton> sOptButtons = new Dictionary<Action, OptButton>();
    public static void DisableOptButtons()
    {
        Debug.LogError("_________隐藏所有按钮***:");
        foreach (Action act in sOptButtons.Keys)
        {
            DisableOptButton(act);
        }
    }

    public static void DisableOptButton(Action action)
    {
        if (action == Action.ACT_NULL) return;
        if (!sOptButtons.ContainsKey(action)) return;
        OptButton button = sOptButtons[action];
        if (button == null) return;
        // The auto-call button is not hidden while the game has started; it is switched back on
        // instead.
        if (action == Action.ACT_AUTO_CALL)
        {
            if (GameApplication.sInGameScreen.IsGameStarted)
            {
                button.SetActive(true);
                return;
            }
            button.SetActive(false);
            return;
        }
        button.SetActive(false);
    }

    public static void EnableOptButton(Action action)
    {
        // Show and compare share the compare button, so a request for show enables that entry.
        if (action == Action.ACT_SHOW) action = Action.ACT_COMPARE;
        if (action == Action.ACT_NULL || !sOptButtons.ContainsKey(action)) return;
        OptButton button = sOptButtons[action];
        if (action == Action.ACT_AUTO_CALL)
        {
            button.SetActive(true);
            return;
        }
        button.SetActive(true);
    }

    public static void SetCallLabel(Action action, bool HasCheckedCard = false)
    {
        if (action == Action.ACT_NULL || !sOptButtons.ContainsKey(action)) return;
        OptButton button = sOptButtons[action];
        // Only the call button has its label changed; it needs a child named "Label" with a
        // UILabel, showing "CHAAL" once cards are checked and "BLIND" otherwise.
        if (action == Action.ACT_CALL)
        {
            UILabel lable = button.transform.FindChild("Label").GetComponent<UILabel>();
            if (HasCheckedCard == true)
            {
                lable.text = "CHAAL";
            }
            else
            {
                lable.text = "BLIND";
            }
        }
    }

    public static void SetCompareLabel(Action action)
    {
        // The original action is kept because the show case is remapped to the compare button but
        // still decides the label text and InGameScreen.isShow.
        Action cache = action;
        if (action == Action.ACT_SHOW)
        {
            action = Action.ACT_COMPARE;
        }
        if (action == Action.ACT_NULL || !sOptButtons.ContainsKey(action)) return;
        OptButton button = sOptButtons[action];
        if (action == Action.ACT_SHOW || action == Action.ACT_COMPARE)
        {
            UILabel lable = button.transform.FindChild("Label").GetComponent<UILabel>();
            if (cache == Action.ACT_SHOW)
            {
                InGameScreen.isShow = true;
                lable.text = "SHOW";
            }
            else
            {
                InGameScreen.isShow = false;
                lable.text = "SIDE SHOW";
            }
        }
    }

    /// <summary>
    /// Setting a new state applies the UIButtonColor state, then matches the icon, colours and
    /// clickability to whether the state is Disabled.
    /// </summary>
    public UIButtonColor.State optState
    {
        get
        { return state; }

        set
        {
            // Repeated sets with the same state do nothing, so the sibling swapping below runs
            // only on real changes.
            if (value == state) return;
            SetState(value, true);

            bool active = value != State.Disabled;
            if (indicatorIcon != null)
            {
                indicatorIcon.spriteName = (active ? normalIcon : disableIcon);
            }
            UIWidget[] childs = transform.GetComponentsInChildren<UIWidget>();
            if (childs != null)
            {
                foreach (UIWidget widget in childs)
                {
                    // Widgets with zero alpha are left untouched so hidden children keep their
                    // colour.
                    if (widget.alpha > 0)
                    {
                        widget.color = active ? mDefaultColor : disabledColor;
                    }
                }
            }

            BoxCollider selfCollider = GetComponent<BoxCollider>();
            // All-in and show buttons are not disabled through their collider; the button object
            // is hidden and a sibling background object in the parent shown instead, after any
            // child named "TipLabel" under that background is destroyed.
            if (action == Action.ACT_ALL_IN)
            {
                GameObject SiblingItem = transform.parent.Find("All-inBg").gameObject;
                for (int i = 0; i < SiblingItem.transform.childCount; i++)
                {
                    if (SiblingItem.transform.GetChild(i).name == "TipLabel")
                    {
                        GameObject.Destroy(SiblingItem.transform.GetChild(i).gameObject);
                    }
                }
                if (optState == State.Disabled)//这样判断，因为在第一次点击的时候，我们切换不了状态。
                {
                    gameObject.SetActive(false);
                    SiblingItem.SetActive(true);

                }
                else
                {
                    SiblingItem.SetActive(false);
                    gameObject.SetActive(true);
                }

            }
            else if (action == Action.ACT_SHOW)
            {
                GameObject SiblingItem = transform.parent.Find("ShowCardsBg").gameObject;
                for (int i = 0; i < SiblingItem.transform.childCount; i++)
                {
                    if (SiblingItem.transform.GetChild(i).name == "TipLabel")
                    {
                        GameObject.Destroy(SiblingItem.transform.GetChild(i).gameObject);
                    }
                }
                if (optState == State.Disabled)//这样判断，因为在第一次点击的时候，我们切换不了状态。
                {
                    gameObject.SetActive(false);
                    SiblingItem.SetActive(true);
                }
                else
                {
                    SiblingItem.SetActive(false);
                    gameObject.SetActive(true);
                }
            }
            else
            {
                // Every other button stays visible and simply stops or starts receiving clicks.
                selfCollider.enabled = active ? true : false;
            }
        }
    }
    /// <summary>
    /// Only the Normal state counts as active, so hover or pressed states report false.
    /// </summary>
    public bool IsActive { get { return optState == State.Normal; } }

    protected override void OnInit()
    {
        base.OnInit();
        if (sOptButtons.ContainsKey(action))
        {
            sOptButtons[action] = this;
        }
        else
        {
            sOptButtons.Add(action, this);
        }

        if (indicatorIcon != null)
        {
            indicatorIcon.atlas = indicatorAtlas;
            indicatorIcon.spriteName = normalIcon;
            indicatorIcon.MakePixelPerfect();
        }
    }

    void OnClick()
    {
        Debug.LogError("________currentAction____:" + action + "______*:" + optState);
        // Clicks do nothing for the auto-call button and for any disabled button.
        if (action != Action.ACT_AUTO_CALL && optState != State.Disabled)
        {
            if (action == Action.ACT_CALL)
            {
                // For example, own amount 20 against current 10 sends a double raise; 10 against
                // 10 sends a plain call.
                if (ShowChipsManager.selfCallGolds > ShowChipsManager.currentCallGolds)
                {
                    Debug.LogError("__________________******:这个是raise：" + ShowChipsManager.selfCallGolds + "    ____callgolds:" + ShowChipsManager.currentCallGolds);
                    GameApplication.sInGameScreen.PlaceTableAction(Action.ACT_RAISEx2);
                }
                else
                {
                    Debug.LogError("__________________******:这个是call  call：" + ShowChipsManager.selfCallGolds + "    ____callgolds:" + ShowChipsManager.currentCallGolds);
                    GameApplication.sInGameScreen.PlaceTableAction(Action.ACT_CALL);
                }
            }
            else
            {
                GameApplication.sInGameScreen.PlaceTableAction(action);
            }
        }
    }

    /// <summary>
    /// The boolean maps to Normal or Disabled, and the optState setter does all the visual and
    /// collider work.
    /// </summary>
    public void SetActive(bool active)
    {
        optState = active ? State.Normal : State.Disabled;
    }
}
