using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Vallerio.DataSlave.UI.Controls
{
	#region Event arguments
	/// <summary>
	/// An item of a ListBar that was clicked, with the mouse button and the point in the bar.
	/// </summary>
	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(ListBarItem item, Point location, MouseButtons mouseButton)
		{
			Item = item;
			Location = location;
			MouseButton = mouseButton;
		}

		public ListBarItem Item { get; private set; }
		public Point Location { get; private set; }
		public MouseButtons MouseButton { get; private set; }
	}

	/// <summary>
	/// Arguments of ListBar.ItemClicked and ItemDoubleClicked.
	/// </summary>
	public class ItemClickedEventArgs : ItemClickEventArgs
	{
		public ItemClickedEventArgs(ListBarItem item, Point location, MouseButtons mouseButton) : base(item, location, mouseButton)
		{
		}
	}

	/// <summary>
	/// A group header of a ListBar that was clicked.
	/// </summary>
	public class GroupClickedEventArgs : EventArgs
	{
		public GroupClickedEventArgs(ListBarGroup group, MouseButtons mouseButton)
		{
			Group = group;
			MouseButton = mouseButton;
		}

		public ListBarGroup Group { get; private set; }
		public MouseButtons MouseButton { get; private set; }
	}

	/// <summary>
	/// The group about to be shown; setting Cancel keeps the current one.
	/// </summary>
	public class BeforeGroupChangedEventArgs : EventArgs
	{
		public BeforeGroupChangedEventArgs(ListBarGroup group)
		{
			Group = group;
		}

		public ListBarGroup Group { get; private set; }
		public bool Cancel { get; set; }
	}

	/// <summary>
	/// The item about to be clicked; setting Cancel drops the click.
	/// </summary>
	public class BeforeItemClickedEventArgs : EventArgs
	{
		public BeforeItemClickedEventArgs(ListBarItem item)
		{
			Item = item;
		}

		public ListBarItem Item { get; private set; }
		public bool Cancel { get; set; }
	}

	/// <summary>
	/// A caption edit of a group or an item.
	/// </summary>
	public class ListBarLabelEditEventArgs : EventArgs
	{
		public ListBarLabelEditEventArgs(object target, string label)
		{
			Target = target;
			Label = label;
		}

		public object Target { get; private set; }
		public string Label { get; set; }
		public bool Cancel { get; set; }
	}
	#endregion

	#region Class : ListBar
	/// <summary>
	/// An Outlook-style bar: a stack of group headers, the selected group's items shown between
	/// the headers above it and those below, with scroll buttons when they do not fit. Clicking a
	/// header shows that group; clicking or double-clicking an item raises ItemClicked or
	/// ItemDoubleClicked; dragging an item drags its Tag (under typeof(Type) too when it is a Type).
	/// </summary>
	public class ListBar : Control
	{
		private ImageList _largeImageList;
		private ImageList _smallImageList;
		private ListBarDrawStyle _drawStyle;
		private ListBarGroup _selectedGroup;
		private ListBarScrollButton _scrollUp;
		private ListBarScrollButton _scrollDown;
		private ToolTip _toolTip = new ToolTip();
		private Rectangle _barRectangle;
		private object _hot;
		private object _pressed;
		private Point _pressPoint;

		public event ItemClickedEventHandler ItemClicked;
		public event ItemClickedEventHandler ItemDoubleClicked;
		public event GroupClickedEventHandler GroupClicked;
		public event BeforeGroupChangedEventHandler BeforeGroupChanged;
		public event BeforeItemClickedEventHandler BeforeItemClicked;

		public ListBar()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
			Groups = new ListBarGroupCollection(this);
			_scrollUp = CreateListBarScrollButton(ListBarScrollButton.ListBarScrollButtonType.ScrollButtonUp);
			_scrollDown = CreateListBarScrollButton(ListBarScrollButton.ListBarScrollButtonType.ScrollButtonDown);
		}

		public ListBarGroupCollection Groups { get; private set; }

		public ImageList LargeImageList
		{
			get { return _largeImageList; }
			set { _largeImageList = value; Invalidate(); }
		}

		public ImageList SmallImageList
		{
			get { return _smallImageList; }
			set { _smallImageList = value; Invalidate(); }
		}

		public ListBarDrawStyle DrawStyle
		{
			get { return _drawStyle; }
			set { _drawStyle = value; Invalidate(); }
		}

		/// <summary>
		/// The group whose items are shown; the first group added is selected.
		/// </summary>
		public ListBarGroup SelectedGroup
		{
			get { return _selectedGroup; }
			set { _selectedGroup = value; Invalidate(); }
		}

		/// <summary>
		/// Makes the bar's scroll buttons; override to give them another look.
		/// </summary>
		protected virtual ListBarScrollButton CreateListBarScrollButton(ListBarScrollButton.ListBarScrollButtonType buttonType)
		{
			return new ListBarScrollButton(buttonType);
		}

		/// <summary>
		/// Draws the border of the control, last.
		/// </summary>
		protected virtual void RenderControlBorder(Graphics gfx)
		{
			ControlPaint.DrawBorder(gfx, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
		}

		/// <summary>
		/// Called by the collections when groups or items change.
		/// </summary>
		internal void OnGroupsChanged()
		{
			if (_selectedGroup == null || !Groups.Contains(_selectedGroup))
				_selectedGroup = Groups.Count > 0 ? Groups[0] : null;
			Invalidate();
		}

		private ImageList ImagesFor(ListBarGroup group)
		{
			return group.View == ListBarGroupView.LargeIcons || group.View == ListBarGroupView.LargeIconsOnly ? _largeImageList : _smallImageList;
		}

		/// <summary>
		/// Places the headers (those up to the selected group at the top, the rest at the
		/// bottom), the item area between them, the selected group's items and the scroll buttons.
		/// </summary>
		private void LayoutBar()
		{
			int top = 0, bottom = ClientSize.Height;
			int selected = Groups.IndexOf(_selectedGroup);
			for (int i = 0; i < Groups.Count; i++)
			{
				ListBarGroup group = Groups[i];
				group.ButtonWidth = ClientSize.Width;
				if (i <= selected)
				{
					group.ButtonLocation = new Point(0, top);
					top += group.ButtonHeight;
				}
			}
			for (int i = Groups.Count - 1; i > selected; i--)
			{
				bottom -= Groups[i].ButtonHeight;
				Groups[i].ButtonLocation = new Point(0, bottom);
			}
			_barRectangle = Rectangle.FromLTRB(0, top, ClientSize.Width, Math.Max(top, bottom));
			_scrollUp.Visible = _scrollDown.Visible = false;
			if (_selectedGroup == null)
				return;
			ImageList images = ImagesFor(_selectedGroup);
			bool large = images == _largeImageList;
			Size imageSize = images == null ? Size.Empty : images.ImageSize;
			int height = large ? imageSize.Height + 13 + 2 * Font.Height : Math.Max(imageSize.Height, Font.Height) + 8;
			int y = _barRectangle.Top + 4;
			foreach (ListBarItem item in _selectedGroup.Items)
			{
				item.Owner = this;
				item.Location = new Point(_barRectangle.Left + 4, y);
				item.Width = _barRectangle.Width - 8;
				item.Height = height;
				y += height + 2;
			}
			int offset = _selectedGroup.ScrollOffset;
			_scrollUp.Visible = offset < 0;
			_scrollDown.Visible = y + offset > _barRectangle.Bottom;
			_scrollUp.Rectangle = new Rectangle(_barRectangle.Right - 20, _barRectangle.Top + 4, 16, 16);
			_scrollDown.Rectangle = new Rectangle(_barRectangle.Right - 20, _barRectangle.Bottom - 20, 16, 16);
		}

		/// <summary>
		/// The scroll button, group header or item under the point, or null.
		/// </summary>
		private object HitTest(Point point)
		{
			LayoutBar();
			if (_scrollUp.Visible && _scrollUp.Rectangle.Contains(point))
				return _scrollUp;
			if (_scrollDown.Visible && _scrollDown.Rectangle.Contains(point))
				return _scrollDown;
			foreach (ListBarGroup group in Groups)
			{
				if (new Rectangle(group.ButtonLocation, new Size(group.ButtonWidth, group.ButtonHeight)).Contains(point))
					return group;
			}
			if (_selectedGroup != null && _barRectangle.Contains(point))
			{
				foreach (ListBarItem item in _selectedGroup.Items)
				{
					if (new Rectangle(item.Location.X, item.Location.Y + _selectedGroup.ScrollOffset, item.Width, item.Height).Contains(point))
						return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Sets the hover and pressed flags of every part from _hot and _pressed, and repaints.
		/// </summary>
		private void UpdateStates()
		{
			foreach (ListBarGroup group in Groups)
			{
				group.MouseOver = group == _hot;
				group.MouseDown = group == _pressed;
				foreach (ListBarItem item in group.Items)
				{
					item.MouseOver = item == _hot;
					item.MouseDown = item == _pressed;
				}
			}
			_scrollUp.MouseOver = _scrollUp == _hot;
			_scrollUp.MouseDown = _scrollUp == _pressed;
			_scrollDown.MouseOver = _scrollDown == _hot;
			_scrollDown.MouseDown = _scrollDown == _pressed;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			LayoutBar();
			foreach (ListBarGroup group in Groups)
				group.DrawButton(e.Graphics, Font, Enabled);
			if (_selectedGroup != null)
			{
				e.Graphics.SetClip(_barRectangle);
				_selectedGroup.DrawBar(e.Graphics, _barRectangle, ImagesFor(_selectedGroup), Font, _drawStyle, Enabled);
				e.Graphics.ResetClip();
			}
			_scrollUp.DrawItem(e.Graphics, BackColor, Enabled);
			_scrollDown.DrawItem(e.Graphics, BackColor, Enabled);
			RenderControlBorder(e.Graphics);
			base.OnPaint(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			ListBarItem pressedItem = _pressed as ListBarItem;
			Size drag = SystemInformation.DragSize;
			if (pressedItem != null && pressedItem.Tag != null && e.Button == MouseButtons.Left
				&& (Math.Abs(e.X - _pressPoint.X) > drag.Width || Math.Abs(e.Y - _pressPoint.Y) > drag.Height))
			{
				_pressed = null;
				UpdateStates();
				DataObject data = new DataObject(pressedItem.Tag);
				if (pressedItem.Tag is Type)
					data.SetData(typeof(Type), pressedItem.Tag);
				DoDragDrop(data, DragDropEffects.Copy);
				return;
			}
			object hot = HitTest(e.Location);
			if (hot != _hot)
			{
				_hot = hot;
				_toolTip.SetToolTip(this, hot is ListBarItem ? ((ListBarItem)hot).ToolTipText : hot is ListBarGroup ? ((ListBarGroup)hot).ToolTipText : null);
				UpdateStates();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			_hot = null;
			UpdateStates();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			_pressed = HitTest(e.Location);
			_pressPoint = e.Location;
			UpdateStates();
		}

		/// <summary>
		/// A release over the part that was pressed activates it.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			object hit = HitTest(e.Location);
			object pressed = _pressed;
			_pressed = null;
			UpdateStates();
			if (hit == null || hit != pressed)
				return;
			if (hit is ListBarScrollButton)
			{
				int step = _selectedGroup.Items.Count > 0 ? _selectedGroup.Items[0].Height + 2 : 0;
				_selectedGroup.ScrollOffset += hit == _scrollUp ? step : -step;
				Invalidate();
			}
			else if (hit is ListBarGroup)
			{
				ListBarGroup group = (ListBarGroup)hit;
				BeforeGroupChangedEventArgs before = new BeforeGroupChangedEventArgs(group);
				if (group != _selectedGroup && BeforeGroupChanged != null)
					BeforeGroupChanged(this, before);
				if (!before.Cancel)
					SelectedGroup = group;
				if (GroupClicked != null)
					GroupClicked(this, new GroupClickedEventArgs(group, e.Button));
			}
			else
			{
				ListBarItem item = (ListBarItem)hit;
				BeforeItemClickedEventArgs before = new BeforeItemClickedEventArgs(item);
				if (BeforeItemClicked != null)
					BeforeItemClicked(this, before);
				if (!before.Cancel && item.Enabled && ItemClicked != null)
					ItemClicked(this, new ItemClickedEventArgs(item, e.Location, e.Button));
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			ListBarItem item = HitTest(e.Location) as ListBarItem;
			if (item != null && item.Enabled && ItemDoubleClicked != null)
				ItemDoubleClicked(this, new ItemClickedEventArgs(item, e.Location, e.Button));
		}
	}
	#endregion

	#region Class : ListBarScrollButton
	/// <summary>
	/// A button that scrolls the items of a ListBar up or down.
	/// </summary>
	public class ListBarScrollButton
	{
		public enum ListBarScrollButtonType
		{
			ScrollButtonUp,
			ScrollButtonDown
		}

		public ListBarScrollButton(ListBarScrollButtonType buttonType)
		{
			ButtonType = buttonType;
		}

		public ListBarScrollButtonType ButtonType { get; private set; }
		public Rectangle Rectangle { get; set; }
		public bool Visible { get; set; }
		public bool MouseDown { get; set; }
		public bool MouseOver { get; set; }

		public virtual void DrawItem(Graphics gfx, Color defaultBackColor, bool controlEnabled)
		{
			if (Visible)
				ControlPaint.DrawScrollButton(gfx, Rectangle, ButtonType == ListBarScrollButtonType.ScrollButtonUp ? ScrollButton.Up : ScrollButton.Down,
					!controlEnabled ? ButtonState.Inactive : MouseDown && MouseOver ? ButtonState.Pushed : ButtonState.Normal);
		}
	}
	#endregion

	#region Class : ListBarGroup
	/// <summary>
	/// A group of a ListBar: its header button and its items.
	/// </summary>
	public class ListBarGroup
	{
		/// <summary>
		/// The header button's bounds; the bar sets location and width, the height is the group's.
		/// </summary>
		protected Rectangle rectangle = new Rectangle(0, 0, 0, 24);
		private int _scrollOffset;

		public ListBarGroup() : this(string.Empty)
		{
		}

		public ListBarGroup(string caption) : this(caption, null, null)
		{
		}

		public ListBarGroup(string caption, ListBarItem[] subItems) : this(caption)
		{
			foreach (ListBarItem item in subItems)
				Items.Add(item);
		}

		public ListBarGroup(string caption, string toolTipText) : this(caption, toolTipText, null)
		{
		}

		public ListBarGroup(string caption, string toolTipText, object tag)
		{
			Items = new ListBarItemCollection();
			Caption = caption;
			ToolTipText = toolTipText;
			Tag = tag;
		}

		public ListBarItemCollection Items { get; private set; }
		public string Caption { get; set; }
		public string ToolTipText { get; set; }
		public object Tag { get; set; }
		public ListBarGroupView View { get; set; }

		/// <summary>
		/// How far the items are scrolled up, as a negative number of pixels.
		/// </summary>
		public int ScrollOffset
		{
			get { return _scrollOffset; }
			set { _scrollOffset = Math.Min(0, value); }
		}

		/// <summary>
		/// The caption's font; null uses the bar's.
		/// </summary>
		public Font Font { get; set; }
		public Color ForeColor { get; set; } = SystemColors.ControlText;
		public Color BackColor { get; set; } = SystemColors.Control;
		public bool MouseDown { get; set; }
		public bool MouseOver { get; set; }

		public Point ButtonLocation
		{
			get { return rectangle.Location; }
			internal set { rectangle.Location = value; }
		}

		public int ButtonWidth
		{
			get { return rectangle.Width; }
			internal set { rectangle.Width = value; }
		}

		public int ButtonHeight
		{
			get { return rectangle.Height; }
		}

		/// <summary>
		/// Draws the group's items in the bar area.
		/// </summary>
		public virtual void DrawBar(Graphics gfx, Rectangle bounds, ImageList ils, Font defaultFont, ListBarDrawStyle style, bool enabled)
		{
			bool iconsOnly = View == ListBarGroupView.LargeIconsOnly || View == ListBarGroupView.SmallIconsOnly;
			foreach (ListBarItem item in Items)
				item.DrawButton(gfx, ils, defaultFont, style, View, _scrollOffset, enabled, iconsOnly);
		}

		/// <summary>
		/// Draws the header button.
		/// </summary>
		public virtual void DrawButton(Graphics gfx, Font font, bool enabled)
		{
			Rectangle bounds = rectangle;
			ControlPaint.DrawButton(gfx, bounds, MouseDown && MouseOver ? ButtonState.Pushed : ButtonState.Normal);
			using (SolidBrush brush = new SolidBrush(enabled ? ForeColor : SystemColors.GrayText))
			using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
			{
				format.Alignment = format.LineAlignment = StringAlignment.Center;
				gfx.DrawString(Caption, Font ?? font, brush, bounds, format);
			}
		}
	}
	#endregion

	#region Class : ListBarItem
	/// <summary>
	/// An item of a ListBarGroup: an icon and a caption, with a tag for the program.
	/// </summary>
	public class ListBarItem
	{
		/// <summary>
		/// Set by DrawButton: where the caption and the icon were drawn.
		/// </summary>
		protected Rectangle textRectangle;
		protected Rectangle iconRectangle;

		public ListBarItem() : this(string.Empty)
		{
		}

		public ListBarItem(string caption) : this(caption, -1)
		{
		}

		public ListBarItem(string caption, int iconIndex) : this(caption, iconIndex, null)
		{
		}

		public ListBarItem(string caption, int iconIndex, string toolTipText) : this(caption, iconIndex, toolTipText, null)
		{
		}

		public ListBarItem(string caption, int iconIndex, string toolTipText, object tag) : this(caption, iconIndex, toolTipText, tag, null)
		{
		}

		public ListBarItem(string caption, int iconIndex, string toolTipText, object tag, string key)
		{
			Caption = caption;
			IconIndex = iconIndex;
			ToolTipText = toolTipText;
			Tag = tag;
			Key = key;
		}

		public string Caption { get; set; }
		public int IconIndex { get; set; }
		public string ToolTipText { get; set; }
		public object Tag { get; set; }
		public string Key { get; set; }
		public bool Enabled { get; set; } = true;

		/// <summary>
		/// The caption's font; null uses the bar's.
		/// </summary>
		public Font Font { get; set; }
		public Color ForeColor { get; set; } = SystemColors.ControlText;

		/// <summary>
		/// The bar that shows the item.
		/// </summary>
		public Control Owner { get; set; }

		/// <summary>
		/// Where the bar placed the item, before scrolling.
		/// </summary>
		public Point Location { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public bool MouseDown { get; set; }
		public bool MouseOver { get; set; }

		/// <summary>
		/// Draws the icon (centred above the caption for large icons, left of it for small ones)
		/// and, unless skipDrawText, the caption.
		/// </summary>
		public virtual void DrawButton(Graphics gfx, ImageList ils, Font defaultFont, ListBarDrawStyle style, ListBarGroupView view, int scrollOffset, bool controlEnabled, bool skipDrawText)
		{
			textRectangle = new Rectangle(Location.X, Location.Y + scrollOffset, Width, Height);
			bool large = view == ListBarGroupView.LargeIcons || view == ListBarGroupView.LargeIconsOnly;
			Size imageSize = ils == null ? Size.Empty : ils.ImageSize;
			iconRectangle = large
				? new Rectangle(textRectangle.X + (Width - imageSize.Width) / 2, textRectangle.Y + 4, imageSize.Width, imageSize.Height)
				: new Rectangle(textRectangle.X + 2, textRectangle.Y + (Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
			if (MouseOver && Enabled && controlEnabled)
				DrawHelper.DrawHighlight(gfx, textRectangle);
			if (ils != null && IconIndex >= 0 && IconIndex < ils.Images.Count)
				ils.Draw(gfx, iconRectangle.Location, IconIndex);
			if (skipDrawText)
				return;
			textRectangle = large
				? Rectangle.FromLTRB(textRectangle.X, iconRectangle.Bottom + 2, textRectangle.Right, textRectangle.Bottom)
				: Rectangle.FromLTRB(iconRectangle.Right + 4, textRectangle.Y, textRectangle.Right, textRectangle.Bottom);
			using (SolidBrush brush = new SolidBrush(Enabled && controlEnabled ? ForeColor : SystemColors.GrayText))
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = large ? StringAlignment.Center : StringAlignment.Near;
				format.LineAlignment = large ? StringAlignment.Near : StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				gfx.DrawString(Caption, Font ?? defaultFont, brush, textRectangle, format);
			}
		}
	}
	#endregion

	#region Collections
	/// <summary>
	/// The groups of a ListBar; changes repaint the bar.
	/// </summary>
	public class ListBarGroupCollection : Collection<ListBarGroup>
	{
		private ListBar _owner;

		internal ListBarGroupCollection(ListBar owner)
		{
			_owner = owner;
		}

		protected override void InsertItem(int index, ListBarGroup item)
		{
			base.InsertItem(index, item);
			_owner.OnGroupsChanged();
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			_owner.OnGroupsChanged();
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			_owner.OnGroupsChanged();
		}
	}

	/// <summary>
	/// The items of a ListBarGroup.
	/// </summary>
	public class ListBarItemCollection : Collection<ListBarItem>
	{
	}
	#endregion
}
