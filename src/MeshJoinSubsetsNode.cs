/*
 * Builds a Direct3D9 mesh from per-vertex position, normal and texture-coordinate spreads plus a
 * spread of triangle-index groups, where each group becomes one subset. It also outputs the
 * bounding-box center of each group. Evaluate picks between refreshing vertex data in place and a
 * full rebuild. UpdateMesh raises reinit when the vertex count no longer fits, and Evaluate reads
 * that flag after Update.
 */
#region using

using System;
using System.ComponentModel.Composition;

using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;
using VVVV.Utils.VMath;

using SlimDX;
using SlimDX.Direct3D9;

#endregion using

namespace VVVV.Nodes
{
    public partial class MeshJoinSubsetsNode : DXMeshOutPluginBase
	{
		public MeshJoinSubsetsNode(IPluginHost host): base(host)
		{
		}

        public void Evaluate(int SpreadMax)
        {
            // Cleared on every evaluation, so only a count mismatch found during this call forces
            // a rebuild.
            reinit = false;
            if (FPos.IsChanged || FNorm.IsChanged || FTexcd.IsChanged)
                Update();
            if (FInd.IsChanged || reinit)
                Reinitialize();  // send new geometry
        }

		protected override Mesh CreateMesh(Device device)
		{
            FMeshOut.SliceCount = FInd.SliceCount;
            int faceCount = 0;

            foreach (ISpread<Vector3> group in FInd)
                faceCount += group.SliceCount;

            // Vertex count comes from FPos alone. Normals and texture coordinates are read at the
            // same index, matching the position, normal, texture order of the vertex format flags.
            Mesh mesh = new Mesh(device, faceCount, FPos.SliceCount, MeshFlags.Managed, VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture1);

            DataStream stream = mesh.LockVertexBuffer(LockFlags.None);
            for (int i = 0; i < FPos.SliceCount; ++i)
            {
                stream.Write(FPos[i]);
                stream.Write(FNorm[i]);
                stream.Write(FTexcd[i]);
            }
            mesh.UnlockVertexBuffer();

            Vector3 minV = new Vector3(0.0f);
            Vector3 maxV = new Vector3(0.0f);
            FCen.SliceCount = FInd.SliceCount;

            // Each face's attribute is its group index j, so group j becomes subset j.
            DataStream aBuff = mesh.LockAttributeBuffer(LockFlags.None);
            DataStream iBuff = mesh.LockIndexBuffer(LockFlags.None);
            Vector3 t2_minV;
            Vector3 t2_maxV;

            for (int j = 0; j < FInd.SliceCount; ++j)
            {
                for (int s = 0; s < FInd[j].SliceCount; ++s)
                {
                    aBuff.Write(j);

                    // Three 16-bit indices per face; X, Y and Z name the triangle's corners.
                    iBuff.Write((Int16)FInd[j][s].X);
                    iBuff.Write((Int16)FInd[j][s].Y);
                    iBuff.Write((Int16)FInd[j][s].Z);

                    Vector3 currP = FPos[(int)FInd[j][s].X];
                    // The first corner of a group's first face seeds the box. For example, corners
                    // (0,0,0), (2,0,0) and (0,4,0) give min (0,0,0) and max (2,4,0).
                    if (s == 0)
                    {
                        minV = currP;
                        maxV = currP;
                    }
                    else
                    {
                        Vector3.Minimize(ref minV, ref currP, out t2_minV);
                        Vector3.Maximize(ref maxV, ref currP, out t2_maxV);
                        
                        minV = t2_minV;
                        maxV = t2_maxV;
                    }

                    currP = FPos[(int)FInd[j][s].Y];
                    Vector3.Minimize(ref minV, ref currP, out t2_minV);
                    Vector3.Maximize(ref maxV, ref currP, out t2_maxV);

                    minV = t2_minV;
                    maxV = t2_maxV;

                    currP = FPos[(int)FInd[j][s].Z];
                    Vector3.Minimize(ref minV, ref currP, out t2_minV);
                    Vector3.Maximize(ref maxV, ref currP, out t2_maxV);

                    minV = t2_minV;
                    maxV = t2_maxV;
                }

                // Midpoint of the box, (1,2,0) in the example above. An empty group keeps the
                // previous group's min and max, or zero for the first group.
                FCen[j] = new Vector3D((minV.X + maxV.X) / 2, (minV.Y + maxV.Y) / 2, (minV.Z + maxV.Z) / 2);
            }
            mesh.UnlockAttributeBuffer();
            mesh.UnlockIndexBuffer();

            return mesh;
		}



        protected override void UpdateMesh(Mesh mesh)
		{
			DataStream stream = mesh.LockVertexBuffer(LockFlags.None);
            // The largest of the three input counts must equal the mesh's vertex count to rewrite
            // in place. Otherwise the buffer is left as it is and a rebuild is flagged.
            int NewSliceCount = Math.Max(FPos.SliceCount, FNorm.SliceCount);
            NewSliceCount = Math.Max(NewSliceCount, FTexcd.SliceCount);
            if (mesh.VertexCount == NewSliceCount)
            {    
              for (int i = 0; i < mesh.VertexCount; ++i)
              {
                    stream.Write(FPos[i]);
                    stream.Write(FNorm[i]);
                    stream.Write(FTexcd[i]);
              }
            }
            else reinit = true;
			mesh.UnlockVertexBuffer();
		}
	}
}
