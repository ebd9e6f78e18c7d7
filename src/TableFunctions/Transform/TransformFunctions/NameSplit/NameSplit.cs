using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.NameSplit
{
	/// <summary>
	/// Splits a full name into title, given name, middle names, family name and post-nominal
	/// letters, as its NameSplitProperties allow, using the lists of NameWordManager.
	/// </summary>
	public class NameSplit : TransformFunction, IAddIn
	{
		public NameSplit()
		{
			this.Inputs.Add(new FunctionInput("Name", "Full name.", true));
			this.Outputs.Add(new FunctionOutput("Title", "Titles before the name."));
			this.Outputs.Add(new FunctionOutput("Given Name", "Given name."));
			this.Outputs.Add(new FunctionOutput("Middle Names", "Middle names."));
			this.Outputs.Add(new FunctionOutput("Family Name", "Family name with its prefixes."));
			this.Outputs.Add(new FunctionOutput("Post Nominal Letters", "Letters after the name."));
			this.Properties = new NameSplitProperties();
		}

		// IAddIn members
		public Guid AddInGuid { get { return new Guid("{3C7F5A2E-9B41-4D6A-8E25-0F1B7C9D4A63}"); } }
		public string AddInName { get { return "Name Split"; } }
		public string AddInDescription { get { return "Splits a full name into title, given, middle and family names and post nominal letters."; } }
		public string AddInAuthor { get { return "Vallerio Software Ltd."; } }
		public string AddInVersion
		{
			get
			{
				Version v = Assembly.GetExecutingAssembly().GetName().Version;
				return v.Major + "." + v.Minor;
			}
		}

		public override string HelpKeyword { get { return @"Reference\Transform\Trans_NameSplit.htm"; } }

		protected override bool ShowPropertyPage()
		{
			NameSplitDialog dlg = new NameSplitDialog();
			dlg.Function = this;
			bool changed = dlg.ShowDialog() == DialogResult.OK;
			if (changed)
				this.Properties = dlg.Properties;
			dlg.Dispose();
			return changed;
		}

		/// <summary>
		/// Leading titles and trailing post-nominal letters are taken off first (one name word is
		/// always kept), a family-name prefix is joined to the word after it, and the remaining
		/// words go to the parts in the order set for one, two or three words. Extra words go to
		/// the middle names, or without them to the given name.
		/// </summary>
		public override bool Execute(OutputStream output)
		{
			NameSplitProperties properties = (NameSplitProperties)this.Properties;
			foreach (FunctionOutput part in this.Outputs)
				part.Value = null;
			List<string> words = new List<string>(Convert.ToString(this.Inputs[0].Value).Split(new char[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries));

			int count = 0;
			while (properties.Title && count < words.Count - 1 && NameWordManager.Titles.Matches(words[count]))
				count++;
			this.Outputs[0].Value = Take(words, 0, count);
			count = 0;
			while (properties.PostNominalLetters && count < words.Count - 1 && NameWordManager.PostNominalLetters.Matches(words[words.Count - 1 - count]))
				count++;
			this.Outputs[4].Value = Take(words, words.Count - count, count);
			for (int i = words.Count - 2; properties.FamilyName && i >= 0; i--)
			{
				if (NameWordManager.LastNamePrefixes.Matches(words[i]))
					words[i] = words[i] + " " + Take(words, i + 1, 1);
			}
			if (words.Count == 0)
				return true;

			string order = properties.PossibleNameFields == 1 ? properties.OneWord : words.Count == 1 ? properties.OneWord :
				words.Count == 2 || properties.PossibleNameFields == 2 ? properties.TwoWords : properties.ThreeWords;
			int extra = order.Contains("M") ? order.IndexOf('M') : Math.Max(order.IndexOf('G'), 0);
			for (int i = 0; i < order.Length; i++)
				this.Outputs["GMF".IndexOf(order[i]) + 1].Value = Take(words, 0, i == extra ? words.Count - order.Length + i + 1 : 1);
			return true;
		}

		/// <summary>
		/// Removes count words from index and returns them joined, or null for none.
		/// </summary>
		private static string Take(List<string> words, int index, int count)
		{
			string text = count > 0 ? string.Join(" ", words.GetRange(index, count).ToArray()) : null;
			words.RemoveRange(index, count);
			return text;
		}
	}
}
