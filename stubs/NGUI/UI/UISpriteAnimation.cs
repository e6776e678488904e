// Replacement for NGUI 3.6: UISpriteAnimation, which plays the atlas sprites whose names start with a prefix
// (sorted by name) on the UISprite of its object, at a number of frames per second.
// With this game's additions: loopTimes (a non-looping animation plays that many passes), onFinished
// (called with the object when the animation ends), Resume(), Reset() (restart from the first frame) and a
// public pixelSnap.

using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public delegate void OnFinished (GameObject go);

	[HideInInspector][SerializeField] protected int mFPS = 30;
	[HideInInspector][SerializeField] protected string mPrefix = "";
	[HideInInspector][SerializeField] protected bool mLoop = true;
	[HideInInspector][SerializeField] protected bool mSnap = true;

	/// <summary>Number of passes a non-looping animation plays before it finishes (1 when 0 or less).</summary>
	public int loopTimes = 1;

	/// <summary>Called with this object when a non-looping animation has played its passes.</summary>
	public OnFinished onFinished;

	protected UISprite mSprite;
	protected float mDelta = 0f;
	protected int mIndex = 0;
	protected int mPasses = 0;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();

	public int framesPerSecond
	{
		get { return mFPS; }
		set { mFPS = value; }
	}

	/// <summary>Prefix of the sprite names to play. Changing it rebuilds the frame list.</summary>
	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			if (mPrefix != value)
			{
				mPrefix = value;
				RebuildSpriteList();
			}
		}
	}

	/// <summary>Whether the animation starts over after the last frame.</summary>
	public bool loop
	{
		get { return mLoop; }
		set { mLoop = value; }
	}

	/// <summary>Whether each frame resizes the sprite to its pixel size.</summary>
	public bool pixelSnap
	{
		get { return mSnap; }
		set { mSnap = value; }
	}

	protected virtual void Start () { RebuildSpriteList(); }

	protected virtual void Update ()
	{
		if (mActive && mSpriteNames.Count > 1 && mFPS > 0)
		{
			mDelta += RealTime.deltaTime;
			float rate = 1f / mFPS;

			while (mActive && rate < mDelta)
			{
				mDelta = (rate > 0f) ? mDelta - rate : 0f;

				if (++mIndex >= mSpriteNames.Count)
				{
					mIndex = 0;
					++mPasses;

					if (!mLoop && mPasses >= Mathf.Max(1, loopTimes))
					{
						mActive = false;
						if (onFinished != null) onFinished(gameObject);
						return;
					}
				}

				if (mSprite != null)
				{
					mSprite.spriteName = mSpriteNames[mIndex];
					if (mSnap) mSprite.MakePixelPerfect();
				}
			}
		}
	}

	/// <summary>Collects the sprites of the atlas whose names start with the prefix, sorted by name.</summary>
	public void RebuildSpriteList ()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mSpriteNames.Clear();

		if (mSprite != null && mSprite.atlas != null)
		{
			List<UISpriteData> sprites = mSprite.atlas.spriteList;

			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UISpriteData sprite = sprites[i];
				if (sprite == null || sprite.name == null) continue;
				if (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix))
					mSpriteNames.Add(sprite.name);
			}
			mSpriteNames.Sort(System.StringComparer.Ordinal);
		}
	}

	public void Pause () { mActive = false; }

	/// <summary>Continues a paused animation (one that has not finished).</summary>
	public void Resume ()
	{
		if (mLoop || mPasses < Mathf.Max(1, loopTimes)) mActive = true;
	}

	/// <summary>Starts over from the first frame.</summary>
	public void Reset ()
	{
		mActive = true;
		mIndex = 0;
		mPasses = 0;
		mDelta = 0f;

		if (mSprite == null || mSpriteNames.Count == 0) RebuildSpriteList();

		if (mSprite != null && mSpriteNames.Count > 0)
		{
			mSprite.spriteName = mSpriteNames[mIndex];
			if (mSnap) mSprite.MakePixelPerfect();
		}
	}
}
