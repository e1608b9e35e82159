/// <summary>
/// An empty internal class with a no-op constructor and no state.
/// </summary>
internal class FrameBuffer
{
	public FrameBuffer()
	{
	}
}
