/*
 * A selectable item that must sit directly under a SelectorWidget. On wake it sizes a BoxCollider
 * to the widget's itemSize and makes sure a sprite and a ButtonEffect exist. A click passes its
 * index to the parent's OnItemSelect, and the parent's sprite names then drive how SetSelected and
 * SetUnSelected restyle it.
 */
using UnityEngine;

public class SelectorItem2 : MonoBehaviour
{
    public UISprite sprite;
    public UILabel title;
    public GameObject content;
    public int index;
	public EventDelegate onSelectTab;
    public Color32 titleSelColor = Color.white;
    public Color32 titleUnselColor = Color.black;
    /// <summary>
    /// Taken from the direct transform parent; when that has no SelectorWidget this stays null and
    /// SelectThis does nothing.
    /// </summary>
    private SelectorWidget parent;


    void Awake()
    {
        parent = transform.parent.GetComponent<SelectorWidget>();

        if (parent == null)
        {
            Log.Error("SelectorItem should be contained in a SelectorWidget.");
        }
        else
        {
            BoxCollider box = GetComponent<BoxCollider>();
            // Components are only added while playing, so the editor does not attach them.
            if (box == null && Application.isPlaying)
            {
                box = gameObject.AddComponent<BoxCollider>();
            }
            if (box != null)
            {
                box.center = Vector2.zero;
                box.size = new Vector2(parent.itemSize.x, parent.itemSize.y);
            }
            if(sprite == null){
                sprite = GetComponent<UISprite>();
                if(sprite == null && Application.isPlaying){
                    sprite = gameObject.AddComponent<UISprite>();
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
            parent.OnItemSelect(index);
        }
    }

    public void SetSelected()
    {
        sprite.spriteName = parent.selectedSprite;
        // SetUnSelected hides the sprite when no unselected sprite is named, so it is shown again
        // here.
        if(!sprite.enabled){
            sprite.enabled = true;
        }
        if(title != null)
        {
            title.color = titleSelColor;
        }
        if (onSelectTab != null)
        {
            onSelectTab.Execute();
        }
    }
    public void SetUnSelected()
    {
        // An empty name means unselected items show no sprite at all.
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
