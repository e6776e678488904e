// Replacement for NGUI 3.6: UIAtlas, a texture (through its material) and the list of sprites it holds.

using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[HideInInspector][SerializeField] Material material;
	[HideInInspector][SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	/// <summary>The atlas texture (the material's main texture).</summary>
	public Texture texture { get { return (material != null) ? material.mainTexture : null; } }

	public List<UISpriteData> spriteList
	{
		get
		{
			if (mSprites == null) mSprites = new List<UISpriteData>();
			return mSprites;
		}
		set { mSprites = value; }
	}

	/// <summary>The sprite with this name, or null.</summary>
	public UISpriteData GetSprite (string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		List<UISpriteData> sprites = spriteList;

		for (int i = 0, imax = sprites.Count; i < imax; ++i)
		{
			UISpriteData s = sprites[i];
			if (s != null && s.name == name) return s;
		}
		return null;
	}
}
