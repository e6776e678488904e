/*
 * RollingSprites builds a column of maxItem sprites from the atlas names that start with
 * spritePrefix. After StartRolling, it scrolls them at a speed that eases linearly to zero over
 * rollingTime seconds. Each sprite that passes the border's lower edge wraps back to the top with
 * the next name. Start must run before rolling, since it creates the sprites and the limits.
 * SlotsFrame starts every column at once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RollingSprites : MonoBehaviour{
    
    public enum Direction { DOWN,UP}
    public Direction direction;
    public UIAtlas atlas;
    public string spritePrefix;

    public UIRect border;

    public float speed = 1.5f;        
    public float rollingTime = 5;
    public int maxItem = 3;
    public float cellHeight = 155;

    private float _costTime;
    private bool bRolling = false;
    private List<string> _spriteNames;    
    private UISprite[] _sprites;
    private int _index = -1;

    private
    float localLimit_Down;
    float localLimit_Up;

    void Start()
    {
        Assertor.Assert(maxItem > 0); 
        Assertor.Assert(!String.IsNullOrEmpty(spritePrefix));

        List<UISpriteData> list = atlas.spriteList;

        _spriteNames = new List<string>();
        foreach (UISpriteData spriteData in list)
        {
            if ( spriteData != null && spriteData.name.StartsWith(spritePrefix) )
            {
                _spriteNames.Add(spriteData.name);                         
            }
        }
        _spriteNames.Sort();
        // At least one atlas name must match the prefix, because the index is taken modulo the
        // name count.
        _index = UnityEngine.Random.Range(0, _spriteNames.Count) % _spriteNames.Count;

        _sprites = new UISprite[maxItem];
        for ( int i = 0; i < maxItem; i++)
        {
            GameObject go = new GameObject("sprite_"+i);            
            GameUtils.InitTransform(go.transform, transform);
            // For DOWN with maxItem 3 and cellHeight 155, the offsets are -155, 0 and 155, so
            // sprite 1 sits at the origin. UP flips the sign.
            GameUtils.MoveBy(go.transform, Vector3.up, (i-1) * ((direction == Direction.DOWN) ? 1 : -1 )* cellHeight);
            _sprites[i] = go.AddComponent<UISprite>();
            _sprites[i].atlas = atlas;
            // _index keeps growing and wraps through the modulo, so neighbouring sprites show
            // consecutive sorted names.
            _sprites[i].spriteName = _spriteNames[_index++ % _spriteNames.Count];
            _sprites[i].MakePixelPerfect();         
        }
        //计算框体的上限和下限
        Vector3 localPos = transform.InverseTransformPoint(border.worldCorners[0]);
        // NGUI's worldCorners[0] is bottom-left and [1] is top-left, so converting them to local
        // space gives the column's lower and upper limits.
        localLimit_Down = localPos.y;
        localPos = transform.InverseTransformPoint(border.worldCorners[1]);
        localLimit_Up = localPos.y;
    }

    void Update()
    {
        if (bRolling)
        {
            float delta = Time.deltaTime;
            float leftTime = rollingTime - _costTime;
            float moveDelta = 0;
            // For example, with speed 1.5 and rollingTime 5, at 2.5 s the lerp gives 0.75, which
            // is 750 units per second, or about 12.5 per frame at 60 fps.
            moveDelta = delta * Mathf.Lerp(speed, 0, _costTime/rollingTime) * 1000;
            
            if (direction == Direction.DOWN)
            {
                for ( int i = 0; i < maxItem; i++)
                {
                    Transform trans = _sprites[i].transform;
                    GameUtils.MoveBy(trans, Vector3.down, moveDelta);
                    Vector3 pos = trans.localPosition;
                    // A sprite wraps once its center is half its height below the lower limit. It
                    // moves up by maxItem*cellHeight (465 for 3 × 155), which keeps the spacing
                    // even.
                    if ( pos.y < localLimit_Down - Mathf.CeilToInt(_sprites[i].height / 2f))
                    {
                        GameUtils.MoveBy(trans, Vector3.up , maxItem*cellHeight);
                        _sprites[i].spriteName = _spriteNames[_index++ % _spriteNames.Count];
                    }
                }
            }
            else if (direction == Direction.UP)
            {

            }
            _costTime += delta;        
            
            // Resetting _costTime lets the next StartRolling begin again at full speed.
            if ( _costTime >= rollingTime)
            {
                bRolling = false;
                _costTime = 0;
            }
        }
    }

    public void StartRolling()
    {
        bRolling = true;
    }

    public void StopRolling()
    {
        // _costTime is not reset here, so a later StartRolling resumes at the eased speed where it
        // stopped.
        bRolling = false;
    }
}

public class SlotsFrame : UIFrame {


	public RollingSprites[] rollingItems;

	/// <summary>
	/// Every column starts together, but each stops after its own rollingTime.
	/// </summary>
	public void StartSlots(){
       foreach(RollingSprites spriteLine in rollingItems)
       {
           spriteLine.StartRolling();
       }
	}

}
