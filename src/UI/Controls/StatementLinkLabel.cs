using System;
using System.Drawing;
using System.Windows.Forms;


namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// The StatementLinkLabel class is a LinkLabel control used by the StatementBox class.
	/// </summary>
	public class StatementLinkLabel : LinkLabel
	{
		private StatementItem _item;
		public StatementLinkLabel(StatementItem item)
		{
			this._item = item;
			// The link subscribes to the item and never unsubscribes, so the item keeps the link
			// alive while the item is referenced.
			this._item.TextChanged += new EventHandler(_item_TextChanged);
			this._item.VisibleChanged += new EventHandler(_item_VisibleChanged);

			this.FlatStyle = FlatStyle.System;
			this.TextAlign = ContentAlignment.TopCenter;
			this.AutoSize = true;

			this.Text = this._item.Text;
			this.Visible = this._item.Visible;
		}

		public StatementItem Item
		{
			get {return this._item;}
		}

		private void _item_TextChanged(object sender, EventArgs e)
		{
			this.Text = this._item.Text;
		}

		private void _item_VisibleChanged(object sender, EventArgs e)
		{
			this.Visible = this._item.Visible;
		}

		protected override void OnClick(EventArgs e)
		{
			// The base click runs first, so StatementBox's ItemClick handlers finish before the
			// hover state is reset.
			base.OnClick (e);

			// Initial testing shows that OnMouseLeave and OnMouseEnter do not fire
			// like they should when the label is clicked. Therefore, we have to make
			// calls to them immediately following the click event firing.
			this.OnMouseLeave(new EventArgs());
			// Leave then Enter, in this order, so the link's hover state is refreshed after a
			// click.
			this.OnMouseEnter(new EventArgs());
		}
	}
}
