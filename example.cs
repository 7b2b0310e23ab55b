#:project src/MeshJoinSubsets.csproj
// Plays the host's part for one frame: fills the node's pins, runs it and prints the joined mesh.
using SlimDX;
using SlimDX.Direct3D9;
using VVVV.Nodes;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.Utils.VMath;

var host = new PluginHost();
var node = host.CreateNode<MeshJoinSubsetsNode>();
host.SetInput("Position", new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 4, 0), new Vector3(4, 4, 6));
host.SetInput("Normal", new Vector3(0, 0, 1));
host.SetInput("Texture Coordinate", new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1));
host.SetInput<ISpread<Vector3>>("Indices", new Spread<Vector3> { new(0, 1, 2) }, new Spread<Vector3> { new(1, 3, 2), new(1, 3, 0) });
var mesh = host.Frame(node, new Device());
Console.WriteLine($"Vertices: {mesh.VertexCount}");
Console.WriteLine($"Subsets: {host.Pin<Mesh>("Mesh").SliceCount}");
// The first group's box over vertices 0 to 2 centers at (1, 2, 0); the second group touches all
// four vertices, so its center is (2, 2, 3).
foreach (Vector3D center in host.Pin<Vector3D>("Center"))
	Console.WriteLine($"Center: {center.x}, {center.y}, {center.z}");
