// Replacement for NGUI 3.6: UISprite, a widget showing one sprite of an atlas by name.

using UnityEngine;

public class UISprite : UIBasicSprite
{
	[HideInInspector][SerializeField] UIAtlas mAtlas;
	[HideInInspector][SerializeField] string mSpriteName;

	[System.NonSerialized] protected UISpriteData mSprite;
	[System.NonSerialized] bool mSpriteSet = false;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				mSpriteSet = false;
				mSprite = null;

				// As NGUI: a sprite without a name takes the atlas's first sprite.
				if (string.IsNullOrEmpty(mSpriteName))
				{
					if (mAtlas != null && mAtlas.spriteList.Count > 0)
					{
						SetAtlasSprite(mAtlas.spriteList[0]);
						mSpriteName = mSprite.name;
					}
				}
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		// Unlike NGUI, which also marks the widget changed so it is redrawn, this setter only
		// clears the cached sprite.
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				if (string.IsNullOrEmpty(mSpriteName)) return;
				mSpriteName = "";
				mSprite = null;
				mSpriteSet = false;
			}
			else if (mSpriteName != value)
			{
				mSpriteName = value;
				mSprite = null;
				mSpriteSet = false;
			}
		}
	}

	/// <summary>Whether the sprite exists in the atlas.</summary>
	public bool isValid { get { return GetAtlasSprite() != null; } }

	public override Material material { get { return (mAtlas != null) ? mAtlas.spriteMaterial : null; } }

	public override Texture mainTexture { get { return (mAtlas != null) ? mAtlas.texture : null; } }

	/// <summary>The atlas data of the current sprite, or null.</summary>
	public UISpriteData GetAtlasSprite ()
	{
		if (!mSpriteSet) mSprite = null;

		if (mSprite == null && mAtlas != null)
		{
			if (!string.IsNullOrEmpty(mSpriteName))
			{
				UISpriteData sp = mAtlas.GetSprite(mSpriteName);
				if (sp == null) return null;
				SetAtlasSprite(sp);
			}

			if (mSprite == null && mAtlas.spriteList.Count > 0)
			{
				UISpriteData sp = mAtlas.spriteList[0];
				if (sp == null) return null;
				SetAtlasSprite(sp);
				mSpriteName = sp.name;
			}
		}
		return mSprite;
	}

	protected void SetAtlasSprite (UISpriteData sp)
	{
		mSpriteSet = true;
		mSprite = sp;
		if (sp != null) mSpriteName = sp.name;
	}

	/// <summary>
	/// As NGUI: rounds the position, resets the scale, and (for simple, filled or borderless sprites) sizes the
	/// widget to the sprite's size plus padding, rounded up to even numbers. NGUI also requires the atlas texture
	/// to be loaded; here the sprite data is enough.
	/// </summary>
	public override void MakePixelPerfect ()
	{
		if (!isValid) return;
		base.MakePixelPerfect();
		if (mType == Type.Tiled) return;

		UISpriteData sp = GetAtlasSprite();
		if (sp == null) return;

		if (mType == Type.Simple || mType == Type.Filled || !sp.hasBorder)
		{
			int x = sp.width + sp.paddingLeft + sp.paddingRight;
			int y = sp.height + sp.paddingTop + sp.paddingBottom;
			if ((x & 1) == 1) ++x;
			if ((y & 1) == 1) ++y;
			width = x;
			height = y;
		}
	}
}
