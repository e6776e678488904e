/*
 * Maps PlatformType values to rows of a fixed table of code strings and display names, using the
 * enum's integer value as the row index. It maps a code string back to the enum by searching the
 * same table.
 */
using System;

static class PlatformExtension
{
		static int mIndexPlatformCode = 0;
		static int mIndexPlatformName = 1;

		static string[,] platformArray = { { "undefine", "未知" }, 
												{ "pf_google", "谷歌应用商店" }, 
												{ "pf_baidu", "百度应用" }, 
												{ "pf_91_game", "91手机助手" }, 
												{ "pf_android_mk", "谷歌应用商店" }, 
												{ "pf_qihoo_360", "360手机助手" }, 
												{ "pf_tencent", "腾讯手机助手" }, 
												{ "pf_china_mm", "中国移动MM" }, 
												{ "pf_mmy", "木蚂蚁" }, 
												{ "pf_anzhi", "安智市场" }, 
												{ "pf_yingyh", "应用汇" }, 
												{ "pf_jifeng", "机锋" }, 
												{ "pf_meizu", "魅族" }, 
												{ "pf_dangle", "当乐" }, 
												{ "pf_pp", "pp助手" }, 
												{ "pf_vivo", "OPPO" }, 
												{ "pf_oppo", "OPPO" }, 
												{ "pf_yiyh", "易用汇" }, 
												{ "pf_app_store", "苹果商店" } };
	
	/// <summary>
	/// 规范化平台
	/// </summary>
	/// <returns>The platform.</returns>
	/// <param name="platform">Platform.</param>
	public static string NormalizePlatform (this PlatformType platform)
	{
		// A value outside zero to eighteen makes the array access throw IndexOutOfRangeException.
		int index = (int)platform;
		return platformArray [index, mIndexPlatformCode];
	}
	
	/// <summary>
	/// 规范化平台名
	/// </summary>
	public static string NomalizePlatformName (this PlatformType platform)
	{
		int index = (int)platform;
		return platformArray [index, mIndexPlatformName];
	}

	/// <summary>
	/// Platform的标记，值
	/// </summary>
	/// <returns>The platform identifier.</returns>
	/// <param name="platform">Platform.</param>
	public static int NomalizePlatformId (this PlatformType platform)
	{
		return (int)platform;
	}

	/// <summary>
	/// 解析平台名的类型（自己项目中的、标志类型）如PLATFORM_APPSTORE,PLATFORM_GOOGLE等
	/// 配置文件中的标志值，是小写字母，多个单词用_连接
	/// </summary>
	/// <returns>The platform type from name.</returns>
	/// <param name="name">Name.</param>
	public static PlatformType ParsePlatformTypeFromName(string name)
	{
		// i holds the row count and j walks the rows; the comparison is case-sensitive and only
		// checks the code column, so "pf_google" matches row 1 but "PF_GOOGLE" does not.
		for (int i = platformArray.GetLength(0), j = 0; j < i; j++)
		{
			if (platformArray[j, 0].Equals(name))
			{
				// The row index is cast straight to PlatformType, so table order must stay in step
				// with the enum's numeric values.
				return (PlatformType)j;
			}
		}
		return PlatformType.PLATFORM_UNDEFINE;
	}
	
}
