/*
 * Runs the node through PluginHost on four positions, one normal, two texture coordinates and
 * three index groups (one triangle, none, two), then checks the buffers, the centers and whether
 * the mesh is reused; xUnit builds a fresh instance, with its own host and node, for each test.
 */
#:package xunit.v3@3.2.2
#:project src/MeshJoinSubsets.csproj
// Tests through PluginHost and the node as the host joins them, on one shared set of inputs.
using System.Runtime.InteropServices;
using SlimDX;
using SlimDX.Direct3D9;
using VVVV.Nodes;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.Utils.VMath;
using Xunit;

public class MeshJoinSubsetsTests
{
	readonly PluginHost host = new();
	readonly MeshJoinSubsetsNode node;
	readonly Device device = new();

	public MeshJoinSubsetsTests()
	{
		node = host.CreateNode<MeshJoinSubsetsNode>();
		host.SetInput("Position", new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 4, 0), new Vector3(4, 4, 6));
		host.SetInput("Normal", new Vector3(0, 0, 1));
		host.SetInput("Texture Coordinate", new Vector2(0, 0), new Vector2(1, 1));
		host.SetInput<ISpread<Vector3>>("Indices", new Spread<Vector3> { new(0, 1, 2) }, new Spread<Vector3>(), new Spread<Vector3> { new(3, 1, 3), new(1, 3, 1) });
	}

	/// <summary>
	/// ToArray copies the stream's whole buffer whatever its position, and MemoryMarshal then reads
	/// those bytes as T values.
	/// </summary>
	static T[] Read<T>(DataStream stream) where T : struct => MemoryMarshal.Cast<byte, T>(stream.ToArray()).ToArray();

	[Fact]
	public void JoinMakesOneSubsetAGroup()
	{
		var mesh = host.Frame(node, device);
		// Each face gets its group's index as its attribute: group 0 has one face, the empty group
		// 1 has none and group 2 has two, so the faces read 0, 2, 2.
		Assert.Equal([0, 2, 2], Read<int>(mesh.LockAttributeBuffer(LockFlags.None)));
		Assert.Equal([0, 1, 2, 3, 1, 3, 1, 3, 1], Read<short>(mesh.LockIndexBuffer(LockFlags.None)));
		var vertices = Read<float>(mesh.LockVertexBuffer(LockFlags.None));
		Assert.Equal(4 * 8, vertices.Length);
		// Vertex 1 holds position (2, 0, 0), the single normal (0, 0, 1) repeated, and texture
		// slice 1 % 2 = 1, which is (1, 1).
		Assert.Equal([2, 0, 0, 0, 0, 1, 1, 1], vertices[8..16]);
		Assert.Equal(3, host.Pin<Mesh>("Mesh").SliceCount);
	}

	[Fact]
	public void CenterIsTheMidpointOfEachGroupsBox()
	{
		host.Frame(node, device);
		// Group 2 uses vertices 3 and 1, whose box runs from (2, 0, 0) to (4, 4, 6), so its
		// midpoint is (3, 2, 3).
		Assert.Equal([new Vector3D(1, 2, 0), new Vector3D(1, 2, 0), new Vector3D(3, 2, 3)], host.Pin<Vector3D>("Center"));
	}

	[Fact]
	public void UpdateRewritesTheSameMeshOrRebuildsIt()
	{
		var mesh = host.Frame(node, device);
		Vector3[] positions = [.. host.Pin<Vector3>("Position")];
		positions[0].X = 5;
		host.SetInput("Position", positions);
		// Moving a vertex without changing any count keeps the cached mesh and rewrites it in
		// place.
		Assert.Same(mesh, host.Frame(node, device));
		Assert.Equal(5, Read<float>(mesh.LockVertexBuffer(LockFlags.None))[0]);
		host.SetInput("Position", [.. positions, new(1, 1, 1)]);
		var rebuilt = host.Frame(node, device);
		Assert.NotSame(mesh, rebuilt);
		Assert.Equal(5, rebuilt.VertexCount);
		host.SetInput<ISpread<Vector3>>("Indices", new Spread<Vector3> { new(0, 1, 4) });
		Assert.NotSame(rebuilt, host.Frame(node, device));
		Assert.Equal(1, host.Pin<Mesh>("Mesh").SliceCount);
	}
}
