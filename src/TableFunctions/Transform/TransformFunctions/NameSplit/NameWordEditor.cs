/*
 * Lets the user browse and edit one of three shared word collections held by NameWordManager:
 * titles, family name prefixes and post nominal letters. The three check buttons from the designer
 * pick the collection, and RefreshPage refills lstWords from it. New, Edit and Remove buttons are
 * added to the toolbar at construction. Each of them changes the chosen collection and the list
 * together, then raises ChangesMade. Which collection a handler touches is decided again on every
 * call from the checked state of the three buttons.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using Vallerio.DataSlave.Common;
using static Vallerio.DataSlave.Runtime;
using Vallerio.DataSlave.TableFunctions.Transform.Dialogs;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.NameSplit
{
	public partial class NameWordEditor : UserControl
	{
		#region Events

		/// <summary>
		/// Raised after each add, edit or remove, once both the shared collection and the list have
		/// been updated.
		/// </summary>
		public event EventHandler ChangesMade;
		protected void OnChangesMade()
		{
			if (ChangesMade != null) ChangesMade(this, new EventArgs());
		}

		public event EventHandler SelectionChanged;
		protected void OnSelectionChanged()
		{
			if (SelectionChanged != null) SelectionChanged(this, new EventArgs());
		}

		#endregion

		#region Constructor

		public NameWordEditor()
		{
			InitializeComponent();

			// The names "butNew", "butEdit" and "butRemove" are the keys that RefreshState and the
			// key and double-click handlers use with tsMenu.Items[...]. Renaming a button makes
			// those lookups return null.
			ToolStripButton butNew = new ToolStripButton(string.Empty, IconCache.ImageList16x16.Images[(int)Icons.New], new EventHandler(butNew_Click), "butNew");
			ToolStripButton butEdit = new ToolStripButton(string.Empty, IconCache.ImageList16x16.Images[(int)Icons.Edit], new EventHandler(butEdit_Click), "butEdit");
			ToolStripButton butRemove = new ToolStripButton(string.Empty, IconCache.ImageList16x16.Images[(int)Icons.Delete], new EventHandler(butRemove_Click), "butRemove");

			butNew.ToolTipText = "Add a new title, family name prefix or post nominal letters";
			butEdit.ToolTipText = "Edit selected title, family name prefix or post nominal letters";
			// Edit and Remove start disabled because nothing is selected yet; RefreshState keeps
			// them in step after that.
			butEdit.Enabled = false;
			butRemove.ToolTipText = "Delete selected title, family name prefix or post nominal letters";
			butRemove.Enabled = false;

			tsMenu.Items.AddRange(new ToolStripButton[] { butNew, butEdit, butRemove });

			// The designer leaves butTitles checked, so the titles are the first collection
			// loaded.
			RefreshPage();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The final else branch covers post nominal letters, so this relies on the checked
		/// handlers keeping exactly one button checked. The list holds NameWord objects, and
		/// butRemove_Click uses their ToString() as the removal key.
		/// </summary>
		private void RefreshPage()
		{
			lstWords.Items.Clear();

			if (butTitles.Checked)
			{
				// butNew_Click places new words by Word.CompareTo, so it assumes the list follows
				// that order.
				foreach (System.Collections.Generic.KeyValuePair<string, NameWord> pair in NameWordManager.Titles.Sort())
				{
					lstWords.Items.Add(pair.Value);
				}
			}
			else if (butLastNamePrefixes.Checked)
			{
				foreach (System.Collections.Generic.KeyValuePair<string, NameWord> pair in NameWordManager.LastNamePrefixes.Sort())
				{
					lstWords.Items.Add(pair.Value);
				}
			}
			else
			{
				foreach (System.Collections.Generic.KeyValuePair<string, NameWord> pair in NameWordManager.PostNominalLetters.Sort())
				{
					lstWords.Items.Add(pair.Value);
				}
			}

			RefreshState();
		}

		private void RefreshState()
		{
			// Both Edit and Remove read SelectedItem without a null check, so they must stay
			// disabled while nothing is selected.
			tsMenu.Items["butEdit"].Enabled = !(lstWords.SelectedItem == null);
			tsMenu.Items["butRemove"].Enabled = !(lstWords.SelectedItem == null);
		}

		#endregion

		#region Event handlers

		private void butNew_Click(object sender, EventArgs e)
		{
			// The words of the active collection are handed to the dialog lower-cased.
			using (NameWordDialog Dlg = new NameWordDialog())
			{
				if (butTitles.Checked)
				{
					Dlg.Caption = "Title";
					foreach (System.Collections.Generic.KeyValuePair<string, NameWord> pair in NameWordManager.Titles)
					{
						Dlg.ExistingWords.Add(pair.Value.Word.ToLower());
					}
				}
				else if (butLastNamePrefixes.Checked)
				{
					Dlg.Caption = "Family Name Prefix";
					foreach (System.Collections.Generic.KeyValuePair<string, NameWord> pair in NameWordManager.LastNamePrefixes)
					{
						Dlg.ExistingWords.Add(pair.Value.Word.ToLower());
					}
				}
				else
				{
					Dlg.Caption = "Post Nominal Letters";
					foreach (System.Collections.Generic.KeyValuePair<string, NameWord> pair in NameWordManager.PostNominalLetters)
					{
						Dlg.ExistingWords.Add(pair.Value.Word.ToLower());
					}
				}

				// The word is added to the collection only when its key is not there yet.
				if (Dlg.ShowDialog() == DialogResult.OK)
				{
					NameWord w = new NameWord();
					w.Word = Dlg.Word;

					if (butTitles.Checked)
					{
						if (!NameWordManager.Titles.ContainsKey(Dlg.Word)) NameWordManager.Titles.Add(w.Word, w);
					}
					else if (butLastNamePrefixes.Checked)
					{
						if (!NameWordManager.LastNamePrefixes.ContainsKey(Dlg.Word)) NameWordManager.LastNamePrefixes.Add(w.Word, w);
					}
					else
					{
						if (!NameWordManager.PostNominalLetters.ContainsKey(Dlg.Word)) NameWordManager.PostNominalLetters.Add(w.Word, w);
					}

					// Finds the first item whose Word sorts after the new one. For example, with
					// "Dr", "Mr", "Prof" and a new word "Mrs", the comparison is positive against
					// "Dr" and "Mr" and negative against "Prof", so the word is inserted at index
					// 2.
					int index = 0;
					for (; index < lstWords.Items.Count; index++)
					{
						if (w.Word.CompareTo((lstWords.Items[index] as NameWord).Word) < 0)
							break;
					}

					lstWords.Items.Insert(index, w);
					lstWords.SelectedIndex = index;

					RefreshState();
					OnChangesMade();
				}
			}
		}

		private void butEdit_Click(object sender, EventArgs e)
		{
			using (NameWordDialog Dlg = new NameWordDialog())
			{
				if (butTitles.Checked)
				{
					Dlg.Caption = "Title";
					foreach (System.Collections.Generic.KeyValuePair<string, NameWord> pair in NameWordManager.Titles)
					{
						Dlg.ExistingWords.Add(pair.Value.Word.ToLower());
					}
				}
				else if (butLastNamePrefixes.Checked)
				{
					Dlg.Caption = "Family Name Prefix";
					foreach (System.Collections.Generic.KeyValuePair<string, NameWord> pair in NameWordManager.LastNamePrefixes)
					{
						Dlg.ExistingWords.Add(pair.Value.Word.ToLower());
					}
				}
				else
				{
					Dlg.Caption = "Post Nominal Letters";
					foreach (System.Collections.Generic.KeyValuePair<string, NameWord> pair in NameWordManager.PostNominalLetters)
					{
						Dlg.ExistingWords.Add(pair.Value.Word.ToLower());
					}
				}

				// The dialog opens with the selected word filled in. ExistingWords also contains
				// that same word.
				NameWord w = (NameWord)lstWords.SelectedItem;
				Dlg.Word = w.Word;

				if (Dlg.ShowDialog() == DialogResult.OK)
				{
					// The entry is removed under its old key before Word changes, then added under
					// the new one, so the key keeps matching w.Word. Doing it the other way round
					// would remove under the new key.
					if (butTitles.Checked)
					{
						NameWordManager.Titles.Remove(w.Word);
						w.Word = Dlg.Word;
						NameWordManager.Titles.Add(w.Word, w);
					}
					else if (butLastNamePrefixes.Checked)
					{
						NameWordManager.LastNamePrefixes.Remove(w.Word);
						w.Word = Dlg.Word;
						NameWordManager.LastNamePrefixes.Add(w.Word, w);
					}
					else
					{
						NameWordManager.PostNominalLetters.Remove(w.Word);
						w.Word = Dlg.Word;
						NameWordManager.PostNominalLetters.Add(w.Word, w);
					}

					// The same object is taken out and put back at its old position so the list
					// shows the new text. The list is not re-sorted, so a renamed word keeps its
					// place until RefreshPage runs.
					int index = lstWords.Items.IndexOf(lstWords.SelectedItem);
					lstWords.Items.Remove(lstWords.SelectedItem);
					lstWords.Items.Insert(index, w);
					lstWords.SelectedIndex = index;

					OnChangesMade();
				}
			}
		}

		private void butRemove_Click(object sender, EventArgs e)
		{
			// Uses the item's ToString() as the key in the active collection; the item is taken
			// out of the list afterwards.
			if (butTitles.Checked)
			{
				NameWordManager.Titles.Remove(lstWords.SelectedItem.ToString());
			}
			else if (butLastNamePrefixes.Checked)
			{
				NameWordManager.LastNamePrefixes.Remove(lstWords.SelectedItem.ToString());
			}
			else
			{
				NameWordManager.PostNominalLetters.Remove(lstWords.SelectedItem.ToString());
			}

			lstWords.Items.Remove(lstWords.SelectedItem);

			OnChangesMade();
		}

		/// <summary>
		/// CheckOnClick toggles each button, so every handler unchecks the other two to keep them
		/// behaving as one choice. Unchecking fires those handlers again; an unchecked button is
		/// checked again only when neither of the other two is checked.
		/// </summary>
		private void butTitles_CheckedChanged(object sender, EventArgs e)
		{
			if (butTitles.Checked)
			{
				butLastNamePrefixes.Checked = false;
				butPostNominalLetters.Checked = false;
				RefreshPage();
			}
			else if (!butLastNamePrefixes.Checked && !butPostNominalLetters.Checked) butTitles.Checked = true;
		}

		/// <summary>
		/// For example, with Titles checked, clicking this button checks it. This handler then
		/// unchecks Titles, whose handler does nothing because Prefixes is checked, and refreshes
		/// the list. Clicking Prefixes while it is already checked unchecks it; since neither other
		/// button is checked, it is checked again, which refires this handler and RefreshPage.
		/// </summary>
		private void butLastNamePrefixes_CheckedChanged(object sender, EventArgs e)
		{
			if (butLastNamePrefixes.Checked)
			{
				butTitles.Checked = false;
				butPostNominalLetters.Checked = false;
				RefreshPage();
			}
			else if (!butTitles.Checked && !butPostNominalLetters.Checked) butLastNamePrefixes.Checked = true;
		}

		private void butPostNominalLetters_CheckedChanged(object sender, EventArgs e)
		{
			if (butPostNominalLetters.Checked)
			{
				butTitles.Checked = false;
				butLastNamePrefixes.Checked = false;
				RefreshPage();
			}
			else if (!butTitles.Checked && !butLastNamePrefixes.Checked) butPostNominalLetters.Checked = true;
		}

		private void lstWords_SelectedIndexChanged(object sender, EventArgs e)
		{
			RefreshState();
		}

		/// <summary>
		/// Edits only when Edit is enabled, that is, when an item is selected.
		/// </summary>
		private void lstWords_DoubleClick(object sender, EventArgs e)
		{
			if (tsMenu.Items["butEdit"].Enabled) butEdit_Click(sender, e);
		}

		/// <summary>
		/// Insert adds, Delete removes and Space edits. Each key works only while the toolbar is
		/// visible and the matching button is enabled, so the keyboard follows the same rules as
		/// the toolbar.
		/// </summary>
		private void lstWords_KeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Insert) && tsMenu.Visible && tsMenu.Items["butNew"].Enabled)
			{
				this.butNew_Click(tsMenu.Items["butNew"], new EventArgs());
			}
			else if ((e.KeyCode == Keys.Delete) && tsMenu.Visible && tsMenu.Items["butRemove"].Enabled)
			{
				this.butRemove_Click(tsMenu.Items["butRemove"], new EventArgs());
			}
			else if ((e.KeyCode == Keys.Space) && tsMenu.Visible && tsMenu.Items["butEdit"].Enabled)
			{
				this.butEdit_Click(tsMenu.Items["butEdit"], new EventArgs());
			}
		}

		#endregion
	}
}
