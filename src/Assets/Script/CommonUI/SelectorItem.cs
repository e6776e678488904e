/*
 * Makes one tab button inside a SelectorWidget: on wake it finds the widget on its parent, sizes a
 * click collider to the widget's itemSize and sets a click sound, and on click asks the widget to
 * select its index, with the sliding mask or, when isChange is set, directly. The widget calls
 * SetSelected and SetUnSelected back to swap the sprite and title color and to run onSelectTab.
 */
using UnityEngine;

public class SelectorItem : MonoBehaviour
{

    public UILabel title;
    public UISprite sprite;
    public GameObject content;
    public int index;
    public bool isChange;
    public EventDelegate onSelectTab;
    public Color32 titleSelColor = Color.white;
    public Color32 titleUnselColor = Color.black;
    private SelectorWidget parent;
    void Awake()
    {
        // The item must be a direct child of the widget; with none found, setup is skipped and
        // clicks do nothing.
        parent = transform.parent.GetComponent<SelectorWidget>();

        if (parent == null)
        {
            Log.Error("SelectorItem should be contained in a SelectorWidget.");
        }
        else
        {
            // Items with isChange skip collider setup and keep whatever collider they already
            // have.
            if (!isChange)
            {
                BoxCollider box = GetComponent<BoxCollider>();
                // Components are added only in play mode.
                if (box == null && Application.isPlaying)
                {
                    box = gameObject.AddComponent<BoxCollider>();
                }
                if (box != null)
                {
                    box.center = Vector2.zero;
                    box.size = new Vector2(parent.itemSize.x, parent.itemSize.y);
                }
            }
            ButtonEffect effect = GetComponent<ButtonEffect>();
            if (effect == null && Application.isPlaying)
            {
                effect = gameObject.AddComponent<ButtonEffect>();
            }
            effect.onClickAudio = Resources.Load<AudioClip>("Audio/common_botton");
        }
    }
    void OnClick()
    {
        SelectThis();
    }


    public void SelectThis()
    {
        if (parent != null)
        {
            if (!isChange)
                parent.OnItemSelectWithMask(index);
            else
                parent.OnItemSelect(index);
        }
    }

    public void SetSelected()
    {
        if (sprite != null)
        {
            sprite.spriteName = parent.selectedSprite;
            if (!sprite.enabled)
            {
                sprite.enabled = true;
            }
        }
        if (title != null)
        {
            title.color = titleSelColor;
        }

        if (onSelectTab != null)
        {
            onSelectTab.Execute();
        }
    }

    public void SetEntertainment()
    {
        if (parent != null)
        {
            // Selects the tab at index 1 directly, without the mask.
            parent.OnItemSelect(1);
        }
    }

    public void SetRoomList()
    {
        // Calls the hall manager rather than the widget.
        GameApplication.sHallManager.FastStart();
    }

    public void BackRoomList()
    {
        if (parent != null)
        {
            parent.OnItemSelect(0);
        }
    }
    /// <summary>
    /// With no sprite assigned this returns before the title color is reset; an empty
    /// unselectedSprite hides the sprite instead of renaming it.
    /// </summary>
    public void SetUnSelected()
    {
        if (sprite == null)
        {
            return;
        }
        if (!string.IsNullOrEmpty(parent.unselectedSprite))
        {
            sprite.spriteName = parent.unselectedSprite;
        }
        else
        {
            sprite.enabled = false;
        }
        if (title != null)
        {
            title.color = titleUnselColor;
        }
    }
}
