/*
 * One leaderboard row. Its setters push the avatar, nickname, rank badge and category-specific
 * record text into the row's widgets.
 */
using UnityEngine;

public class RankingItem : MonoBehaviour  {

	public enum Category
	{
		RANK_GOLD,
		RANK_CHARM,
		RANK_WINS
	}

    public Category category;
    public WebImage avatar;
	public UILabel nickname;
	public UILabel sortLabel;
	public UISprite sortSprite;
	public UILabel record;
	
	public string UserName
	{
		set
		{
            if (!string.IsNullOrEmpty(value))
            {
                // The avatar is fetched by user name and applied in a callback, which first checks
                // that the widget still exists.
                GameUtils.GetAvatarByName(value, delegate(Texture data)
                {
					if(avatar != null && avatar.target != null)
						avatar.target.mainTexture = data;
                }, true);
            }
		}
	}
	
	public string NickName
	{
		set { nickname.text = value; }
	}

	public int SortIndex
	{
		set
		{
			// Ranks 1 to 3 show a sprite named after the rank, so 2 gives "rank_icon_2". Other
			// values show the number as text.
			if(value >0 && value <= 3)
			{
				sortLabel.gameObject.SetActive(false);
				sortSprite.gameObject.SetActive(true);
				sortSprite.spriteName = "rank_icon_" + value;
				sortSprite.MakePixelPerfect();
			}
			else
			{
				sortLabel.gameObject.SetActive(true);
				sortSprite.gameObject.SetActive(false);
				sortLabel.text = value.ToString();
			}
		}
	}
	
	public string rankingData
	{
		set 
		{
			switch (category) 
			{
			case Category.RANK_GOLD:
                // long.Parse throws if the value is not integer text.
                long data = long.Parse(value);
                // The "#,###" format turns 1234567 into "1,234,567" but turns 0 into an empty
                // string, so zero is printed plainly.
                if (data != 0)
                {
                    record.text = Localization.Get("ranking_golds") + ": $" + data.ToString("#,###");
                }
                else
                {
                    record.text = Localization.Get("ranking_golds") + ": $" + data;
                }
				break;

			case Category.RANK_CHARM:
				record.text = Localization.Get("ranking_charms") + ": " + value ;
				break;

			case Category.RANK_WINS:
				record.text = Localization.Get("ranking_wins") + ": " + value ;
				break;

			default:
				break;
			}
		}
	}

}
