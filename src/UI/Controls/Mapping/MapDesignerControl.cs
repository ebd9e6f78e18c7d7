using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// The map canvas. It holds the node controls and draws, beneath them, the links and the
	/// selection frames: the MapLinkControls and MoveResizeFrames it holds are kept hidden and
	/// only lend their shapes and bounds, because a child control cannot be shaped under Mono
	/// (its whole rectangle would hide and catch what lies below). A press on a frame's ring
	/// moves the selection; a press on a link, or on nothing, is raised as ObjectMouseDown.
	/// </summary>
	public class MapDesignerControl : Control
	{
		private const int GRID_SIZE = 10;

		private bool _moved;
		private bool _ringMoving;
		private Point _lastPoint;

		/// <summary>
		/// A press on the canvas itself: MapObject is the MapLinkControl hit, or null.
		/// </summary>
		public event MapObjectMouseEventHandler ObjectMouseDown;

		/// <summary>
		/// The selection was moved (raised once, at the end of the move).
		/// </summary>
		public event EventHandler MoveCompleted;

		public MapDesignerControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			AllowDrop = true;
		}

		/// <summary>
		/// The control whose Tag is the Guid, or null.
		/// </summary>
		public MapControl FindControl(Guid guid)
		{
			foreach (Control c in Controls)
			{
				if (c is MapControl && c.Tag is Guid && (Guid)c.Tag == guid)
					return (MapControl)c;
			}
			return null;
		}

		public void MoveBegin()
		{
			_moved = false;
		}

		/// <summary>
		/// Moves every selected movable control by the vector, stopping at the top and left edges.
		/// </summary>
		public void MoveUpdate(Point vector)
		{
			foreach (Control c in Controls)
			{
				if (IsMoving(c))
				{
					vector.X = Math.Max(vector.X, -c.Left);
					vector.Y = Math.Max(vector.Y, -c.Top);
				}
			}
			if (vector.IsEmpty)
				return;
			_moved = true;
			foreach (Control c in Controls)
			{
				if (IsMoving(c))
					c.Location = new Point(c.Left + vector.X, c.Top + vector.Y);
			}
		}

		public void MoveEnd()
		{
			if (_moved && MoveCompleted != null)
				MoveCompleted(this, EventArgs.Empty);
			_moved = false;
		}

		private static bool IsMoving(Control c)
		{
			MapControl control = c as MapControl;
			return control != null && control.Selected && control.Moveable;
		}

		/// <summary>
		/// The link whose arrow passes within two pixels of the point, or null.
		/// </summary>
		public MapLinkControl LinkAt(Point point)
		{
			Rectangle near = new Rectangle(point.X - 2, point.Y - 2, 5, 5);
			foreach (Control c in Controls)
			{
				if (c is MapLinkControl && c.Region != null)
				{
					near.Offset(-c.Left, -c.Top);
					bool hit = c.Region.IsVisible(near);
					near.Offset(c.Left, c.Top);
					if (hit)
						return (MapLinkControl)c;
				}
			}
			return null;
		}

		private static Rectangle Inner(Control frame)
		{
			return Rectangle.Inflate(frame.Bounds, -MoveResizeFrame.FrameWidth, -MoveResizeFrame.FrameWidth);
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (e.Control is MoveResizeFrame || e.Control is MapLinkControl)
			{
				e.Control.Visible = false;
				e.Control.Move += new EventHandler(drawn_Changed);
				e.Control.Resize += new EventHandler(drawn_Changed);
				e.Control.RegionChanged += new EventHandler(drawn_Changed);
				if (e.Control is MoveResizeFrame)
					((MoveResizeFrame)e.Control).MasterFrameChanged += new EventHandler(drawn_Changed);
			}
			Invalidate();
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			Invalidate();
		}

		private void drawn_Changed(object sender, EventArgs e)
		{
			Invalidate();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			using (SolidBrush brush = new SolidBrush(Theme.DesignerBackground))
			{
				e.Graphics.FillRectangle(brush, ClientRectangle);
			}
			if (!Theme.DesignerGridVisible)
				return;
			using (Bitmap dot = new Bitmap(GRID_SIZE, GRID_SIZE))
			{
				dot.SetPixel(0, 0, Theme.BackgroundDark);
				using (TextureBrush brush = new TextureBrush(dot))
				{
					e.Graphics.FillRectangle(brush, ClientRectangle);
				}
			}
		}

		/// <summary>
		/// Draws the links (highlighted when selected) and a ring round each selected node,
		/// hatched for the lead one.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			foreach (Control c in Controls)
			{
				if (c is MapLinkControl && c.Region != null)
				{
					using (Region region = c.Region.Clone())
					using (SolidBrush brush = new SolidBrush(((MapLinkControl)c).Selected ? Theme.Highlight : Color.Black))
					{
						region.Translate(c.Left, c.Top);
						e.Graphics.FillRegion(brush, region);
					}
				}
				else if (c is MoveResizeFrame && ((MoveResizeFrame)c).Control != null)
				{
					using (Region ring = new Region(c.Bounds))
					using (Brush brush = ((MoveResizeFrame)c).MasterFrame ? (Brush)new HatchBrush(HatchStyle.BackwardDiagonal, Color.White, Theme.Highlight) : new SolidBrush(Theme.Highlight))
					{
						ring.Exclude(Inner(c));
						e.Graphics.FillRegion(brush, ring);
					}
				}
			}
			base.OnPaint(e);
		}

		/// <summary>
		/// A press on a selection ring starts moving the selection; any other press is raised.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
			{
				foreach (Control c in Controls)
				{
					if (c is MoveResizeFrame && c.Bounds.Contains(e.Location) && !Inner(c).Contains(e.Location))
					{
						_ringMoving = true;
						_lastPoint = e.Location;
						MoveBegin();
						return;
					}
				}
			}
			if (ObjectMouseDown != null)
				ObjectMouseDown(this, new MapObjectMouseEventArgs(LinkAt(e.Location), e));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_ringMoving)
			{
				MoveUpdate(new Point(e.X - _lastPoint.X, e.Y - _lastPoint.Y));
				_lastPoint = e.Location;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (_ringMoving)
			{
				_ringMoving = false;
				MoveEnd();
			}
		}
	}
}
