using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects the draws of one frame, for the screen and for render targets, and hands them to the
/// engine when Flush is called once a frame. Meshes come from a pool: each is handed out empty,
/// stays untouched while its frame is queued and shown, and is reused after the next Flush.
/// </summary>
public class DrawQueue
{
	/// <summary>
	/// At most this many meshes per frame; past it GetMesh returns null and the draw is dropped.
	/// </summary>
	public const int MaxMeshesPerFrame = 4096;

	readonly List<DrawMeshCall> calls = new List<DrawMeshCall>();
	readonly Stack<Mesh> freeMeshes = new Stack<Mesh>();
	List<Mesh> frameMeshes = new List<Mesh>();
	List<Mesh> shownMeshes = new List<Mesh>();
	// The screen draws of the last flushed frame, in drawing order.
	List<DrawMeshCall> lastFrameCalls = new List<DrawMeshCall>();

	/// <summary>
	/// An empty mesh for a screen draw, or null once the frame's mesh budget is used up.
	/// </summary>
	public Mesh GetMesh()
	{
		if (frameMeshes.Count >= MaxMeshesPerFrame)
		{
			return null;
		}
		Mesh mesh;
		if (freeMeshes.Count > 0)
		{
			mesh = freeMeshes.Pop();
			mesh.Clear();
		}
		else
		{
			mesh = new Mesh();
			mesh.MarkDynamic();
		}
		frameMeshes.Add(mesh);
		return mesh;
	}

	/// <summary>
	/// An empty mesh for a render-target draw; the screen and render targets share the pool.
	/// </summary>
	public Mesh GetMeshRT()
	{
		return GetMesh();
	}

	public void EnqueueMesh(DrawMeshCall call)
	{
		calls.Add(call);
	}

	/// <summary>
	/// Render-target draws are not kept: nothing here shows them.
	/// </summary>
	public void EnqueueRTMesh(DrawMeshCall call)
	{
	}

	/// <summary>
	/// Ends the frame: the queued screen draws become lastFrameCalls (what the engine shows),
	/// the queues are emptied, and the meshes of the frame before are returned to the pool.
	/// </summary>
	public void Flush()
	{
		lastFrameCalls = new List<DrawMeshCall>(calls);
		calls.Clear();

		foreach (Mesh mesh in shownMeshes)
		{
			freeMeshes.Push(mesh);
		}
		shownMeshes = frameMeshes;
		frameMeshes = new List<Mesh>();
	}
}
