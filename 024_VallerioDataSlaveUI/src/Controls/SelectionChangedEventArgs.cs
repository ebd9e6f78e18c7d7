using System;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// The objects selected after a change of selection.
	/// </summary>
	public class SelectionChangedEventArgs : EventArgs
	{
		private object[] _selection;

		public SelectionChangedEventArgs(object[] selection)
		{
			_selection = selection;
		}

		public object[] Selection
		{
			get { return _selection; }
		}
	}
}
