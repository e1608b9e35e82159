/// <summary>
/// IsAvailable always returns false, so any availability check through it fails.
/// </summary>
public class GameCenterUtils
{
	public static bool IsAvailable()
	{
		return false;
	}
}
