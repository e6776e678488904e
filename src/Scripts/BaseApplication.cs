/// <summary>
/// Base of GameApplication.
/// </summary>
public class BaseApplication
{
}
