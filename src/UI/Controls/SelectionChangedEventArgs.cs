using System;

namespace Vallerio.DataSlave.UI.Controls
{
	/// <summary>
	/// The objects selected after a change of selection.
	/// </summary>
	public class SelectionChangedEventArgs : EventArgs
	{
		public SelectionChangedEventArgs(object[] selection)
		{
			Selection = selection;
		}

		public object[] Selection { get; private set; }
	}
}
