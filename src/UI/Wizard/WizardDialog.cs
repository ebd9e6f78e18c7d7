/*
 * Provides a base dialog for multi-page wizards: derived forms set TotalPages, fill the shared
 * header through PageTitle, PageDescription and PageImage, and override DisplayPage, ValidatePage
 * and ShowHelp. ShowDialog opens on page 1, and Back and Next step the page number, letting
 * SwitchPages handlers redirect the target before ShowPage records it and calls DisplayPage. On
 * the last page Next reads Finish and closes with OK only if PageChanged was called at least once,
 * otherwise Cancel.
 */
using Vallerio.DataSlave.UI;
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

namespace Vallerio.DataSlave.UI.Wizard
{
	public class WizardDialog : DataSlaveForm
	{
		private int _pageNumber;
		private bool _changesMade;
		private object _properties;
		private int _totalPages;
		private bool _holdUpdates;
		private int _lastPageNumber;
		private System.Windows.Forms.Button butNext;
		private System.Windows.Forms.Button butBack;
		private System.Windows.Forms.Button butHelp;
		private System.Windows.Forms.Button butCancel;

		protected System.Windows.Forms.Panel pnlHeader;

		private System.Windows.Forms.Label lblPageTitle;
		private System.Windows.Forms.Label lblPageDescription;
		private System.Windows.Forms.PictureBox picPageImage;

		protected System.Windows.Forms.Panel pnlFooter;

		protected System.Windows.Forms.HelpProvider helpWizard;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public WizardDialog() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Loads the header image from an embedded resource by this exact name; if it is absent
			// the stream is null and the Bitmap constructor throws, so the form cannot be built.
			picPageImage.Image = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("Vallerio.DataSlave.UI.Wizard.wizard.bmp"));

			// With zero pages ShowDialog returns Abort until a derived class sets TotalPages.
			_totalPages = 0;
			_changesMade = false;
			_holdUpdates = false;
			_lastPageNumber = 0;

