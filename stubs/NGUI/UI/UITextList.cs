// Replacement for NGUI 3.6: UITextList, a text area (a UILabel) that keeps the last paragraphs added,
// one a line, the oldest first.

using UnityEngine;

public class UITextList : MonoBehaviour
{
	/// <summary>The label the paragraphs are shown in (the first label below this object when unset).</summary>
	public UILabel textLabel;

	/// <summary>Number of paragraphs kept.</summary>
	public int paragraphHistory = 50;

	BetterList<string> mParagraphs = new BetterList<string>();

	void Start ()
	{
		if (textLabel == null) textLabel = GetComponentInChildren<UILabel>();
		Rebuild();
	}

	/// <summary>Adds a paragraph, dropping the oldest beyond the history length.</summary>
	public void Add (string text)
	{
		mParagraphs.Add(text ?? "");
		while (mParagraphs.size > Mathf.Max(1, paragraphHistory)) mParagraphs.RemoveAt(0);
		Rebuild();
	}

	/// <summary>
	/// Shows every kept paragraph at once; NGUI shows only the lines that fit.
	/// </summary>
	void Rebuild ()
	{
		if (textLabel == null) return;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		for (int i = 0; i < mParagraphs.size; ++i)
		{
			if (i > 0) sb.Append('\n');
			sb.Append(mParagraphs[i]);
		}
		textLabel.text = sb.ToString();
	}
}
