/*
 * A modal dialog that collects a word and its abbreviation. OK is enabled only when both fields
 * hold non-blank text and the pair is not already in the group given as ExistingAbbreviations. The
 * Word and Abbreviation setters and both text boxes' TextChanged handlers all lead to
 * RefreshButtonState, so callers should assign ExistingAbbreviations before filling the fields if
 * the duplicate check is to apply to the initial values.
 */
using System;
using System.Collections.Generic;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate
{
    public partial class AbbreviationDialog : DataSlave.UI.DataSlaveForm
    {
        AbbreviationGroup _existingAbbreviations;

        public AbbreviationDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null skips the duplicate check; a value set later is only consulted on the next button
        /// refresh.
        /// </summary>
        public AbbreviationGroup ExistingAbbreviations
        {
            get { return _existingAbbreviations; }
            set { _existingAbbreviations = value; }
        }

        public string Word
        {
            get { return this.txtWord.Text; }
            set
            {
                this.txtWord.Text = value;
                RefreshButtonState();
            }
        }

        public string Abbreviation
        {
            get { return this.txtAbbrevaition.Text; }
            set
            {
                this.txtAbbrevaition.Text = value;
                RefreshButtonState();
            }
        }

        private void txtWord_TextChanged(object sender, EventArgs e)
        {
            RefreshButtonState();
        }

        private void txtAbbrevaition_TextChanged(object sender, EventArgs e)
        {
            RefreshButtonState();
        }

        private void RefreshButtonState()
        {
            this.butOK.Enabled = this.txtWord.Text.Trim() != string.Empty && this.txtAbbrevaition.Text.Trim() != string.Empty;

            if (this.butOK.Enabled && _existingAbbreviations != null)
            {
                foreach (KeyValuePair<Guid, Abbreviation> keyvalue in _existingAbbreviations)
                {
                    // Both sides are trimmed, so " Street " and "St" match an existing Street/St
                    // pair and disable OK; an unchanged pair opened for editing also keeps OK
                    // disabled until a field changes.
                    if (keyvalue.Value.Long.Trim() == this.txtWord.Text.Trim() &&
                        keyvalue.Value.Short.Trim() == this.txtAbbrevaition.Text.Trim())
                    {
                        this.butOK.Enabled = false;
                        break;
                    }
                }
            }
        }

        private void txtWord_Enter(object sender, EventArgs e)
        {
            this.txtWord.SelectAll();
        }

        private void txtAbbrevaition_Enter(object sender, EventArgs e)
        {
            this.txtAbbrevaition.SelectAll();
        }
    }
}
