/*
 * Runs in the editor as well as in play mode. Every frame it resizes background to label's width,
 * height or both plus the padding. For example, a 120-wide label with paddingX 20 gives a 140-wide
 * background.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ImageLabel : MonoBehaviour
{
    public enum AlignType
    {
        ALIGN_HORIZENTAL, // 单行
        ALIGN_VERTICAL,   // 竖行
        ALIGN_BOTH        // 上述两种情况都会出现
    }

    public AlignType align = AlignType.ALIGN_HORIZENTAL;
    public UILabel label;
    public UISprite background;

    public int paddingX;
    public int paddingY;

    void Update()
    {
        if (align == AlignType.ALIGN_BOTH)
        {
            background.width = label.width + paddingX;
            background.height = label.height + paddingY;
        }
        else if(align == AlignType.ALIGN_HORIZENTAL)
        {
            background.width = label.width + paddingX;
        }
        else if(align == AlignType.ALIGN_VERTICAL)
        {
            background.height = label.height + paddingY;
        }
    }


}
