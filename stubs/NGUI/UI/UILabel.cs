// Replacement for NGUI 3.6: UILabel, a widget holding a text.
// There are no fonts here: when the overflow method makes the label follow its text (ResizeFreely,
// ResizeHeight), the size is estimated from the font size (half of it per narrow character, all of it per
// wide one, one font size per line), NGUI colour codes such as [ff0000] or [-] not counted.

using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ResizeFreely,
		ResizeHeight,
	}

	[HideInInspector][SerializeField] string mText = "";
	[HideInInspector][SerializeField] int mFontSize = 16;
	[HideInInspector][SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

	static readonly Regex mSymbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bius]|/?sub|/?sup|/?url(?:=[^\]]*)?)\]");

	public string text
	{
		get { return mText; }
		set
		{
			if (mText == value) return;
			mText = value ?? "";
			ProcessText();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);
			if (mFontSize != value)
			{
				mFontSize = value;
				ProcessText();
			}
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow != value)
			{
				mOverflow = value;
				ProcessText();
			}
		}
	}

	protected override void OnInit ()
	{
		base.OnInit();
		ProcessText();
	}

	/// <summary>Resizes the label to its text when its overflow method asks for it.</summary>
	void ProcessText ()
	{
		if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;

		string plain = mSymbols.Replace(mText ?? "", "");
		string[] lines = plain.Split('\n');
		float widest = 0f;

		foreach (string line in lines)
		{
			float w = 0f;
			foreach (char ch in line) w += (ch < 0x1100) ? mFontSize * 0.5f : mFontSize;
			if (w > widest) widest = w;
		}

		int h = Mathf.Max(minHeight, lines.Length * mFontSize);
		if ((h & 1) == 1) ++h;

		if (mOverflow == Overflow.ResizeFreely)
		{
			int w = Mathf.Max(minWidth, Mathf.CeilToInt(widest));
			if ((w & 1) == 1) ++w;
			SetDimensions(w, h);
		}
		else SetDimensions(mWidth, h);
	}
}
