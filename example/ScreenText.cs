using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The screen as text: each active object on a line, indented under its parent, with its label text, sprite
/// name, texture size, input value, toggle value and slider value where it has them, a table's hand type and
/// the time left on its turn; "(click)" marks what a tap reaches.
/// </summary>
public static class ScreenText
{
	public static string Print()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject root in Roots()) Append(sb, root, 0);
		return sb.ToString();
	}

	/// <summary>The active root objects, in the order they were made.</summary>
	public static List<GameObject> Roots()
	{
		List<GameObject> roots = new List<GameObject>();
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
			if (go.transform.parent == null) roots.Add(go);
		return roots;
	}

	/// <summary>The line of one object (without indentation).</summary>
	public static string Describe(GameObject go)
	{
		StringBuilder sb = new StringBuilder(go.name);
		Collider collider = go.GetComponent<Collider>();
		if (collider != null && collider.enabled) sb.Append(" (click)");
		UILabel label = go.GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(label.text)) sb.Append(" label=").Append(Quote(label.text));
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append(" sprite=").Append(sprite.spriteName);
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
			sb.Append(" fill=").Append(sprite.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
		UITexture texture = go.GetComponent<UITexture>();
		if (texture != null && texture.mainTexture != null)
			sb.Append(" texture=").Append(texture.mainTexture.width).Append('x').Append(texture.mainTexture.height);
		UIInput input = go.GetComponent<UIInput>();
		if (input != null) sb.Append(" input=").Append(Quote(input.value));
		UIToggle toggle = go.GetComponent<UIToggle>();
		if (toggle != null) sb.Append(" toggle=").Append(toggle.value ? "on" : "off");
		ToggleButton toggleButton = go.GetComponent<ToggleButton>();
		if (toggleButton != null) sb.Append(" toggle=").Append(toggleButton.state == ToggleButton.State.ON ? "on" : "off");
		CardsWidget cards = go.GetComponent<CardsWidget>();
		if (cards != null && cards.PokerType != CardsWidget.PokerTypes.TYPE_NONE) sb.Append(" hand=").Append(cards.PokerType);
		GameTicker ticker = go.GetComponent<GameTicker>();
		if (ticker != null) sb.Append(" time=").Append(ticker.LeftTime.ToString("0.#", CultureInfo.InvariantCulture)).Append('s');
		UIProgressBar slider = go.GetComponent<UIProgressBar>();
		if (slider != null) sb.Append(" slider=").Append(slider.value.ToString("0.##", CultureInfo.InvariantCulture));
		return sb.ToString();
	}

	static void Append(StringBuilder sb, GameObject go, int depth)
	{
		sb.Append(' ', depth * 2).Append(Describe(go)).Append('\n');
		foreach (Transform child in go.transform)
			if (child.gameObject.activeSelf) Append(sb, child.gameObject, depth + 1);
	}

	static string Quote(string s)
	{
		return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
	}
}
