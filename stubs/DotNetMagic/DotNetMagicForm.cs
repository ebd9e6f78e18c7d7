// Stand-in for Crownwood DotNetMagic: DotNetMagicForm, a plain Form that remembers its VisualStyle.
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Forms
{
	public class DotNetMagicForm : Form
	{
		private VisualStyle _style;

		public VisualStyle Style
		{
			get { return _style; }
			set { _style = value; }
		}
	}
}
