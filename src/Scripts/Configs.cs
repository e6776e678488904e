/// <summary>
/// Settings of the application; GameConfigs adds the game's own.
/// </summary>
public class Configs
{
	// seats at a table
	public const int MAX_PLAYER_COUNT = 5;

	public static string bundleid = GameConfigs.bunldid;
	public static string version = GameConfigs.version;

	// empty: GameConfigs gives the default address
	public static string sHttpServerUrl = string.Empty;
	public static string sCdnServer = string.Empty;

	// the store the build is for (login type, product list, payment), and a second login platform if any
	public static PlatformType currPlatform = PlatformType.PLATFORM_GOOGLE;
	public static PlatformType currPlatformExt = PlatformType.PLATFORM_UNDEFINE;
}
