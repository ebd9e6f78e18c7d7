using System;
using System.Linq;
using System.Windows.Forms;
using Vallerio.DataSlave.MapEditor;
using Vallerio.DataSlave.UI.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DataSlave.Tests
{
	public class EditorTests
	{
		[Fact]
		public void StartCreatesTheWindowWithThePaletteOfLoadedAddIns()
		{
			TestHome.Use();
			using (EditorDialog editor = Program.CreateEditor(null))
			{
				SkinnedListBar palette = TestHome.Find<SkinnedListBar>(editor);
				string[] items = palette.Groups.Cast<ListBarGroup>().SelectMany(g => g.Items.Cast<ListBarItem>()).Select(i => i.Caption).ToArray();
				Assert.Contains("Merge", items);
				Assert.Equal(Vallerio.DataSlave.Runtime.AddIns.Cast<Vallerio.DataSlave.Extensibility.AddIn>().Count(a => typeof(Vallerio.DataSlave.Mapping.TableFunction).IsAssignableFrom(a.Type)), items.Length);
			}
		}
	}
}
