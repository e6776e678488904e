/*
 * Represents one selectable avatar sprite in an atlas. On start it finds its atlas rectangle and
 * texture, copies that region's pixels into a private texture, and finds the AvatarUploader among
 * its parents so clicks can be reported to it. The uploader later asks for that copy as PNG bytes,
 * and the copy is destroyed together with the component.
 */
using UnityEngine;

/// <summary>
/// Avatar item.
/// </summary>
public class AvatarItem : MonoBehaviour
{
	private UISprite sprite;
	private UISpriteData spriteData;
	private Texture2D mainTexture;
	/// <summary>
	/// Private copy of the sprite's pixels, created once in CacheTextureData and owned by this
	/// component until OnDestroy.
	/// </summary>
	private Texture2D textureData;
	public int radius = 10;

    private AvatarUploader uploader;

	/// <summary>
	/// The atlas x offset is used unchanged, because columns count from the left in both the atlas
	/// data and the texture.
	/// </summary>
	public int rawX
	{
		get{ return spriteData.x; }
	}

	public int rawY
	{
		get
		{
			// Atlas sprite y is measured from the top, while GetPixels counts rows from the
			// bottom: with texture height 512, sprite y 100 and height 64, the result is 512 - 100
			// - 64 = 348, the sprite's bottom row.
			int y = mainTexture.height - spriteData.y;
			y -= spriteData.height;
			return y;
		}
	}
	
	void Start () {
		sprite = GetComponent<UISprite>();
		spriteData = sprite.GetAtlasSprite();
		mainTexture = sprite.mainTexture as Texture2D;
        // OnClick relies on this reference to report the selection.
        uploader = GetComponentInParent<AvatarUploader>();
        CacheTextureData ();

    }
	
	private void CacheTextureData()
	{
		// The null check means the pixels are copied only once, and later calls keep the existing
		// texture.
		if(textureData == null)
		{
			textureData = new Texture2D(spriteData.width, spriteData.height,TextureFormat.ARGB32,false);
			textureData.filterMode = FilterMode.Trilinear;
			// Reading pixels needs mainTexture to be readable. The rectangle is the sprite's area
			// in bottom-left texture coordinates.
			Color[] pixels = mainTexture.GetPixels(rawX, rawY, spriteData.width, spriteData.height);
			textureData.SetPixels(pixels);

		}
	}

	// clear the sprite's corners on mainTexture.
	private void AddBorder()
	{
		Vector2 center;
		float rMax = Mathf.Sqrt(2)*radius;
		int bottomX,bottomY;

		Color32 col = new Color32(0,0,0,0);

		center.x = rawX+radius;
		center.y = rawY + spriteData.height-radius;
		bottomX = rawX;
		bottomY = rawY + spriteData.height;
		for(int x = 0; x < radius; x++)
		{
			for(int y=0;y<radius;y++)
			{
				Vector2 crt = new Vector2(bottomX+x,bottomY - y);
				float r = Vector2.Distance(center,crt);
				if(r > radius)
				{
					col.a = (byte)(Mathf.Lerp(1,0,(r-radius)/(rMax-radius)));
					mainTexture.SetPixel((int)crt.x,(int)crt.y,new Color32(0,0,0,0));
				}
				
			}
		}
		
		center.x = spriteData.x + spriteData.width-radius;
		center.y = rawY + spriteData.height-radius;
		bottomX = spriteData.x + spriteData.width;
		bottomY = rawY + spriteData.height;
		for(int x = 0; x < radius; x++)
		{
			for(int y=0;y<radius;y++)
			{
				Vector2 crt = new Vector2(bottomX-x,bottomY - y);
				float r = Vector2.Distance(center,crt);
				if(r > radius)
				{
					col.a = (byte)(Mathf.Lerp(1,0,(r-radius)/(rMax-radius)));
					mainTexture.SetPixel((int)crt.x,(int)crt.y,new Color32(0,0,0,0));
				}
				
			}
		}
		
		center.x = rawX + radius;
		center.y = rawY + radius;
		bottomX = rawX;
		bottomY = rawY;
		for(int x = 0; x < radius; x++)
		{
			for(int y=0;y<radius;y++)
			{
				Vector2 crt = new Vector2(bottomX+x,bottomY + y);
				float r = Vector2.Distance(center,crt);
				if(r > radius)
				{
					col.a = (byte)(Mathf.Lerp(1,0,(r-radius)/(rMax-radius)));
					mainTexture.SetPixel((int)crt.x,(int)crt.y,new Color32(0,0,0,0));
				}
				
			}
		}
		
		center.x = rawX + spriteData.width-radius;
		center.y = rawY + radius;
		bottomX = rawX + spriteData.width;
		bottomY = rawY;
		for(int x = 0; x < radius; x++)
		{
			for(int y=0;y<radius;y++)
			{
				Vector2 crt = new Vector2(bottomX-x,bottomY + y);
				float r = Vector2.Distance(center,crt);
				if(r > radius)
				{
					col.a = (byte)(Mathf.Lerp(1,0,(r-radius)/(rMax-radius)));
					mainTexture.SetPixel((int)crt.x,(int)crt.y,new Color32(0,0,0,0));
				}
				
			}
		}

		mainTexture.Apply();
	}
	
    void OnClick()
    {
        uploader.SetSelection( this );
    }

	public byte[] GetTextureData()
	{
		// Encodes the cached copy, so Start must already have run.
		return textureData.EncodeToPNG();
	}

	void OnDestroy()
	{
		if(textureData != null)
		{
			// Textures created at runtime are not released with the component, so the copy is
			// destroyed explicitly.
			Destroy(textureData);
			textureData = null;
		}
	}

}
