/*
 * Provides the chat emote UI: pickable emote icons, predefined text messages, and the panels that
 * slide them in and out. SetupExpressionList builds ExpressionItem icons from the sprites of a
 * lazily loaded atlas. Clicking an icon passes its category and index to SendExpression and then
 * closes the panel. ShowExpression plays a received emote as a sprite animation under a given
 * parent. The static Messager state (panels, show and hide positions, cached atlases) is shared,
 * so each Close call relies on the matching Show call having stored its panel and positions first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region Expression System

/// <summary>
/// Clickable icon for one emote. Its sprite is derived from category and Index, so category has to
/// be set before Index.
/// </summary>
public class ExpressionItem : UIButtonScale
{
    public const string EMOJI_PREFIX = "emoji_";
    public const string EXPRESSION_PREFIX = "expression_";

    public enum Category
    {
        Emoji,
        Expression
    }

    public UISprite expressionIcon;
    public Category category;

    /// <summary>
    /// -1 means no emote; the setter stores it but leaves the sprite unchanged.
    /// </summary>
    private int _index = -1;
    public int Index
    {
        get
        {
            return _index;
        }
        set
        {
            // Assigning the current value does nothing, so the sprite name is not rebuilt.
            if (_index == value)
            {
                return;
            }

            _index = value;

            if (_index == -1)
            {
                return;
            }

            // Uses the shared expression atlas only when none is set, and reading it triggers that
            // atlas's lazy load.
            if (expressionIcon.atlas == null)
            {
                expressionIcon.atlas = Messager.sExpressionAtlas;
            }

            if (category == Category.Emoji)
            {
                // Index is zero-padded to two digits, so 7 gives emoji_07 and 12 gives emoji_12.
                expressionIcon.spriteName = EMOJI_PREFIX + _index.ToString().PadLeft(2, '0');
            }
            else if (category == Category.Expression)
            {
                expressionIcon.spriteName = EXPRESSION_PREFIX + _index.ToString().PadLeft(2, '0');
            }
        }
    }
    
    private void Start()
    {   
        if (!string.IsNullOrEmpty(expressionIcon.spriteName))
        {
            // Recovers the index from a sprite name preset on the prefab by parsing the text after
            // the last underscore, so expression_05 gives 5. It writes _index directly, bypassing
            // the setter, so the sprite name is left as it is.
            string[] splits = expressionIcon.spriteName.Split('_');
            try
            {
                _index = int.Parse(splits[splits.Length - 1]);
            }
            catch (Exception)
            {
                Log.Error("Can not Parse Expression from sprite name");
                // A name without a numeric tail leaves the item with no emote.
                _index = -1;
            }
        }
    }
    
    private void OnClick()
    {   
        // Sends _index as stored, so an item still at -1 sends -1.
        Messager.SendExpression(category, _index);
        Messager.CloseExpressPanel();
    }
}

public class Messager
{
    public const string EMOJI_ANIM_PREFIX = "";
    public const string EXPRESSION_ANIM_PREFIX = "expression_anim_";

    public const string CHAT_MSG_PREFIX = "chat_msg_";


    private static string[] _predefineMsgs;
    public static string[] PredefineMsgs
    {
        get
        {
            if (_predefineMsgs == null)
            {
                // Filled on first access with eight localization keys, chat_msg_1 through
                // chat_msg_8; the i + 1 makes the numbering start at 1.
                _predefineMsgs = new string[8];
                for (int i = 0; i < 8; i++)
                {
                    _predefineMsgs[i] = CHAT_MSG_PREFIX + (i + 1);
                }
            }
            return _predefineMsgs;
        }
    }

    static UIAtlas _sExpressionAtlas = null;
    public static UIAtlas sExpressionAtlas
    {
        get
        {
            // Loaded once on first access and cached in the static field; the two animation
            // atlases below follow the same pattern.
            if (_sExpressionAtlas == null)
            {
                var atlasPrefab = Res.LoadGameObject(Res.Prefabs.ATL_EXPRESSION,true);
                _sExpressionAtlas = atlasPrefab.GetComponent<UIAtlas>();
            }
            return _sExpressionAtlas;
        }
    }

    private static UIAtlas _sEmojiAnimAtlas;
    public static UIAtlas sEmojiAnimAtlas
    {
        get
        {
            if (_sEmojiAnimAtlas == null)
            {
                var atlasPrefab = Res.LoadGameObject(Res.Prefabs.ATL_EMOJI_ANIM, true);
                _sEmojiAnimAtlas = atlasPrefab.GetComponent<UIAtlas>();
            }
            return _sEmojiAnimAtlas;
        }
    }

    private static UIAtlas _sExpressionAnimAtlas;
    public static UIAtlas sExpressionAnimAtlas
    {
        get
        {
            if (_sExpressionAnimAtlas == null)
            {
                var atlasPrefab = Res.LoadGameObject(Res.Prefabs.ATL_EXPRESSION_ANIM, true);
                _sExpressionAnimAtlas = atlasPrefab.GetComponent<UIAtlas>();
            }
            return _sExpressionAnimAtlas;
        }
    }

    #region Expression List

    public static void SetupExpressionList(GameObject container,ExpressionItem.Category cat)
    {
        // Does nothing outside play mode, so the editor never gets these objects.
        if(!Application.isPlaying)
        {
            return;
        }

        // A throwaway template that carries the collider, sprite, item and drag components. Each
        // icon is a clone of it, and the template is destroyed at the end.
        GameObject template = new GameObject();
        template.layer = container.layer;

        BoxCollider bCollider = template.AddComponent<BoxCollider>();
        bCollider.size = new Vector3(100, 100, 0f);

        
        UISprite icon = template.AddComponent<UISprite>();
        icon.depth = 36;
        icon.atlas = sExpressionAtlas;

        ExpressionItem item = template.AddComponent<ExpressionItem>();
        item.expressionIcon = icon;

        UIDragScrollView drag = template.AddComponent<UIDragScrollView>();
        // The container's parent must carry the UIScrollView so that the icons can drag the list.
        drag.scrollView = container.transform.parent.GetComponent<UIScrollView>();

        string prefix = cat == ExpressionItem.Category.Emoji ? ExpressionItem.EMOJI_PREFIX : ExpressionItem.EXPRESSION_PREFIX;
        List<UISpriteData> allExp = sExpressionAtlas.spriteList;

        int index = 1;
        foreach (UISpriteData e in allExp)
        {
            if (e.name.StartsWith(prefix))
            {
                // Sprites that share the prefix but contain _anim_ are animation frames, not
                // icons, so they are skipped.
                if(e.name.Contains("_anim_"))
                {
                    continue;
                }

                GameObject exp = GameObject.Instantiate(template) as GameObject;
                exp.name = prefix + (index);
                GameUtils.InitTransform(exp.transform, container.transform);
                item = exp.GetComponent<ExpressionItem>();
                item.category = cat;
                // The index is a running counter that starts at 1 in atlas order; it is not read
                // from the matched sprite's name. The setter then names the sprite from the
                // counter, so the third match shows the prefix plus 03. category is set first
                // because the setter picks the prefix from it.
                item.Index = index++;
                (item.expressionIcon).MakePixelPerfect();
            }
        }

        // Enabling the table and calling Reposition lays out the clones just added.
        UITable table = container.GetComponent<UITable>();
        table.enabled = true;
        table.Reposition();

        template.SetActive(false);
        GameObject.DestroyImmediate(template);
    }
    #endregion

    #region Expression

    public static void ShowExpressionPanel(GameObject expPanel)
    {
        _sExpressionPanel = expPanel;
        
        Transform transf = expPanel.transform;

        // The current local position is taken as the shown position, and the hidden position is
        // 640 units below it. The panel starts hidden and tweens up over 0.5 seconds.
        showPos = transf.transform.localPosition;
        hidePos = GameUtils.MoveBy(showPos, Vector3.down, 640);
        transf.localPosition = hidePos;
        _sExpressionPanel.SetActive(true);

        UITweener tween = TweenPosition.Begin(expPanel, 0.5f, showPos);
        tween.method = UITweener.Method.EaseInOut;
        tween.SetOnFinished(
            delegate()
            {
                //recover position
                SelectorWidget sw = expPanel.GetComponentInChildren<SelectorWidget>();
                // Once the slide-in finishes, the selector inside the panel is reset.
                sw.ResetPosition();
            });
    }

    /// <summary>
    /// Written by ShowExpressionPanel and read by CloseExpressPanel, so Show must run first.
    /// </summary>
    static GameObject _sExpressionPanel;
    static Vector3 hidePos;
    static Vector3 showPos;
    public static void CloseExpressPanel()
    {
        Transform transf = _sExpressionPanel.transform;
        UITweener tween = TweenPosition.Begin(_sExpressionPanel, 0.5f, hidePos);
        tween.method = UITweener.Method.EaseInOut;
        tween.SetOnFinished(
            delegate()
            {
                // Once hidden, the panel is moved back to showPos while inactive, so the next
                // ShowExpressionPanel reads the shown position and not the hidden one. The finish
                // callback is then replaced with an empty one.
                _sExpressionPanel.SetActive(false);
                transf.localPosition = showPos;
                
                tween.SetOnFinished(
                    delegate()
                    {
                        
                    });
            });

    }
    //发送表情请求到服务器
    public static void SendExpression(ExpressionItem.Category category, int index)
    {
        // Builds a seven-character parameter: the index padded to two digits, then the category
        // number padded to five. For example, Emoji index 3 gives 03 followed by 00000, and
        // Expression index 12 gives 12 followed by 00001.
        string iconIndex = index.ToString().PadLeft(2, '0');
        string catIndex = ((int)category).ToString().PadLeft(5, '0');

        GameApplication.SendCmdToServer(CmdType.CMD_SMIL, iconIndex + catIndex);
    }

    //从服务器端接收到表情，然后播放
    public static void ShowExpression(Transform parent, ExpressionItem.Category category, int expressionIndex)
    {
        GameObject expressionAnim = null;
        UISpriteAnimation spriteAnim = null;

        // Reuses an existing Expression Anim child of parent when there is one, and otherwise
        // builds a new one.
        Transform expTransf = parent.FindChild("Expression Anim");
        if(expTransf != null)
        {
            expressionAnim = expTransf.gameObject;
        }

        if (expressionAnim == null)
        {
            expressionAnim = new GameObject("Expression Anim");
            GameUtils.InitTransform(expressionAnim.transform, parent);

            UISprite sprite = expressionAnim.AddComponent<UISprite>();
            sprite.atlas = category == ExpressionItem.Category.Emoji ? sEmojiAnimAtlas : sExpressionAnimAtlas;
            sprite.depth = 36;
            // Starts at 1x1; pixelSnap lets the animation resize the sprite to each frame.
            sprite.width = sprite.height = 1;

            spriteAnim = expressionAnim.AddComponent<UISpriteAnimation>();
            spriteAnim.loop = false;
            spriteAnim.pixelSnap = true;
            // The object destroys itself when the animation ends, so a later call builds a fresh
            // one.
            spriteAnim.onFinished = delegate(GameObject gObj)
            {
                gObj.SetActive(false);
                GameObject.Destroy(gObj);
            };            
        }
        else
        {
            spriteAnim = expressionAnim.GetComponent<UISpriteAnimation>();
            // A reused object only has its atlas switched, because its animation settings are
            // overwritten below.
            expressionAnim.GetComponent<UISprite>().atlas = category == ExpressionItem.Category.Emoji ? sEmojiAnimAtlas : sExpressionAnimAtlas;
        }
        
        // Emoji frames are named from the index minus one with an empty prefix, and expression
        // frames from the index itself. Emoji 3 gives 2_, and Expression 3 gives
        // expression_anim_3_.
        string prefix = category == ExpressionItem.Category.Emoji ? EMOJI_ANIM_PREFIX + (expressionIndex - 1) + "_" : EXPRESSION_ANIM_PREFIX + expressionIndex + "_";
        spriteAnim.namePrefix = prefix;
        // Counts the atlas sprites whose names start with the prefix; the count sets both speed
        // and repeats.
        int animFrameCount = GetAnimFrameCount(category == ExpressionItem.Category.Emoji ? sEmojiAnimAtlas : sExpressionAnimAtlas, prefix);
        //根据动画帧数，决定播放速率以及播放次数
        if (animFrameCount < 15)
        {
            if (category == ExpressionItem.Category.Emoji)
            {
                spriteAnim.framesPerSecond = 15;
            }
            else if (category == ExpressionItem.Category.Expression)
            {
                spriteAnim.framesPerSecond = 7;
            }
        }
        else
        {
            if (category == ExpressionItem.Category.Emoji)
            {
                spriteAnim.framesPerSecond = 25;
            }
            else if (category == ExpressionItem.Category.Expression)
            {
                spriteAnim.framesPerSecond = 15;
            }
        }
                
        // Short animations repeat more: 2 frames or fewer play 3 times, 3 to 7 frames play twice,
        // and 8 or more play once. For example, a 6-frame expression runs at 7 fps and plays
        // twice.
        if (animFrameCount <= 2)
        {
            spriteAnim.loopTimes = 3;
        }
        else if (animFrameCount < 8)
        {
            spriteAnim.loopTimes = 2;
        }
        else
        {
            spriteAnim.loopTimes = 1;
        }       
    }

    /// <summary>
    /// Scans the atlas's sprite list in a single pass and returns 0 when no name matches.
    /// </summary>
    static int GetAnimFrameCount(UIAtlas atlas, string prefix)
    {
        List<UISpriteData> allExp = atlas.spriteList;
        int count = 0;
        foreach (UISpriteData e in allExp)
        {
            if (e.name.StartsWith(prefix))
            {
                count++;
            }
        }
        return count;
    }
    #endregion

    #region ChatMsg

    /// <summary>
    /// Builds one clickable label for each predefined message key from the chat item prefab.
    /// </summary>
    public static void SetupMessageList(UITable layout)
    {
        GameObject template = Res.LoadGameObject(Res.Prefabs.CHAT_MSG_ITEM,true);

        int index = 0;
        foreach (string msg in PredefineMsgs)
        {
            if (msg.StartsWith(CHAT_MSG_PREFIX))
            {
                GameObject obj = GameObject.Instantiate(template) as GameObject;
                GameUtils.InitTransform(obj.transform, layout.transform);
                // Items are named by a 0-based counter, and the click handler parses that name
                // back, so chat_msg_1 sends 0 and chat_msg_8 sends 7.
                obj.name = (index++).ToString();

                UILabel label = obj.GetComponent<UILabel>();
                label.text = Localization.Get(msg);

                BoxCollider collider = obj.GetComponent<BoxCollider>();
                Vector3 size = collider.size;
                // Only the collider height is forced to 40; the width stays as in the prefab.
                size.y = 40;
                collider.size = size;

                UIEventListener listener = obj.GetComponent<UIEventListener>();
                listener.onClick = delegate(GameObject g)
                {
                    // Sends for player widget 0 and then slides the panel away.
                    SendChatMessage((GameApplication.sInGameScreen.playerWidgets)[0],int.Parse(g.name));
                    CloseChatMsgPanel();
                };
            }
        }
        // The loaded template is destroyed once all the clones exist.
        GameObject.Destroy(template);

        layout.Reposition();
    }

    static GameObject _sChatMsgPanel;
    static Vector3 chatMsgShowPos;
    static Vector3 chatMsgHidePos;
    public static void ShowChatMsgPanel(GameObject chatPanel)
    {
        _sChatMsgPanel = chatPanel;

        Transform transf = _sChatMsgPanel.transform;

        chatMsgShowPos = transf.transform.localPosition;
        
        // Works like the expression panel, except that it hides 640 units above the shown
        // position.
        chatMsgHidePos = GameUtils.MoveBy(chatMsgShowPos, Vector3.up, 640);
        transf.localPosition = chatMsgHidePos;
        _sChatMsgPanel.SetActive(true);

        UITweener tween = TweenPosition.Begin(_sChatMsgPanel, 0.5f, chatMsgShowPos);
        tween.method = UITweener.Method.EaseInOut;        
        tween.SetOnFinished(
            delegate()
            {

            });
    }

    public static void CloseChatMsgPanel()
    {
        Transform transf = _sChatMsgPanel.transform;

        UITweener tween = TweenPosition.Begin(_sChatMsgPanel, 0.5f, chatMsgHidePos);
        tween.method = UITweener.Method.EaseInOut;
        tween.SetOnFinished(
            delegate()
            {
                _sChatMsgPanel.SetActive(false);
                // Restoring the shown position while inactive keeps the next ShowChatMsgPanel from
                // reading the hidden position.
                transf.localPosition = chatMsgShowPos;
            });
    }

    static SocketGameProxy _sChatProxy;
    public static void SendChatMessage(InGamePlayerWidget player,int msgIndex)
    {
        // The game proxy is cast once and cached; the as cast gives null when the proxy is not a
        // SocketGameProxy.
        if(_sChatProxy == null)
        {
            _sChatProxy = GameApplication.sGameProxy as SocketGameProxy;    
        }
        Log.Error("Send Message:" + msgIndex);
        // The message index is sent to the server as decimal text.
        _sChatProxy.SendCmdToServer(CmdType.CMD_TCHT, msgIndex.ToString());
    }
    #endregion
    
    void Clean()
    {
        Res.Dump(Res.Prefabs.ATL_EXPRESSION, _sExpressionAtlas.gameObject);
        Res.Dump(Res.Prefabs.ATL_EMOJI_ANIM, _sEmojiAnimAtlas.gameObject);
    }
}

#endregion
