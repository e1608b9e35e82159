/// <summary>
/// An empty public class with a no-op constructor and no members.
/// </summary>
public class GameCenter
{
	public GameCenter()
	{
	}
}
