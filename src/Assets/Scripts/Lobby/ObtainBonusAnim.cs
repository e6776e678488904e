/*
 * Shows a short reward popup. The public methods put a localized, formatted amount into the label
 * and then run one shared animation. The node grows from zero width while the panel fades in over
 * half a second, and the "Obtain" sound plays. The node hides itself one second after the tween
 * ends.
 */
using UnityEngine;

/// <summary>
/// 类型 ： MonoBehaviour
/// 描述 ： 获得奖励时的动画，一个叉子加一个文字标签
/// </summary> 

public class ObtainBonusAnim : MonoBehaviour
{
    //--------------------------
    // 各节点
    //-------------------------
    #region 各节点
    public UILabel goldDesc;
    public UIPanel panel;
    #endregion

    //--------------------------
    // 公共接口
    //-------------------------
    #region 公共接口
    /// <summary>
    /// 获得筹码 
    /// </summary>
    /// <param name="golds"></param>
    public void ObtainJettons(long golds)
    {
        // The localized text is used as a composite format string, so the amount fills its {0}
        // placeholder.
        goldDesc.text = string.Format(Localization.Get("obtain_golds"), golds);
        StartAnim();
    }

    /// <summary>
    /// 获得星星
    /// </summary>
    /// <param name="stars"></param>
    public void ObtainStars(int stars)
    {
        goldDesc.text = string.Format(Localization.Get("obtain_star"), stars);
        StartAnim();
    } 
    #endregion

    //--------------------------
    // 私有方法
    //--------------------------
    #region 私有方法
    /// <summary>
    /// 开始动画
    /// </summary>
    private void StartAnim()
    {
        // 初始化状态
        transform.localScale = new Vector3(0f, 1f, 1f);
        panel.alpha = 0f;
        gameObject.SetActive(true);

        TweenFunc.Begin(gameObject, 0.5f, (factor, isFinished) =>
        {
            // Scale is lerped from its current value on each step rather than from zero, so it
            // reaches full size sooner than the alpha fade does.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, factor);
            panel.alpha = Mathf.Lerp(0f, 1f, factor);

            if (isFinished)
            {
                FrameDelayCall.AddTime(() =>
                {
                    gameObject.SetActive(false);
                }, 1f);
            }
        });
        GameApplication.AudioController.PlayAudioEffect("Obtain", 1f);
    } 
    #endregion
}