			butHelp.Visible = Preferences.HelpEnabled;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.butNext = new System.Windows.Forms.Button();
			this.butBack = new System.Windows.Forms.Button();
			this.butHelp = new System.Windows.Forms.Button();
			this.butCancel = new System.Windows.Forms.Button();
			this.pnlHeader = new System.Windows.Forms.Panel();
			this.picPageImage = new System.Windows.Forms.PictureBox();
			this.lblPageTitle = new System.Windows.Forms.Label();
			this.lblPageDescription = new System.Windows.Forms.Label();
			this.pnlFooter = new System.Windows.Forms.Panel();
			this.helpWizard = new System.Windows.Forms.HelpProvider();
			this.pnlHeader.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picPageImage)).BeginInit();
			this.pnlFooter.SuspendLayout();
			this.SuspendLayout();
			// 
			// butNext
			// 
			this.butNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butNext.Location = new System.Drawing.Point(427, 16);
			this.butNext.Name = "butNext";
			this.butNext.Size = new System.Drawing.Size(75, 23);
			this.butNext.TabIndex = 3;
			this.butNext.Text = "Next >>";
			this.butNext.Click += new System.EventHandler(this.butNext_Click);
			// 
			// butBack
			// 
			this.butBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butBack.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butBack.Location = new System.Drawing.Point(346, 16);
			this.butBack.Name = "butBack";
			this.butBack.Size = new System.Drawing.Size(75, 23);
			this.butBack.TabIndex = 2;
			this.butBack.Text = "<< Back";
			this.butBack.Click += new System.EventHandler(this.butBack_Click);
			// 
			// butHelp
			// 
			this.butHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.butHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butHelp.Location = new System.Drawing.Point(4, 13);
			this.butHelp.Name = "butHelp";
			this.butHelp.Size = new System.Drawing.Size(75, 23);
			this.butHelp.TabIndex = 0;
			this.butHelp.Text = "Help";
			this.butHelp.Click += new System.EventHandler(this.butHelp_Click);
			// 
			// butCancel
			// 
			this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butCancel.Location = new System.Drawing.Point(265, 16);
			this.butCancel.Name = "butCancel";
			this.butCancel.Size = new System.Drawing.Size(75, 23);
			this.butCancel.TabIndex = 1;
			this.butCancel.Text = "Cancel";
			this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
			// 
			// pnlHeader
			// 
			this.pnlHeader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlHeader.BackColor = System.Drawing.Color.White;
			this.pnlHeader.Controls.Add(this.picPageImage);
			this.pnlHeader.Controls.Add(this.lblPageTitle);
			this.pnlHeader.Controls.Add(this.lblPageDescription);
			this.pnlHeader.Location = new System.Drawing.Point(-8, 0);
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new System.Drawing.Size(536, 68);
			this.pnlHeader.TabIndex = 12;
			// 
			// picPageImage
			// 
			this.picPageImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.picPageImage.Location = new System.Drawing.Point(464, 2);
			this.picPageImage.Name = "picPageImage";
			this.picPageImage.Size = new System.Drawing.Size(64, 64);
			this.picPageImage.TabIndex = 2;
			this.picPageImage.TabStop = false;
			// 
			// lblPageTitle
			// 
			this.lblPageTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblPageTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblPageTitle.Location = new System.Drawing.Point(16, 8);
			this.lblPageTitle.Name = "lblPageTitle";
			this.lblPageTitle.Size = new System.Drawing.Size(416, 24);
			this.lblPageTitle.TabIndex = 0;
			this.lblPageTitle.Text = "Read Text File ";
			// 
			// lblPageDescription
			// 
			this.lblPageDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblPageDescription.Location = new System.Drawing.Point(32, 32);
			this.lblPageDescription.Name = "lblPageDescription";
			this.lblPageDescription.Size = new System.Drawing.Size(400, 32);
			this.lblPageDescription.TabIndex = 1;
			this.lblPageDescription.Text = "Text File Location";
			// 
			// pnlFooter
			// 
			this.pnlFooter.Controls.Add(this.butBack);
			this.pnlFooter.Controls.Add(this.butHelp);
			this.pnlFooter.Controls.Add(this.butCancel);
			this.pnlFooter.Controls.Add(this.butNext);
			this.pnlFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlFooter.Location = new System.Drawing.Point(0, 308);
			this.pnlFooter.Name = "pnlFooter";
			this.pnlFooter.Size = new System.Drawing.Size(514, 48);
			this.pnlFooter.TabIndex = 13;
			// 
			// WizardDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(514, 356);
			this.ControlBox = false;
			this.Controls.Add(this.pnlFooter);
			this.Controls.Add(this.pnlHeader);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.Name = "WizardDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WizardDialog";
			this.pnlHeader.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.picPageImage)).EndInit();
			this.pnlFooter.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			// Draws etched lines just below the header panel and just above the footer panel,
			// across the full form width.
			ControlPaint.DrawBorder3D(e.Graphics, 0, pnlHeader.Height + 1, Width, 2, Border3DStyle.Etched, Border3DSide.Top);
			ControlPaint.DrawBorder3D(e.Graphics, 0, pnlFooter.Top - 2, Width, 2, Border3DStyle.Etched, Border3DSide.Bottom);
		}
		
		protected int PageNumber	{get{return _pageNumber;}}
		protected int LastPageNumber	{get{return _lastPageNumber;}}
		protected string PageTitle
		{
			get	{return lblPageTitle.Text;}
			set {lblPageTitle.Text = value;}
		}

		protected string PageDescription
		{
			get {return lblPageDescription.Text;}
			set {lblPageDescription.Text = value;}
		}
		
		protected Image PageImage
		{
			get {return picPageImage.Image;}
			set {picPageImage.Image = value;}
		}
		
		protected int TotalPages
		{
			get {return _totalPages;}
			set {
				// Values below the current page are ignored; for example on page 3, setting 2
				// leaves the total unchanged. Otherwise Back and Next are refreshed the same way
				// ShowPage does it.
				if (value < PageNumber)
					return;
				else
				{
					_totalPages = value;
					butBack.Enabled = _pageNumber > 1 ? true : false;
					if (_pageNumber == _totalPages)	butNext.Text = "Finish";
					else butNext.Text = "Next >>";
				}
			}
		}

		public object Properties {get{return _properties;}set{_properties = value;}}
		protected bool NextButtonEnabled				{set {butNext.Enabled = value;} get {return butNext.Enabled;}}
		
		protected bool HoldUpdates				{get{return _holdUpdates;} set {_holdUpdates = value;}}

		private void butBack_Click(object sender, System.EventArgs e)
		{
			// Proposes the previous page; a handler may change NextPage, and any value outside 1
			// to TotalPages falls back to the current page minus one.
			WizardSwitchPageEventArgs args = new WizardSwitchPageEventArgs(_pageNumber, _pageNumber - 1);	// Assume next page is last page.
			OnSwitchPages(args);		// The delevopers handler may update the next page.
			
			// Records the page being left before ShowPage changes _pageNumber, so LastPageNumber
			// is readable inside DisplayPage.
			_lastPageNumber = _pageNumber;
			
			if (args.NextPage > 0 && args.NextPage <= _totalPages)	// See what the delvoper came up with.
			{
				ShowPage(args.NextPage);	// Use the developers selection.
			}
			else
			{
				ShowPage(_pageNumber = _pageNumber-1);			// Use defaults.
			}
		}
		private void butNext_Click(object sender, System.EventArgs e)
		{
			if(ValidatePage())
			{
				if(_pageNumber == _totalPages)
				{
					// _changesMade only turns true through PageChanged, so a wizard where no page
					// reported a change ends as Cancel.
					if(_changesMade)
						this.DialogResult = DialogResult.OK;
					else
						this.DialogResult = DialogResult.Cancel;
					this.Close();
				}
				else
				{
					WizardSwitchPageEventArgs args = new WizardSwitchPageEventArgs(_pageNumber, _pageNumber + 1);	// Assume the next page.
					OnSwitchPages(args);
					
					_lastPageNumber = _pageNumber;
					
					// Same rule as Back: with 4 pages and on page 2, a handler returning 0 or 5 is
					// ignored and page 3 is shown.
					if (args.NextPage > 0 && args.NextPage <= _totalPages)	// See what the delevoper came up with.
					{
						ShowPage(args.NextPage);
					}
					else
					{
						ShowPage(_pageNumber = _pageNumber + 1);
					}
				}
			}
		}
		private void butHelp_Click(object sender, System.EventArgs e)
		{
			ShowHelp();
		}
		private void ShowPage(int pageNumber)
		{
			_pageNumber = pageNumber;
			
			butBack.Enabled = _pageNumber > 1 ? true : false;
			if (_pageNumber == _totalPages)	butNext.Text = "Finish";
			else butNext.Text = "Next >>";

			// HoldUpdates reads true only while DisplayPage runs, so derived code can check it to
			// tell page filling from user edits; if DisplayPage throws it stays true.
			_holdUpdates = true;
			DisplayPage();
			_holdUpdates = false;
		}
		protected virtual void PageChanged() {_changesMade = true;}
		protected virtual bool ValidatePage() {return true;}
		protected virtual void DisplayPage(){}
		protected virtual void ShowHelp() {}
		/// <summary>
		/// Hides Form.ShowDialog with new, so a call through a Form-typed reference skips the page
		/// check and the page 1 setup.
		/// </summary>
		public new DialogResult ShowDialog()
		{
			if (_totalPages == 0) return DialogResult.Abort;
			
			ShowPage(1);
			return base.ShowDialog();
		}
		private void butCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		} 
		public event WizardSwitchPageEventHandler SwitchPages;
		protected virtual void OnSwitchPages(WizardSwitchPageEventArgs args)
		{
			if(SwitchPages != null)
				SwitchPages(this, args);
		}
	}
	public class WizardSwitchPageEventArgs: EventArgs
	{
		private int _currentPage;
		private int _nextPage;
		
		public WizardSwitchPageEventArgs(int currentPage, int nextPage)
		{
			_currentPage = currentPage;
			_nextPage = nextPage;
		}

		public int CurrentPage {get{return _currentPage;}}
		public int NextPage {get{return _nextPage; }set{ _nextPage = value;}}
	}
}
