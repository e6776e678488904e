/*
 * Defines the Language enum, a Normalize extension mapping each value to a code string, and shared
 * UI animation durations.
 */
using UnityEngine;

public static class Common{
	public enum Language :int {
		English = 0,
		ZH_CN = 1,
		ZH_TW = 2,
	}

	public static string Normalize(this Common.Language language)
	{
		switch (language)
		{
		case Common.Language.English:
			return "English";
		case Common.Language.ZH_CN:
			return "zh_CN";
		case Common.Language.ZH_TW:
			return "zh_TW";
		}
		// Values outside the three named members, such as (Common.Language)5, reach this fallback.
		return "Unknow";
	}

	public class Constants {
		public static float COMMON_TAB_SWITCH_DURATION = 0.5f;
		public static float COMMON_FRAME_ANIM_DURATION = 0.4f;
	
		/// <summary>
		/// Returns the identity rotation, built anew on each access.
		/// </summary>
		public static Quaternion Quaternion_zero { get { return Quaternion.Euler(0, 0, 0); } }

		public Constants() {
			
		}
	}
}
