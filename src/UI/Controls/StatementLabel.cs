/*
 * Displays one StatementItem as an auto-sized, centred label and keeps it in step with that item.
 * The constructor subscribes to the item's TextChanged and VisibleChanged events and copies their
 * current values, so later changes to the item reach the label through the two handlers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// The StatementLabel class is a label control used by the StatementBox class.
	/// </summary>
	public class StatementLabel : Label
	{
		private StatementItem _item;
		public StatementLabel(StatementItem item)
		{
			this._item = item;
			this._item.TextChanged += new EventHandler(_item_TextChanged);
			this._item.VisibleChanged += new EventHandler(_item_VisibleChanged);

			this.FlatStyle = FlatStyle.System;
			this.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.AutoSize = true;

			// The events fire only when a value actually changes, so the starting values must be
			// copied here.
			this.Text = this._item.Text;
			this.Visible = this._item.Visible;
		}

		/// <summary>
		/// StatementBox compares this reference to find the label that belongs to an item.
		/// </summary>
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
	}
}
