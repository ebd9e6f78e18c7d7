using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// The map editor surface: a scrolling MapDesignerControl showing a node for each input,
	/// function and output of Map and an arrow for each link, kept in step with the map.
	/// Nodes are selected by clicking (Ctrl adds or removes), moved by dragging a function's
	/// name or a selection ring, and linked by dragging an output onto an input (the map decides
	/// which links it takes). A function type dropped on it, as typeof(Type) data, is created
	/// and added where it was dropped.
	/// </summary>
	public class MapEdit : UserControl
	{
		private const int MARGIN = 50;

		private MapDesignerControl _designer;
		private MapControlSelection _selection;
		private Map _map;
		private MapView _view;

		/// <summary>
		/// The selection changed; the arguments hold the selected map objects.
		/// </summary>
		public event SelectionChangedEventHandler SelectionChanged;

		/// <summary>
		/// The map was edited: a function added, moved, renamed, deleted or set up, or a link made.
		/// </summary>
		public event EventHandler Changed;

		public MapEdit()
		{
			AutoScroll = true;
			_designer = new MapDesignerControl();
			_designer.ObjectMouseDown += new MapObjectMouseEventHandler(_designer_ObjectMouseDown);
			_designer.DragEnter += new DragEventHandler(_designer_DragEnter);
			_designer.DragDrop += new DragEventHandler(_designer_DragDrop);
			Controls.Add(_designer);
			_selection = new MapControlSelection(_designer);
		}

		#region Properties
		/// <summary>
		/// The map shown and edited; null shows nothing.
		/// </summary>
		public Map Map
		{
			get { return _map; }
			set { SetMap(value); }
		}

		/// <summary>
		/// Normal shows names and icons, Preview the current values.
		/// </summary>
		public MapView View
		{
			get { return _view; }
			set
			{
				_view = value;
				foreach (Control c in _designer.Controls)
				{
					if (c is MapControl)
						((MapControl)c).View = value;
				}
			}
		}

		/// <summary>
		/// The selected function when it is the only thing selected, else null.
		/// </summary>
		public Function SelectedFunction
		{
			get { return _selection.Count == 1 && _selection[0] is MapFunctionControl ? ((MapFunctionControl)_selection[0]).Function : null; }
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Adds the function to the map at the location and selects its node.
		/// </summary>
		public void AddFunction(Function function, Point location)
		{
			function.Location = location;
			_map.Functions.Add(function);
			MapControl node = _designer.FindControl(function.Guid);
			_selection.Clear();
			if (node != null)
				_selection.Add(node);
			OnSelectionChanged();
		}

		/// <summary>
		/// Removes the selected links and functions from the map (the map drops the links of a
		/// removed function). The map's inputs and outputs stay.
		/// </summary>
		public void DeleteSelection()
		{
			foreach (MapControl c in new ArrayList(_selection))
			{
				if (c is MapLinkControl && _map.Links.Contains(((MapLinkControl)c).Link))
					_map.Links.Remove(((MapLinkControl)c).Link);
				else if (c is MapFunctionControl)
					_map.Functions.Remove(((MapFunctionControl)c).Function);
			}
			_selection.Clear();
			OnSelectionChanged();
		}
		#endregion

		#region Building
		private void SetMap(Map map)
		{
			if (_map != null)
			{
				_map.Changed -= new EventHandler(_map_Changed);
				Listen(_map.Inputs, false);
				Listen(_map.Outputs, false);
				Listen(_map.Functions, false);
				Listen(_map.Links, false);
			}
			_selection.Clear();
			while (_designer.Controls.Count > 0)
				_designer.Controls[0].Dispose();
			_map = map;
			if (_map != null)
			{
				foreach (MapInput input in _map.Inputs)
					AddNode(input);
				foreach (MapOutput output in _map.Outputs)
					AddNode(output);
				foreach (Function function in _map.Functions)
					AddNode(function);
				foreach (Link link in _map.Links)
					AddNode(link);
				Listen(_map.Inputs, true);
				Listen(_map.Outputs, true);
				Listen(_map.Functions, true);
				Listen(_map.Links, true);
				_map.Changed += new EventHandler(_map_Changed);
			}
			UpdateDesignerSize();
			OnSelectionChanged();
		}

		private void Listen(CollectionWithEvents collection, bool listen)
		{
			if (listen)
			{
				collection.Inserted += new CollectionChange(collection_Inserted);
				collection.Removed += new CollectionChange(collection_Removed);
				collection.Cleared += new CollectionClear(collection_Cleared);
			}
			else
			{
				collection.Inserted -= new CollectionChange(collection_Inserted);
				collection.Removed -= new CollectionChange(collection_Removed);
				collection.Cleared -= new CollectionClear(collection_Cleared);
			}
		}

		/// <summary>
		/// Puts the control for a map input, output, function or link on the canvas. A link
		/// control is parented before its link is set, because it finds its ends on the canvas.
		/// </summary>
		private void AddNode(MapObject mapObject)
		{
			MapControl node;
			if (mapObject is Link)
			{
				MapLinkControl link = new MapLinkControl();
				_designer.Controls.Add(link);
				link.SetLink((Link)mapObject);
				return;
			}
			// Map inputs and outputs take their size from their contents only with AutoSize.
			if (mapObject is MapInput)
				node = new MapInputControl((MapInput)mapObject) { AutoSize = true };
			else if (mapObject is MapOutput)
				node = new MapOutputControl((MapOutput)mapObject) { AutoSize = true };
			else
			{
				MapFunctionControl function = new MapFunctionControl((Function)mapObject);
				function.TextEdited += new TextEditEventHandler(function_TextEdited);
				function.InputClick += new MapObjectEventHandler(function_ParameterClick);
				function.OutputClick += new MapObjectEventHandler(function_ParameterClick);
				function.InputDoubleClick += new MapObjectEventHandler(function_ParameterDoubleClick);
				function.OutputDoubleClick += new MapObjectEventHandler(function_ParameterDoubleClick);
				function.DoubleClick += new EventHandler(node_DoubleClick);
				node = function;
			}
			node.MouseDown += new MouseEventHandler(node_MouseDown);
			node.Move += new EventHandler(node_Resized);
			node.Resize += new EventHandler(node_Resized);
			_designer.Controls.Add(node);
			node.View = _view;
			node.RefreshControl();
		}

		private void RemoveNode(MapObject mapObject)
		{
			MapControl node = _designer.FindControl(mapObject.Guid);
			if (node == null)
				return;
			_selection.Remove(node);
			node.Dispose();
		}

		/// <summary>
		/// Makes the canvas at least as large as the view and large enough for every node.
		/// </summary>
		private void UpdateDesignerSize()
		{
			Size size = ClientSize;
			foreach (Control c in _designer.Controls)
			{
				if (c is MapControl && ((MapControl)c).Moveable)
				{
					size.Width = Math.Max(size.Width, c.Right + MARGIN);
					size.Height = Math.Max(size.Height, c.Bottom + MARGIN);
				}
			}
			_designer.Size = size;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateDesignerSize();
		}
		#endregion

		#region Selection
		/// <summary>
		/// A plain click selects only the control, unless it is already selected (so a selection
		/// can be dragged as a whole); Ctrl+click adds or removes it.
		/// </summary>
		private void Select(MapControl control)
		{
			if ((ModifierKeys & Keys.Control) == Keys.Control)
			{
				if (control.Selected)
					_selection.Remove(control);
				else
					_selection.Add(control);
			}
			else if (!control.Selected)
			{
				_selection.Clear();
				_selection.Add(control);
			}
			OnSelectionChanged();
		}

		protected virtual void OnSelectionChanged()
		{
			if (SelectionChanged == null)
				return;
			ArrayList selection = new ArrayList();
			foreach (MapControl c in _selection)
			{
				if (c is MapFunctionControl)
					selection.Add(((MapFunctionControl)c).Function);
				else if (c is MapInputControl)
					selection.Add(((MapInputControl)c).MapInput);
				else if (c is MapOutputControl)
					selection.Add(((MapOutputControl)c).MapOutput);
				else if (c is MapLinkControl)
					selection.Add(((MapLinkControl)c).Link);
			}
			SelectionChanged(this, new SelectionChangedEventArgs(selection.ToArray()));
		}

		protected virtual void OnChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}
		#endregion

		#region Event handlers
		private void collection_Inserted(int index, object value)
		{
			AddNode((MapObject)value);
			UpdateDesignerSize();
		}

		private void collection_Removed(int index, object value)
		{
			RemoveNode((MapObject)value);
		}

		private void collection_Cleared()
		{
			SetMap(_map);
		}

		/// <summary>
		/// Every edit of the map reaches the map as a change.
		/// </summary>
		private void _map_Changed(object sender, EventArgs e)
		{
			OnChanged();
		}

		private void node_MouseDown(object sender, MouseEventArgs e)
		{
			Select((MapControl)sender);
		}

		private void node_Resized(object sender, EventArgs e)
		{
			UpdateDesignerSize();
		}

		/// <summary>
		/// A press on a link selects it; one on the bare canvas clears the selection.
		/// </summary>
		private void _designer_ObjectMouseDown(object sender, MapObjectMouseEventArgs e)
		{
			if (e.MapObject != null)
				Select((MapControl)e.MapObject);
			else if ((ModifierKeys & Keys.Control) != Keys.Control)
			{
				_selection.Clear();
				OnSelectionChanged();
			}
			_designer.Focus();
		}

		private void function_TextEdited(object sender, TextEditEventArgs e)
		{
			e.Cancel = e.NewValue.Trim().Length == 0;
		}

		private void function_ParameterClick(object sender, MapObjectEventArgs e)
		{
			Select((MapControl)sender);
		}

		private void function_ParameterDoubleClick(object sender, MapObjectEventArgs e)
		{
			node_DoubleClick(sender, e);
		}

		/// <summary>
		/// Opens the function's property page and shows what it changed.
		/// </summary>
		private void node_DoubleClick(object sender, EventArgs e)
		{
			MapFunctionControl node = (MapFunctionControl)sender;
			if (node.Function.DisplayPropertyPage())
				node.RefreshControl();
		}

		private static Type DroppedFunctionType(DragEventArgs e)
		{
			Type type = e.Data.GetDataPresent(typeof(Type)) ? e.Data.GetData(typeof(Type)) as Type : null;
			return type != null && typeof(Function).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
		}

		private void _designer_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = _map != null && DroppedFunctionType(e) != null ? DragDropEffects.Copy : DragDropEffects.None;
		}

		private void _designer_DragDrop(object sender, DragEventArgs e)
		{
			Type type = DroppedFunctionType(e);
			if (_map != null && type != null)
				AddFunction((Function)Activator.CreateInstance(type), _designer.PointToClient(new Point(e.X, e.Y)));
		}
		#endregion
	}
}
