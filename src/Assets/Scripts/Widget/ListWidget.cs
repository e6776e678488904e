/*
 * Single-column scrolling list built on UIWidget. OnInit adds a UIPanel, UITable and UIScrollView,
 * then schedules a Reposition in LateUpdate. Reposition re-registers every child as an item and
 * grows a shared item size from each item's child widgets. It then soft-clips the panel to show
 * maxItemsInShow items before laying the table out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ListWidget : UIWidget 
{
    public int _maxItemsInShow = 5;

    private Transform _transform;
    private UITable _container;
    private UIPanel _panel;

    private UIScrollView _scroller;

    /// <summary>
    /// The running maximum width and height over all items ever added. It only grows and is never
    /// reset by Reposition.
    /// </summary>
    private Vector2 _itemSize;

    public Vector2 padding = Vector2.zero;
    public bool repositionNow = false;

    /// <summary>
    /// The local-to-world matrix captured at init. Clip centres are mapped through it, so they stay
    /// at the world position the widget had at init.
    /// </summary>
    private Matrix4x4 widgetBaseMatrix;

    private static Vector2 CLIP_SOFTNESS = new Vector2(1f, 40);


    public int maxItemsInShow
    {
        get
        {
            return _maxItemsInShow;
        }
        set
        {
            if(_panel != null)
            {
            }
            _maxItemsInShow = value;
        }
    }

    List<Transform> _items = new List<Transform>();

    public List<Transform> items 
    {
        set
        {
            // The assigned list is appended to _items rather than replacing it.
            AddItems(value);
        }

        get
        {
            return this._items;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        _transform = this.transform;
        _panel = GameUtils.GetAddComponentExt<UIPanel>(gameObject);
        _container = GameUtils.GetAddComponentExt<UITable>(gameObject);
        _scroller = GameUtils.GetAddComponentExt<UIScrollView>(gameObject);
        widgetBaseMatrix = _transform.localToWorldMatrix;
        this.Init();

        repositionNow = true;
    }

    void LateUpdate()
    {
        if (this.repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    void Init()
    {
        if (_container != null)
        {
            _container.columns = 1;
            _container.direction = UITable.Direction.Down;
            _container.padding = this.padding;
        }

        if (_scroller != null)
        {
        }
    }

    public void AddItem(Transform item)
    {
        if(item != null)
        {
            GameUtils.InitTransform(item, _transform);
            this._items.Add(item);

            // UIDragScrollView lets a drag that starts on the item scroll the shared scroller.
            UIDragScrollView ddsv = GameUtils.GetAddComponentExt<UIDragScrollView>(item.gameObject);
            if (ddsv != null)
            {
                ddsv.scrollView = _scroller;
            }

            float maxHeight = 0;
            float maxWidth = 0;

            // Only the item's direct children that have a UIWidget are measured.
            foreach (Transform temp in item)
            {
                UIWidget widget = temp.GetComponent<UIWidget>();
                if (widget == null)
                { 
                    continue;
                }

                maxWidth = Mathf.Max(widget.width, maxWidth);
                maxHeight = Mathf.Max(widget.height, maxHeight);
            }
            _itemSize.x = Mathf.Max(_itemSize.x, maxWidth);
            _itemSize.y = Mathf.Max(_itemSize.y, maxHeight);
            BoxCollider cc = GameUtils.GetAddComponentExt<BoxCollider>(item.gameObject);
            // The collider uses the running maximum at this moment. Earlier items keep smaller
            // colliders until the next Reposition re-adds them all.
            cc.size = new Vector3(_itemSize.x, _itemSize.y, 0);
        }
    }

    public void AddItems(Transform[] items)
    {
        if (items == null || items.Length <= 0)
        {
            return;
        }

        foreach (Transform temp in items)
        {
            AddItem(temp);
        }
    }

    public void AddItems(List<Transform> itemArray)
    {
        if (itemArray == null || itemArray.Count <= 0)
        {
            return;
        }
        AddItems(itemArray.ToArray());
    }

    public void RemoveItems(Transform item)
    {
        if (items.Contains(item))
        {
            // This only drops the item from the list. It stays a child, so the next Reposition
            // adds it again.
            this.items.Remove(item);
        }
    }

    public void Reposition()
    {
    
        // Items are rebuilt from the current children, so children added or removed directly are
        // picked up here.
        this._items.Clear();
        List<Transform> itemList = new List<Transform>();
        foreach(Transform tran in this.transform)
        {
            itemList.Add(tran);
        }
        AddItems(itemList);

        if (_panel != null)
        {
            _panel.clipping = UIDrawCall.Clipping.SoftClip;
            _panel.clipSoftness = CLIP_SOFTNESS;

            Vector3 scale = _panel.transform.lossyScale;
            if (!IsUniform(scale))
            {
                // Scales local y and z by x/y and x/z so the panel's lossy scale matches x on
                // every axis. For example, a lossy scale of (2,1,1) doubles local y and z.
                float xy = scale.x / scale.y;
                float xz = scale.x / scale.z;
                Vector3 tempScale = _panel.transform.localScale;
                tempScale.y *= xy;
                tempScale.z *= xz;
                _panel.transform.localScale = tempScale;
            }

            float w = _itemSize.x + 2 * CLIP_SOFTNESS.x;
            // For example, an item size of (200,60), padding.y 10 and 5 items give w = 202 and h =
            // 350. With direction Down, yMin = -175 and xMin = 101.
            float h = _itemSize.y * _maxItemsInShow + padding.y * _maxItemsInShow;

            float xMin = w / 2;
            float yMin = 0;

            if(_container.direction == UITable.Direction.Down)
            {
                yMin = -1 * h / 2;
            }
            else if(_container.direction == UITable.Direction.Up)
            {
                yMin = h / 2;
            }
            Vector4 panelClipRange = widgetBaseMatrix * new Vector4(xMin, yMin, 0, 1f);
            panelClipRange = _transform.worldToLocalMatrix * panelClipRange;
            panelClipRange.z = w;
            // The clip height adds the 40-unit softness on both sides, so 350 becomes 430.
            panelClipRange.w = h + 2 * CLIP_SOFTNESS.y;
            _panel.clipRange = panelClipRange;
        }

        if(_container != null)
        {
            _container.padding = padding;
            // Padding is copied again because it is public and may have changed since Init.
            _container.Reposition();
        }
    }

    private bool IsUniform(Vector3 scale)
    {
        return Mathf.Approximately(scale.x, scale.y) && Mathf.Approximately(scale.x, scale.z);
    }
}
