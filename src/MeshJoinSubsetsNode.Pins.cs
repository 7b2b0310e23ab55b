// The node's pins: the half of the class that the host fills before each frame.
using SlimDX;
using VVVV.PluginInterfaces.V2;
using VVVV.Utils.VMath;

namespace VVVV.Nodes
{
	public partial class MeshJoinSubsetsNode : IPluginEvaluate
	{
		[Input("Position")] IDiffSpread<Vector3> FPos;
		[Input("Normal")] IDiffSpread<Vector3> FNorm;
		[Input("Texture Coordinate")] IDiffSpread<Vector2> FTexcd;
		// One slice a group; each Vector3 holds a triangle's three indices into Position.
		[Input("Indices")] IDiffSpread<ISpread<Vector3>> FInd;
		[Output("Center")] ISpread<Vector3D> FCen;
		bool reinit;
	}
}
