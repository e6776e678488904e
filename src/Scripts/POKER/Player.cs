/*
 * Gives typed access to a player's profile, stored as key/value pairs in the DependencyBean base.
 * FromJson fills the store from a JSON string. Each property reads its key through GET, which
 * takes a default for when the key is missing, and writes through SET. Property names and keys
 * sometimes differ: Stars uses "stones", UpgradeExps uses "up_exp" and CompEffectType uses
 * "show_type".
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class Player : DependencyBean
{
    public Texture cachedAvatar;

    public void FromJson(string jsonStr)
    {
       // Passing this makes the extracted values land in the same store the properties read.
       GameUtils.ExtractJsonToTable(jsonStr, this);
    }

	public int Show_CDKey{
		get
		{
			return GET("Show_CDKey", 0);
		}
		set
		{
			SET ("Show_CDKey",value);
		}
	}

    public string Uid
    {
        get
        {
            // The default is the string "0", not an empty string.
            return GET("uid", "0");
        }
        set
        {
            SET("uid", value);
        }
    }

    public string Username
    {
        get
        {
            return GET("username", string.Empty);
        }
        set
        {
            SET("username", value);
        }
    }

    public string nickname
    {
        get
        {
            return GET("nickname", string.Empty);
        }
        set
        {
            // Any '+' left after StringTools.urlDecode becomes a space, so "Ann+Lee" is stored as
            // "Ann Lee"; the getter returns the stored text unchanged.
            value = StringTools.urlDecode(value);
			value = Regex.Replace (value,"\\+"," ");
            SET("nickname", value);
        }
    }

    public string Sex
    {
        get
        {
            // With no sex key the default "m" makes IsMale true. IsMale and IsFemale compare
            // exactly with lowercase "m" and "f", so any other value makes both false.
            return GET("sex", "m");
        }
        set
        {
            SET("sex", value);
        }
    }

    public bool IsMale
    {
        get { return "m".Equals(Sex); }
    }

    public bool IsFemale
    {
        get { return "f".Equals(Sex); }
    }

    public long Golds
    {
        get
        {
            return GET("golds", 0L);
        }
        set
        {
            SET("golds", value);
        }
    }

    public long Stars
    {
        get
        {
            return GET("stones", 0L);
        }
        set
        {
            SET("stones", value);
        }
    }

    public long Speakers
    {
        get
        {
            return GET("speakers", 0L);
        }
        set
        {
            SET("speakers", value);
        }
    }

    public int Level
    {
        get
        {
            // Level defaults to 1, unlike the counters, which default to 0.
            return GET("level", 1);
        }
        set
        {
            SET("level", value);
        }
    }

    public long Exps
    {
        get
        {
            return GET("exps", 0L);
        }
        set
        {
            SET("exps", value);
        }
    }

    public long UpgradeExps
    {
        get
        {
            return GET("up_exp", 0L);
        }
        set
        {
            SET("up_exp", value);
        }
    }

    public int Charms
    {
        get
        {
            return GET("charms", 0);
        }
        set
        {
            SET("charms", value);
        }
    }

    public int VipLevel
    {
        get
        {
            return GET("vip", 0);
        }
        set
        {
            SET("vip", value);
        }
    }

    public int VipPoint
    {
        get
        {
            return GET("vip_point", 0);
        }
        set
        {
            SET("vip_point", value);
        }
    }

    public int VipUpPoint
    {
        get
        {
            return GET("vip_up_point", 0);
        }
        set
        {
            SET("vip_up_point", value);
        }
    }

    public long VipDeadLine
    {
        get
        {
            return GET("vipdeadline", 0);
        }
        set
        {
            SET("vipdeadline", value);
        }
    }

    public string AvatarUrl
    {
        get
        {
            return GET("avatar", string.Empty);
        }
        set
        {
            SET("avatar", value);
        }
    }

    public string SignatureStr
    {
        get
        {
            return GET("sign", string.Empty);
        }
        set
        {
            SET("sign", value);
        }
    }

    public int CompEffectType
    {
        get
        {
            return GET("show_type", 0);
        }
        set
        {
            SET("show_type", value);
        }
    }

    public int GameRounds
    {
        // GET's result is round-tripped through ToString and int.Parse, so the stored value may be
        // any type whose text is an integer, such as the string "12". Other text throws
        // FormatException.
        get { return int.Parse(GET("rounds", 0).ToString()); }
        set { SET("rounds", value); }
    }

    public int WinRounds
    {
        get { return int.Parse(GET("wins", 0).ToString()); }
        set { SET("wins", value); }
    }

    public int roundwingolds{
        // Parsed as int, so stored text beyond the int range throws OverflowException.
        get { return int.Parse(GET("roundwingolds", 0).ToString()); }
        set { SET("roundwingolds", value); }
    }

    public float pumpingrate{
        // float.Parse reads the text with the current culture's number format, so the decimal
        // separator it expects depends on the device culture.
        get { return float.Parse(GET("pumpingrate", 0.0f).ToString()); }
        set { SET("pumpingrate", value); }
    }

    public override string ToString()
    {
        // Only nickname, golds, level and VIP level are shown.
        return string.Format("[Player: nickname={0}, golds={1}, level={2}, vip={3}]", nickname, Golds, Level, VipLevel);
    }

   
}
