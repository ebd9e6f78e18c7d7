using System;

namespace Vallerio.DataSlave.UI.Wizard
{
	/// <summary>
	/// Delegate declaration for the WizardSwitchPageEventHandler.
	/// </summary>
	public delegate void WizardSwitchPageEventHandler(object sender, WizardSwitchPageEventArgs args);
}
