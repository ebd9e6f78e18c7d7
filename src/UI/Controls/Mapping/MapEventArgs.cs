using System;
using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// The step a selection moved by, from the last reported position.
	/// </summary>
	public class MoveEventArgs : EventArgs
	{
		public MoveEventArgs(Point vector)
		{
			Vector = vector;
		}

		public Point Vector { get; private set; }
	}

	/// <summary>
	/// Names the map object (a parameter, function, input or output) an event is about.
	/// </summary>
	public class MapObjectEventArgs : EventArgs
	{
		public MapObjectEventArgs(object mapObject)
		{
			MapObject = mapObject;
		}

		public object MapObject { get; private set; }
	}

	/// <summary>
	/// A mouse event on a map object.
	/// </summary>
	public class MapObjectMouseEventArgs : MouseEventArgs
	{
		public MapObjectMouseEventArgs(object mapObject, MouseEventArgs e) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
			MapObject = mapObject;
		}

		public object MapObject { get; private set; }
	}

	/// <summary>
	/// Names the end ("Function.Input" or the output's name) that is about to be linked.
	/// </summary>
	public class LinkedEventArgs : EventArgs
	{
		public LinkedEventArgs(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>
	/// An in-place edit that has ended with a new text. A listener may change NewValue or set
	/// Cancel to refuse it.
	/// </summary>
	public class TextEditEventArgs : EventArgs
	{
		public TextEditEventArgs(string newValue)
		{
			NewValue = newValue;
		}

		public string NewValue { get; set; }
		public bool Cancel { get; set; }
	}

	/// <summary>
	/// The handles of a MoveResizeFrame. Only None is used: resizing is not implemented.
	/// </summary>
	[Flags]
	public enum ResizePoints
	{
		None = 0,
		North = 1,
		NorthEast = 2,
		East = 4,
		SouthEast = 8,
		South = 16,
		SouthWest = 32,
		West = 64,
		NorthWest = 128,
		All = 255
	}

	/// <summary>
	/// What a function node shows: its parameters' icons, or their current values.
	/// </summary>
	public enum FunctionView
	{
		Standard,
		Values
	}

	/// <summary>
	/// What a map input box shows: its name, or its current value.
	/// </summary>
	public enum MapInputViewOption
	{
		DataSlaveName,
		Value
	}

	/// <summary>
	/// The view of a map node: Name (names and icons) or Value (current values). The node
	/// classes compare it with their own view enums and the editor sets it from MapView, so it
	/// converts from each of them by position (the first member of each is the normal view).
	/// </summary>
	public struct MapControlView
	{
		public static readonly MapControlView Name = new MapControlView(0);
		public static readonly MapControlView Value = new MapControlView(1);

		private int _value;

		private MapControlView(int value)
		{
			_value = value;
		}

		public static implicit operator MapControlView(MapView view) { return new MapControlView((int)view); }
		public static implicit operator MapControlView(FunctionView view) { return new MapControlView((int)view); }
		public static implicit operator MapControlView(MapInputViewOption view) { return new MapControlView((int)view); }
		public static bool operator ==(MapControlView a, MapControlView b) { return a._value == b._value; }
		public static bool operator !=(MapControlView a, MapControlView b) { return a._value != b._value; }

		public override bool Equals(object obj)
		{
			return obj is MapControlView && ((MapControlView)obj)._value == _value;
		}

		public override int GetHashCode()
		{
			return _value;
		}
	}
}
