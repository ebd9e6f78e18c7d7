using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Vallerio.DataSlave.Common;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.UI.Controls.Mapping;

namespace Vallerio.DataSlave.UI.Common
{
	/// <summary>
	/// The title bar of a function node: icon, name, execution-mode button and pin. A click on
	/// the icon, pin or mode raises that part's event; elsewhere clicks pass on as the control's
	/// own. Dragging the name moves the selection of the MapDesignerControl the node sits on,
	/// and BeginEdit renames in place (TextEdited on Enter or loss of focus, Escape cancels).
	/// </summary>
	public class TitleBarControl : Control
	{
		private const int PART_SIZE = 16;

		private IconSizes _iconSize = IconSizes.Medium;
		private int _iconIndex = -1;
		private bool _isPinned;
		private ExecutionModes _executionMode;
		private bool _executionModeVisible;
		private TextBox _editBox;
		private Point _pressPoint;
		private Point _lastScreenPoint;
		private MapDesignerControl _moving;

		public event EventHandler IconClick;
		public event EventHandler IconDoubleClick;
		public event EventHandler Pinned;
		public event EventHandler Unpinned;
		public event EventHandler ExecutionModeChanged;
		public event TextEditEventHandler TextEdited;

		public TitleBarControl()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			// Takes part in drags (and drops nothing), so a link dragged over a collapsed node
			// reaches the node's DragEnter and opens it.
			AllowDrop = true;
		}

		/// <summary>
		/// When false the icon is only a picture and clicks on it are the control's own.
		/// </summary>
		public bool ActiveIcon { get; set; }

		public IconSizes IconSize
		{
			get { return _iconSize; }
			set { _iconSize = value; Invalidate(); }
		}

		public int IconIndex
		{
			get { return _iconIndex; }
			set { _iconIndex = value; Invalidate(); }
		}

		public bool IsPinned
		{
			get { return _isPinned; }
			set { _isPinned = value; Invalidate(); }
		}

		public ExecutionModes ExecutionMode
		{
			get { return _executionMode; }
			set { _executionMode = value; Invalidate(); }
		}

		public bool ExecutionModeVisible
		{
			get { return _executionModeVisible; }
			set { _executionModeVisible = value; Invalidate(); }
		}

		/// <summary>
		/// Room for the icon, the text and the buttons, and at least for two columns of
		/// parameter buttons below.
		/// </summary>
		public Size PreferedSize
		{
			get
			{
				int size = (int)_iconSize;
				int width;
				using (Graphics g = CreateGraphics())
				{
					width = (int)g.MeasureString(Text, Font).Width;
				}
				width += size + 16 + (PART_SIZE + 4) * (_executionModeVisible ? 2 : 1);
				return new Size(Math.Max(width, 2 * size + 48), Math.Max(size, Font.Height) + 8);
			}
		}

		private Rectangle IconRectangle
		{
			get { return new Rectangle(4, (Height - (int)_iconSize) / 2, (int)_iconSize, (int)_iconSize); }
		}

		private Rectangle PinRectangle
		{
			get { return new Rectangle(Width - PART_SIZE - 4, (Height - PART_SIZE) / 2, PART_SIZE, PART_SIZE); }
		}

		private Rectangle ModeRectangle
		{
			get { return _executionModeVisible ? new Rectangle(Width - 2 * (PART_SIZE + 4), (Height - PART_SIZE) / 2, PART_SIZE, PART_SIZE) : Rectangle.Empty; }
		}

		private Rectangle TextRectangle
		{
			get { return Rectangle.FromLTRB(IconRectangle.Right + 4, 0, (_executionModeVisible ? ModeRectangle.Left : PinRectangle.Left) - 4, Height); }
		}

		/// <summary>
		/// Shows an edit box over the name.
		/// </summary>
		public void BeginEdit()
		{
			if (_editBox != null)
				return;
			_editBox = new TextBox();
			_editBox.Text = Text;
			Rectangle rect = TextRectangle;
			_editBox.SetBounds(rect.X, (Height - _editBox.Height) / 2, rect.Width, _editBox.Height);
			_editBox.KeyDown += new KeyEventHandler(_editBox_KeyDown);
			_editBox.Leave += new EventHandler(_editBox_Leave);
			Controls.Add(_editBox);
			_editBox.Focus();
			_editBox.SelectAll();
		}

