// Replacement for NGUI 3.6: UITexture, a widget showing a whole texture (or a material's texture).

using UnityEngine;

public class UITexture : UIBasicSprite
{
	[HideInInspector][SerializeField] Texture mTexture;
	[HideInInspector][SerializeField] Material mMat;

	public override Texture mainTexture
	{
		get
		{
			if (mTexture != null) return mTexture;
			if (mMat != null) return mMat.mainTexture;
			return null;
		}
		// Only stores the texture; NGUI also marks the widget changed.
		set { mTexture = value; }
	}

	public override Material material
	{
		get { return mMat; }
		set { mMat = value; }
	}

	/// <summary>As NGUI: rounds the position, resets the scale and sizes the widget to the texture (even numbers).</summary>
	public override void MakePixelPerfect ()
	{
		base.MakePixelPerfect();

		Texture tex = mainTexture;
		if (tex == null) return;

		int w = tex.width;
		int h = tex.height;
		if ((w & 1) == 1) ++w;
		if ((h & 1) == 1) ++h;
		width = w;
		height = h;
	}
}
