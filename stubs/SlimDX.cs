// Stand-in for SlimDX: only what the node and the host stand-in call, with the mesh's buffers kept in memory.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SlimDX
{
	public record struct Vector3(float X, float Y, float Z)
	{
		public Vector3(float value) : this(value, value, value) { }

		public static void Minimize(ref Vector3 left, ref Vector3 right, out Vector3 result) =>
			result = new Vector3(Math.Min(left.X, right.X), Math.Min(left.Y, right.Y), Math.Min(left.Z, right.Z));

		public static void Maximize(ref Vector3 left, ref Vector3 right, out Vector3 result) =>
			result = new Vector3(Math.Max(left.X, right.X), Math.Max(left.Y, right.Y), Math.Max(left.Z, right.Z));
	}

	public record struct Vector2(float X, float Y);

	public class DataStream(byte[] buffer) : MemoryStream(buffer)
	{
		public void Write<T>(T value) where T : struct => base.Write(MemoryMarshal.AsBytes(new ReadOnlySpan<T>(ref value)));
	}
}

namespace SlimDX.Direct3D9
{
	public class Device { }

	public enum MeshFlags { Managed }
	public enum LockFlags { None }

	[Flags]
	public enum VertexFormat { Position = 1, Normal = 2, Texture1 = 4 }

	public class Mesh
	{
		readonly byte[] vertices, indices, attributes;

		/// <summary>
		/// This stub ignores the device and options and keeps each buffer as a plain byte array
		/// sized from the format's stride, unlike SlimDX, which creates a native Direct3D 9 mesh on
		/// the device.
		/// </summary>
		public Mesh(Device device, int faceCount, int vertexCount, MeshFlags options, VertexFormat format)
		{
			int stride = (format.HasFlag(VertexFormat.Position) ? 12 : 0) + (format.HasFlag(VertexFormat.Normal) ? 12 : 0) + (format.HasFlag(VertexFormat.Texture1) ? 8 : 0);
			VertexCount = vertexCount;
			vertices = new byte[vertexCount * stride];
			indices = new byte[faceCount * 3 * sizeof(short)];
			attributes = new byte[faceCount * sizeof(int)];
		}

		public int VertexCount { get; }

		public DataStream LockVertexBuffer(LockFlags flags) => new(vertices);
		public DataStream LockIndexBuffer(LockFlags flags) => new(indices);
		public DataStream LockAttributeBuffer(LockFlags flags) => new(attributes);

		public void UnlockVertexBuffer() { }
		public void UnlockIndexBuffer() { }
		public void UnlockAttributeBuffer() { }
	}
}