		/// <summary>
		/// Closes the edit box; an accepted, changed name is raised as TextEdited.
		/// </summary>
		public void EndEdit(bool acceptChanges)
		{
			if (_editBox == null)
				return;
			TextBox box = _editBox;
			_editBox = null;
			box.Leave -= new EventHandler(_editBox_Leave);
			Controls.Remove(box);
			box.Dispose();
			if (acceptChanges && box.Text != Text && TextEdited != null)
				TextEdited(this, new TextEditEventArgs(box.Text));
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, Theme.TitleBackground1, Theme.TitleBackground2, LinearGradientMode.Vertical))
			{
				g.FillRectangle(brush, ClientRectangle);
			}
			using (Pen pen = new Pen(Theme.BackgroundDarkDark))
			{
				g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
			}
			Rectangle icon = IconRectangle;
			Runtime.IconCache.DrawIcon(_iconIndex, _iconSize, g, icon.X, icon.Y);
			Rectangle pin = PinRectangle;
			Runtime.IconCache.DrawIcon((int)(_isPinned ? Icons.Pinned : Icons.UnPinned), IconSizes.Small, g, pin.X, pin.Y);
			if (_executionModeVisible)
			{
				Rectangle mode = ModeRectangle;
				Runtime.IconCache.DrawIcon((int)Icons.RunAuto + (int)_executionMode, IconSizes.Small, g, mode.X, mode.Y);
			}
			using (SolidBrush brush = new SolidBrush(Theme.TitleForeground))
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			{
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				g.DrawString(Text, Font, brush, TextRectangle, format);
			}
			base.OnPaint(e);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			Invalidate();
			base.OnTextChanged(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			_pressPoint = e.Location;
			_lastScreenPoint = PointToScreen(e.Location);
			base.OnMouseDown(e);
		}

		/// <summary>
		/// A drag that starts on the name moves the designer's selection, step by step.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button != MouseButtons.Left || _editBox != null || !TextRectangle.Contains(_pressPoint))
				return;
			Point screen = PointToScreen(e.Location);
			Point vector = new Point(screen.X - _lastScreenPoint.X, screen.Y - _lastScreenPoint.Y);
			if (_moving == null)
			{
				Size drag = SystemInformation.DragSize;
				if (Math.Abs(vector.X) <= drag.Width && Math.Abs(vector.Y) <= drag.Height)
					return;
				_moving = Parent == null ? null : Parent.Parent as MapDesignerControl;
				if (_moving == null)
					return;
				_moving.MoveBegin();
			}
			_lastScreenPoint = screen;
			_moving.MoveUpdate(vector);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_moving != null)
			{
				MapDesignerControl designer = _moving;
				_moving = null;
				designer.MoveEnd();
			}
			base.OnMouseUp(e);
		}

		protected override void OnClick(EventArgs e)
		{
			if (ActiveIcon && IconRectangle.Contains(_pressPoint))
			{
				if (IconClick != null)
					IconClick(this, e);
			}
			else if (PinRectangle.Contains(_pressPoint))
			{
				_isPinned = !_isPinned;
				Invalidate();
				EventHandler handler = _isPinned ? Pinned : Unpinned;
				if (handler != null)
					handler(this, e);
			}
			else if (ModeRectangle.Contains(_pressPoint))
			{
				// The mode steps through the values of ExecutionModes in turn.
				ExecutionMode = (ExecutionModes)(((int)_executionMode + 1) % Enum.GetValues(typeof(ExecutionModes)).Length);
				if (ExecutionModeChanged != null)
					ExecutionModeChanged(this, e);
			}
			else
				base.OnClick(e);
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			if (ActiveIcon && IconRectangle.Contains(_pressPoint))
			{
				if (IconDoubleClick != null)
					IconDoubleClick(this, e);
			}
			else if (!PinRectangle.Contains(_pressPoint) && !ModeRectangle.Contains(_pressPoint))
				base.OnDoubleClick(e);
		}

		private void _editBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				e.Handled = e.SuppressKeyPress = true;
				EndEdit(e.KeyCode == Keys.Enter);
			}
		}

		private void _editBox_Leave(object sender, EventArgs e)
		{
			EndEdit(true);
		}
	}
}
