/// <summary>
/// One draw waiting on the DrawQueue until the frame is flushed to the engine.
/// </summary>
public class DrawMeshCall
{
	public DrawMeshCall(DrawMeshData data)
	{
		Data = data;
	}

	public DrawMeshData Data { get; private set; }
}
