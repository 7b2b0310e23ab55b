// Stand-in for the host's plug-in interfaces; PluginHost plays the host: it fills a node's pins and runs a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SlimDX.Direct3D9;
using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;
using VVVV.PluginInterfaces.V2.EX9;

namespace VVVV.Utils.VMath
{
	public record struct Vector3D(double x, double y, double z);
}

namespace VVVV.PluginInterfaces.V1
{
	public interface IPluginHost { }

	public class PluginHost : IPluginHost
	{
		readonly Dictionary<string, dynamic> pins = new();

		public T CreateNode<T>()
		{
			var node = (T)Activator.CreateInstance(typeof(T), this);
			for (var type = typeof(T); type != null; type = type.BaseType)
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (field.GetCustomAttribute<InputAttribute>() is { } pin)
					{
						pins[pin.Name] = Activator.CreateInstance(typeof(Spread<>).MakeGenericType(field.FieldType.GetGenericArguments()));
						field.SetValue(node, pins[pin.Name]);
					}
			return node;
		}

		public Spread<T> Pin<T>(string name) => pins[name];

		public void SetInput<T>(string name, params T[] slices)
		{
			var pin = Pin<T>(name);
			pin.Clear();
			pin.AddRange(slices);
			pin.IsChanged = true;
		}

		public Mesh Frame(DXMeshOutPluginBase node, Device device)
		{
			((IPluginEvaluate)node).Evaluate(pins.Values.Max(pin => (int)pin.Count));
			foreach (var pin in pins.Values)
				pin.IsChanged = false;
			return node.GetMesh(device);
		}
	}
}

namespace VVVV.PluginInterfaces.V2
{
	public interface IPluginEvaluate
	{
		void Evaluate(int SpreadMax);
	}

	public class InputAttribute(string name) : Attribute
	{
		public string Name => name;
	}

	/// <summary>
	/// Output derives from Input in this stub, so CreateNode makes spreads for output pins as well;
	/// in vvvv both derive from a common base instead.
	/// </summary>
	public class OutputAttribute(string name) : InputAttribute(name);

	public interface ISpread<T> : IEnumerable<T>
	{
		int SliceCount { get; set; }
		T this[int index] { get; set; }
	}

	public interface IDiffSpread<T> : ISpread<T>
	{
		bool IsChanged { get; }
	}

	public class Spread<T> : List<T>, IDiffSpread<T>
	{
		public bool IsChanged { get; set; }

		public int SliceCount
		{
			get => Count;
			set { if (value < Count) RemoveRange(value, Count - value); else AddRange(new T[value - Count]); }
		}

		// Slices repeat: a shorter pin serves every index of a longer one.
		public new T this[int index]
		{
			get => base[index % Count];
			set => base[index % Count] = value;
		}
	}
}

namespace VVVV.PluginInterfaces.V2.EX9
{
	public abstract class DXMeshOutPluginBase
	{
		[Output("Mesh")] protected ISpread<Mesh> FMeshOut;
		Mesh mesh;

		protected DXMeshOutPluginBase(IPluginHost host) { }

		protected abstract Mesh CreateMesh(Device device);

		protected abstract void UpdateMesh(Mesh mesh);

		protected void Reinitialize() => mesh = null;

		protected void Update()
		{
			if (mesh != null)
				UpdateMesh(mesh);
		}

		public Mesh GetMesh(Device device) => mesh ??= CreateMesh(device);
	}
}
