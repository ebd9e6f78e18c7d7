using System;
using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls.Mapping
{
	/// <summary>
	/// Base of the controls a MapDesignerControl shows for the map's objects. The Tag of a
	/// control holds the Guid of its object, which is how the designer finds it.
	/// </summary>
	public abstract class MapControl : Control
	{
		private MapControlView _view;
		private bool _selected;

		public event EventHandler ControlRefreshed;

		/// <summary>
		/// Names or values; a change calls OnViewChanged.
		/// </summary>
		public MapControlView View
		{
			get { return _view; }
			set
			{
				if (_view != value)
				{
					_view = value;
					OnViewChanged();
				}
			}
		}

		/// <summary>
		/// Selected controls are drawn highlighted; the designer moves them together.
		/// </summary>
		public bool Selected
		{
			get { return _selected; }
			set
			{
				if (_selected != value)
				{
					_selected = value;
					Invalidate();
					// The designer draws links and selection marks, so it repaints too.
					if (Parent != null)
						Parent.Invalidate();
				}
			}
		}

		/// <summary>
		/// False for controls that follow others (links): they get no move frame.
		/// </summary>
		public bool Moveable { get; set; } = true;

		/// <summary>
		/// The size the control would take to show all it holds.
		/// </summary>
		public virtual Size PreferedSize
		{
			get { return Size; }
		}

		/// <summary>
		/// Lays the control out again from its map object.
		/// </summary>
		public abstract void RefreshControl();

		/// <summary>
		/// Where, in the designer's coordinates, a link to the object with this Guid attaches;
		/// Point.Empty when the control has no such object.
		/// </summary>
		public virtual Point GetLinkPoint(Guid guid)
		{
			return Point.Empty;
		}

		/// <summary>
		/// Lays the control out for the new view.
		/// </summary>
		protected virtual void OnViewChanged()
		{
			RefreshControl();
		}

		protected void OnControlRefreshed()
		{
			if (ControlRefreshed != null)
				ControlRefreshed(this, EventArgs.Empty);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			DrawBorder(e.Graphics, ClientRectangle);
		}

		/// <summary>
		/// Outlines a selected control in the highlight colour.
		/// </summary>
		protected virtual void DrawBorder(Graphics g, Rectangle rectRender)
		{
			if (_selected)
			{
				using (Pen pen = new Pen(Theme.Highlight))
				{
					g.DrawRectangle(pen, rectRender.X, rectRender.Y, rectRender.Width - 1, rectRender.Height - 1);
				}
			}
		}
	}
}
