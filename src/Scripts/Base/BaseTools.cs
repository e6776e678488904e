/// <summary>
/// Base of GameUtils.
/// </summary>
public class BaseTools
{
}
