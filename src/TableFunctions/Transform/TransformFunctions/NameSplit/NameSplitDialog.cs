/*
 * Edits a NameSplitProperties instance through checkboxes and link labels. Assigning Properties
 * copies its flags into the checkboxes with the change handlers suppressed.
 * RefreshOrderAndPriority then shows one, two or three ordering rows, according to how many of the
 * given, middle and family fields are ticked, and resets any stored order code that is no longer
 * allowed. Each checkbox handler writes its flag straight into the properties object, and each
 * link click steps the matching order code to the next allowed combination; every such change
 * enables OK.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Vallerio.DataSlave.Extensibility;
using Vallerio.DataSlave.Mapping;
using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.UI.Dialogs;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.NameSplit
{
	public class NameSplitDialog : ColumnFunctionDialog
	{
		#region Private Members

		/// <summary>
		/// True while DisplayProperties copies values into the checkboxes, so the CheckedChanged
		/// handlers neither write back to the properties nor enable OK; the single refresh runs
		/// after it is cleared.
		/// </summary>
		private bool _holdUpdates;
		private System.Windows.Forms.CheckBox chkTitle;
		private System.Windows.Forms.CheckBox chkGivenName;
		private System.Windows.Forms.CheckBox chkMiddleNames;
		private System.Windows.Forms.CheckBox chkFamilyName;
		private System.Windows.Forms.CheckBox chkPostNominalLetters;
		private System.Windows.Forms.GroupBox grpAdditionalFields;
		private System.Windows.Forms.GroupBox grpNameFields;
		private System.Windows.Forms.Label lblNameFields;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.LinkLabel lnkThreeFields;
		private System.Windows.Forms.LinkLabel lnkTwoFields;
		private System.Windows.Forms.LinkLabel lnkOneField;
		private System.Windows.Forms.Label lblThreeFields;
		private System.Windows.Forms.Label lblTwoFields;
		private System.Windows.Forms.Label lblOneField;
		private System.Windows.Forms.Label lblOrderAndPriority;
		private System.Windows.Forms.Label lblAdditionalFields;
		private System.ComponentModel.Container components = null;

		#endregion

		public NameSplitDialog()
		{
			InitializeComponent();
			this.InitializeHelp(@"Reference\Transform\Trans_NameSplit.htm");
		}

		#region Properties

		/// <summary>
		/// Allowed single-word codes: one letter per ticked name field, in G, M, F order. The
		/// checkbox handlers refuse to leave all three unticked, so RefreshOrderAndPriority can
		/// take entry 0 as the fallback.
		/// </summary>
		private StringCollection OneWordCombinations
		{
			get
			{
				//one word can consist of any 1 of G M or F
				StringCollection ret = new StringCollection();
				if (this.chkGivenName.Checked)
					ret.Add("G");
				if (this.chkMiddleNames.Checked)
					ret.Add("M");
				if (this.chkFamilyName.Checked)
					ret.Add("F");
				return ret;
			}
		}
		/// <summary>
		/// The first unticked field found (given, then middle, then family) selects the pair of the
		/// other two in both orders; with all three ticked, every ordered pair is allowed. For
		/// example, given and family ticked with middle unticked yields GF then FG. With only one
		/// field ticked a pair is still returned, but RefreshOrderAndPriority checks TwoWords only
		/// when two or more fields are ticked.
		/// </summary>
		private StringCollection TwoWordCombinations
		{
			get
			{
				//Two word can consist of any 2 of G M or F
				StringCollection ret = new StringCollection();
				if (!chkGivenName.Checked)
					ret.AddRange(new string[]{"MF","FM"});
				else if (!chkMiddleNames.Checked)
					ret.AddRange(new string[]{"GF","FG"});
				else if (!chkFamilyName.Checked)
					ret.AddRange(new string[]{"GM","MG"});
				else
					ret.AddRange(new string[]{"GM","MG","GF","FG","MF","FM"});
				return ret;
			}
		}
		/// <summary>
		/// Every ordering of the three letters, independent of the checkboxes, since this row is
		/// only used when all three fields are ticked.
		/// </summary>
		private StringCollection ThreeWordCombinations
		{
			get
			{
				StringCollection ret = new StringCollection();
				ret.AddRange(new string[]{"GMF","GFM","MFG","MGF","FGM","FMG"});
				return ret;
			}
		}


		#endregion

		#region Overrides 
		/// <summary>
		/// Setting Properties also pushes the new values into the controls; the value must be a
		/// NameSplitProperties, because DisplayProperties casts it.
		/// </summary>
		public override Properties Properties
		{
			get
			{
				return base.Properties;
			}
			set
			{
				base.Properties = value;
				this.DisplayProperties();
			}
		}

		#endregion
			
		private void DisplayProperties()
		{
			NameSplitProperties properties = (NameSplitProperties)this.Properties;
			this._holdUpdates = true;
			this.chkTitle.Checked = properties.Title;
			this.chkPostNominalLetters.Checked = properties.PostNominalLetters;
			this.chkGivenName.Checked = properties.GivenName;
			this.chkMiddleNames.Checked = properties.MiddleNames;
			this.chkFamilyName.Checked = properties.FamilyName;
			this._holdUpdates = false;
			// Runs once, after all five flags are set, so layout and validation see the final
			// combination.
			this.RefreshOrderAndPriority();
		}

		/// <summary>
		/// With one ticked field every word goes to that field, so only one row shows; with two
		/// fields the second row covers any longer input; with three fields the third row does.
		/// </summary>
		private void RefreshOrderAndPriority()
		{
			NameSplitProperties properties = (NameSplitProperties)this.Properties;

			if (properties.PossibleNameFields == 1)//only names can occur singlely so only 1 possibility for word fields
			{
				lblOneField.Text = "One or more words";
				lblTwoFields.Visible = false;
				lnkTwoFields.Visible = false;
				lblThreeFields.Visible = false;
				lnkThreeFields.Visible = false;
			}
			else if (properties.PossibleNameFields == 2)//two label and one link will be visible
			{
				lblOneField.Text = "One word";
				lblTwoFields.Text = "Two or more words";
				lblTwoFields.Visible = true;
				lnkTwoFields.Visible = true;
				lblThreeFields.Visible = false;
				lnkThreeFields.Visible = false;
			}
			else // all three cases arise
			{
				lblOneField.Text = "One word";
				lblTwoFields.Text = "Two words";
				lblThreeFields.Text = "Three or more words";
				lblTwoFields.Visible = true;
				lnkTwoFields.Visible = true;
				lblThreeFields.Visible = true;
				lnkThreeFields.Visible = true;
			}

			//ensure that possibilities are valid
			if (!OneWordCombinations.Contains(properties.OneWord))
				properties.OneWord = OneWordCombinations[0];
			// Codes for hidden rows are not checked, so an out-of-range TwoWords or ThreeWords
			// value is kept until its row is shown again.
			if (properties.PossibleNameFields > 1 && !TwoWordCombinations.Contains(properties.TwoWords))
				properties.TwoWords = TwoWordCombinations[0];
			if (properties.PossibleNameFields > 2 && !ThreeWordCombinations.Contains(properties.ThreeWords))
				properties.ThreeWords = ThreeWordCombinations[0];

			//set the hyperlinks
			lnkOneField.Text = Expand(properties.OneWord);
			// Each letter is expanded separately so the names come out comma-separated, e.g. "FG"
			// shows as "Family Name, Given Name". Both links are filled even when hidden, so
			// TwoWords and ThreeWords must hold at least two and three letters.
			lnkTwoFields.Text = string.Format("{0}, {1}",Expand(properties.TwoWords.Substring(0,1)),Expand(properties.TwoWords.Substring(1,1)));
			lnkThreeFields.Text = string.Format("{0}, {1}, {2}",Expand(properties.ThreeWords.Substring(0,1)),Expand(properties.ThreeWords.Substring(1,1)),Expand(properties.ThreeWords.Substring(2,1)));
		}

		/// <summary>
		/// None of the inserted words contains a capital F, M or G, so no letter is expanded twice
		/// and the order of the Replace calls does not matter.
		/// </summary>
		private string Expand(string initial)
		{
			//simple replace of initial representation with plain language equivalent
			return initial.Replace("F","Family Name").Replace("M","Middle Name").Replace("G","Given Name");
		}

		/// <summary>
		/// If unticking would leave no name field ticked, the box is ticked again. That assignment
		/// re-enters this handler, and the nested call, seeing the box ticked, stores true,
		/// refreshes and enables OK before the outer call returns.
		/// </summary>
		private void chkGivenName_CheckedChanged(object sender, EventArgs e)
		{
			if (!this._holdUpdates)
			{
				if (!chkGivenName.Checked && !chkMiddleNames.Checked && !chkFamilyName.Checked)
				{
					//disallow unchecking all three, resets to name only looks wierd otherwise
					chkGivenName.Checked = true;
					return;
				}
				((NameSplitProperties)this.Properties).GivenName = this.chkGivenName.Checked;
				this.RefreshOrderAndPriority();
				this.butOK.Enabled = true;
			}
		}

		/// <summary>
		/// Same guard and re-entry as chkGivenName_CheckedChanged, for the middle name field.
		/// </summary>
		private void chkMiddleNames_CheckedChanged(object sender, EventArgs e)
		{
			if (!this._holdUpdates)
			{
				if (!chkGivenName.Checked && !chkMiddleNames.Checked && !chkFamilyName.Checked)
				{
					//disallow unchecking all three, resets to name only looks wierd otherwise
					chkMiddleNames.Checked = true;
					return;
				}
				((NameSplitProperties)this.Properties).MiddleNames = this.chkMiddleNames.Checked;
				this.RefreshOrderAndPriority();
				this.butOK.Enabled = true;
			}
		}

		/// <summary>
		/// Same guard and re-entry as chkGivenName_CheckedChanged, for the family name field.
		/// </summary>
		private void chkFamilyName_CheckedChanged(object sender, EventArgs e)
		{
			if (!this._holdUpdates)
			{
				if (!chkGivenName.Checked && !chkMiddleNames.Checked && !chkFamilyName.Checked)
				{
					//disallow unchecking all three, resets to name only looks wierd otherwise
					chkFamilyName.Checked = true;
					return;
				}
				((NameSplitProperties)this.Properties).FamilyName = this.chkFamilyName.Checked;
				this.RefreshOrderAndPriority();
				this.butOK.Enabled = true;
			}
		}

		/// <summary>
		/// Title and post-nominal flags do not affect word ordering, so no refresh is needed.
		/// </summary>
		private void chkTitle_CheckedChanged(object sender, EventArgs e)
		{
			if (!this._holdUpdates)
			{
				((NameSplitProperties)this.Properties).Title = this.chkTitle.Checked;
				this.butOK.Enabled = true;
			}
		}

		private void chkPostNominalLetters_CheckedChanged(object sender, EventArgs e)
		{
			if (!this._holdUpdates)
			{
				((NameSplitProperties)this.Properties).PostNominalLetters = this.chkPostNominalLetters.Checked;
				this.butOK.Enabled = true;
			}
		}



		/// <summary>
		/// Steps OneWord to the next allowed value, wrapping to the start. With a single ticked
		/// field the list has one entry, so the click wraps back to the same code and nothing
		/// changes.
		/// </summary>
		private void lnkOneField_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (!this._holdUpdates)
			{
				NameSplitProperties properties = (NameSplitProperties)this.Properties;
				StringCollection possibilities = OneWordCombinations;
			
				// The search expects the current code to be in the list, which
				// RefreshOrderAndPriority ensures; after a match, i holds the next index.
				int i = 0;
				for (;i<possibilities.Count;i++)
					if (possibilities[i]==properties.OneWord)
					{
						i++;//incrementloop
						if (i>=possibilities.Count)
							i = 0;
						break;
					}

				//dont refresh if no changes made
				if (properties.OneWord !=possibilities[i] )
				{
					properties.OneWord = possibilities[i];
					this.RefreshOrderAndPriority();
					this.butOK.Enabled = true;
				}
			}
		}

		/// <summary>
		/// For example, with given and family ticked, "GF" becomes "FG", and the next click wraps
		/// back to "GF".
		/// </summary>
		private void lnkTwoFields_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (!this._holdUpdates)
			{
				NameSplitProperties properties = (NameSplitProperties)this.Properties;
				StringCollection possibilities = TwoWordCombinations;
			
				int i = 0;
				for (;i<possibilities.Count;i++)
					if (possibilities[i]==properties.TwoWords)
					{
						i++;//incrementloop
						if (i>=possibilities.Count)
							i = 0;
						break;
					}

				//dont refresh if no changes made
				if (properties.TwoWords !=possibilities[i] )
				{
					properties.TwoWords = possibilities[i];
					this.RefreshOrderAndPriority();
					this.butOK.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Cycles through the six orderings; from "FMG", the last entry, it wraps to "GMF".
		/// </summary>
		private void lnkThreeFields_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (!this._holdUpdates)
			{
				NameSplitProperties properties = (NameSplitProperties)this.Properties;
				StringCollection possibilities = ThreeWordCombinations;
			
				int i = 0;
				for (;i<possibilities.Count;i++)
					if (possibilities[i]==properties.ThreeWords)
					{
						i++;//incrementloop
						if (i>=possibilities.Count)
							i = 0;
						break;
					}

				//dont refresh if no changes made
				if (properties.ThreeWords !=possibilities[i] )
				{
					properties.ThreeWords = possibilities[i];
					this.RefreshOrderAndPriority();
					this.butOK.Enabled = true;
				}
			}
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkTitle = new System.Windows.Forms.CheckBox();
			this.chkGivenName = new System.Windows.Forms.CheckBox();
			this.chkMiddleNames = new System.Windows.Forms.CheckBox();
			this.chkFamilyName = new System.Windows.Forms.CheckBox();
			this.chkPostNominalLetters = new System.Windows.Forms.CheckBox();
			this.grpAdditionalFields = new System.Windows.Forms.GroupBox();
			this.lblAdditionalFields = new System.Windows.Forms.Label();
			this.grpNameFields = new System.Windows.Forms.GroupBox();
			this.lblNameFields = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lnkThreeFields = new System.Windows.Forms.LinkLabel();
			this.lnkTwoFields = new System.Windows.Forms.LinkLabel();
			this.lnkOneField = new System.Windows.Forms.LinkLabel();
			this.lblThreeFields = new System.Windows.Forms.Label();
			this.lblTwoFields = new System.Windows.Forms.Label();
			this.lblOneField = new System.Windows.Forms.Label();
			this.lblOrderAndPriority = new System.Windows.Forms.Label();
			this.grpAdditionalFields.SuspendLayout();
			this.grpNameFields.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// butHelp
			// 
			this.butHelp.Location = new System.Drawing.Point(259, 520);
			this.butHelp.TabIndex = 6;
			// 
			// butOK
			// 
			this.butOK.Location = new System.Drawing.Point(340, 520);
			this.butOK.TabIndex = 7;
			// 
			// butCancel
			// 
			this.butCancel.Location = new System.Drawing.Point(421, 520);
			this.butCancel.TabIndex = 0;
			// 
			// preview
			// 
			this.preview.Location = new System.Drawing.Point(7, 371);
			this.preview.Size = new System.Drawing.Size(489, 138);
			this.preview.TabIndex = 4;
			// 
			// butTest
			// 
			this.butTest.Location = new System.Drawing.Point(7, 520);
			this.butTest.TabIndex = 5;
			// 
			// chkTitle
			// 
			this.chkTitle.AutoSize = true;
			this.chkTitle.Location = new System.Drawing.Point(35, 46);
			this.chkTitle.Name = "chkTitle";
			this.chkTitle.Size = new System.Drawing.Size(49, 19);
			this.chkTitle.TabIndex = 1;
			this.chkTitle.Text = "Title";
			this.chkTitle.UseVisualStyleBackColor = true;
			this.chkTitle.CheckedChanged += new System.EventHandler(this.chkTitle_CheckedChanged);
			// 
			// chkGivenName
			// 
			this.chkGivenName.AutoSize = true;
			this.chkGivenName.Location = new System.Drawing.Point(35, 47);
			this.chkGivenName.Name = "chkGivenName";
			this.chkGivenName.Size = new System.Drawing.Size(94, 19);
			this.chkGivenName.TabIndex = 1;
			this.chkGivenName.Text = "Given Name";
			this.chkGivenName.UseVisualStyleBackColor = true;
			this.chkGivenName.CheckedChanged += new System.EventHandler(this.chkGivenName_CheckedChanged);
			// 
			// chkMiddleNames
			// 
			this.chkMiddleNames.AutoSize = true;
			this.chkMiddleNames.Location = new System.Drawing.Point(35, 69);
			this.chkMiddleNames.Name = "chkMiddleNames";
			this.chkMiddleNames.Size = new System.Drawing.Size(115, 19);
			this.chkMiddleNames.TabIndex = 2;
			this.chkMiddleNames.Text = "Middle Name(s)";
			this.chkMiddleNames.UseVisualStyleBackColor = true;
			this.chkMiddleNames.CheckedChanged += new System.EventHandler(this.chkMiddleNames_CheckedChanged);
			// 
			// chkFamilyName
			// 
			this.chkFamilyName.AutoSize = true;
			this.chkFamilyName.Location = new System.Drawing.Point(35, 90);
			this.chkFamilyName.Name = "chkFamilyName";
			this.chkFamilyName.Size = new System.Drawing.Size(99, 19);
			this.chkFamilyName.TabIndex = 3;
			this.chkFamilyName.Text = "Family Name";
			this.chkFamilyName.UseVisualStyleBackColor = true;
			this.chkFamilyName.CheckedChanged += new System.EventHandler(this.chkFamilyName_CheckedChanged);
			// 
			// chkPostNominalLetters
			// 
			this.chkPostNominalLetters.AutoSize = true;
			this.chkPostNominalLetters.Location = new System.Drawing.Point(35, 68);
			this.chkPostNominalLetters.Name = "chkPostNominalLetters";
			this.chkPostNominalLetters.Size = new System.Drawing.Size(140, 19);
			this.chkPostNominalLetters.TabIndex = 2;
			this.chkPostNominalLetters.Text = "Post Nominal Letters";
			this.chkPostNominalLetters.UseVisualStyleBackColor = true;
			this.chkPostNominalLetters.CheckedChanged += new System.EventHandler(this.chkPostNominalLetters_CheckedChanged);
			// 
			// grpAdditionalFields
			// 
			this.grpAdditionalFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpAdditionalFields.Controls.Add(this.lblAdditionalFields);
			this.grpAdditionalFields.Controls.Add(this.chkTitle);
			this.grpAdditionalFields.Controls.Add(this.chkPostNominalLetters);
			this.grpAdditionalFields.Location = new System.Drawing.Point(7, 268);
			this.grpAdditionalFields.Name = "grpAdditionalFields";
			this.grpAdditionalFields.Size = new System.Drawing.Size(489, 95);
			this.grpAdditionalFields.TabIndex = 3;
			this.grpAdditionalFields.TabStop = false;
			this.grpAdditionalFields.Text = "Additional Fields";
			// 
			// lblAdditionalFields
			// 
			this.lblAdditionalFields.AutoSize = true;
			this.lblAdditionalFields.Location = new System.Drawing.Point(19, 22);
			this.lblAdditionalFields.Name = "lblAdditionalFields";
			this.lblAdditionalFields.Size = new System.Drawing.Size(355, 15);
			this.lblAdditionalFields.TabIndex = 0;
			this.lblAdditionalFields.Text = "Select optional fields that may or may not exist in the input value:";
			// 
			// grpNameFields
			// 
			this.grpNameFields.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpNameFields.Controls.Add(this.lblNameFields);
			this.grpNameFields.Controls.Add(this.chkMiddleNames);
			this.grpNameFields.Controls.Add(this.chkGivenName);
			this.grpNameFields.Controls.Add(this.chkFamilyName);
			this.grpNameFields.Location = new System.Drawing.Point(7, 14);
			this.grpNameFields.Name = "grpNameFields";
			this.grpNameFields.Size = new System.Drawing.Size(489, 118);
			this.grpNameFields.TabIndex = 0;
			this.grpNameFields.TabStop = false;
			this.grpNameFields.Text = "Fields";
			// 
			// lblNameFields
			// 
			this.lblNameFields.AutoSize = true;
			this.lblNameFields.Location = new System.Drawing.Point(19, 23);
			this.lblNameFields.Name = "lblNameFields";
			this.lblNameFields.Size = new System.Drawing.Size(315, 15);
			this.lblNameFields.TabIndex = 0;
			this.lblNameFields.Text = "Select one or more fields that can exist in the input value:";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.lnkThreeFields);
			this.groupBox1.Controls.Add(this.lnkTwoFields);
			this.groupBox1.Controls.Add(this.lnkOneField);
			this.groupBox1.Controls.Add(this.lblThreeFields);
			this.groupBox1.Controls.Add(this.lblTwoFields);
			this.groupBox1.Controls.Add(this.lblOneField);
			this.groupBox1.Controls.Add(this.lblOrderAndPriority);
			this.groupBox1.Location = new System.Drawing.Point(7, 138);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(489, 124);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Field Ordering and Priority";
			// 
			// lnkThreeFields
			// 
			this.lnkThreeFields.AutoSize = true;
			this.lnkThreeFields.Location = new System.Drawing.Point(155, 95);
			this.lnkThreeFields.Name = "lnkThreeFields";
			this.lnkThreeFields.Size = new System.Drawing.Size(178, 15);
			this.lnkThreeFields.TabIndex = 6;
			this.lnkThreeFields.TabStop = true;
			this.lnkThreeFields.Text = "FieldOne, FieldTwo, FieldThree";
			this.lnkThreeFields.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkThreeFields_LinkClicked);
			// 
			// lnkTwoFields
			// 
			this.lnkTwoFields.AutoSize = true;
			this.lnkTwoFields.Location = new System.Drawing.Point(155, 72);
			this.lnkTwoFields.Name = "lnkTwoFields";
			this.lnkTwoFields.Size = new System.Drawing.Size(113, 15);
			this.lnkTwoFields.TabIndex = 4;
			this.lnkTwoFields.TabStop = true;
			this.lnkTwoFields.Text = "FieldOne, FieldTwo";
			this.lnkTwoFields.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkTwoFields_LinkClicked);
			// 
			// lnkOneField
			// 
			this.lnkOneField.AutoSize = true;
			this.lnkOneField.Location = new System.Drawing.Point(155, 50);
			this.lnkOneField.Name = "lnkOneField";
			this.lnkOneField.Size = new System.Drawing.Size(57, 15);
			this.lnkOneField.TabIndex = 2;
			this.lnkOneField.TabStop = true;
			this.lnkOneField.Text = "FieldOne";
			this.lnkOneField.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkOneField_LinkClicked);
			// 
			// lblThreeFields
			// 
			this.lblThreeFields.AutoSize = true;
			this.lblThreeFields.Location = new System.Drawing.Point(35, 94);
			this.lblThreeFields.Name = "lblThreeFields";
			this.lblThreeFields.Size = new System.Drawing.Size(75, 15);
			this.lblThreeFields.TabIndex = 5;
			this.lblThreeFields.Text = "Three words";
			// 
			// lblTwoFields
			// 
			this.lblTwoFields.AutoSize = true;
			this.lblTwoFields.Location = new System.Drawing.Point(35, 72);
			this.lblTwoFields.Name = "lblTwoFields";
			this.lblTwoFields.Size = new System.Drawing.Size(66, 15);
			this.lblTwoFields.TabIndex = 3;
			this.lblTwoFields.Text = "Two words";
			// 
			// lblOneField
			// 
			this.lblOneField.AutoSize = true;
			this.lblOneField.Location = new System.Drawing.Point(35, 50);
			this.lblOneField.Name = "lblOneField";
			this.lblOneField.Size = new System.Drawing.Size(60, 15);
			this.lblOneField.TabIndex = 1;
			this.lblOneField.Text = "One word";
			// 
			// lblOrderAndPriority
			// 
			this.lblOrderAndPriority.AutoSize = true;
			this.lblOrderAndPriority.Location = new System.Drawing.Point(19, 23);
			this.lblOrderAndPriority.Name = "lblOrderAndPriority";
			this.lblOrderAndPriority.Size = new System.Drawing.Size(410, 15);
			this.lblOrderAndPriority.TabIndex = 0;
			this.lblOrderAndPriority.Text = "The following statements describe how to interept words in the input value:";
			// 
			// NameSplitDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(502, 548);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.grpNameFields);
			this.Controls.Add(this.grpAdditionalFields);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(391, 309);
			this.Name = "NameSplitDialog";
			this.Text = "Name Split";
			this.Controls.SetChildIndex(this.butCancel, 0);
			this.Controls.SetChildIndex(this.butOK, 0);
			this.Controls.SetChildIndex(this.butHelp, 0);
			this.Controls.SetChildIndex(this.butTest, 0);
			this.Controls.SetChildIndex(this.preview, 0);
			this.Controls.SetChildIndex(this.grpAdditionalFields, 0);
			this.Controls.SetChildIndex(this.grpNameFields, 0);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.grpAdditionalFields.ResumeLayout(false);
			this.grpAdditionalFields.PerformLayout();
			this.grpNameFields.ResumeLayout(false);
			this.grpNameFields.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
