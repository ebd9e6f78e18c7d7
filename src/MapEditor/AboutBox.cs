using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using Crownwood.DotNetMagic.Docking;

using Vallerio.DataSlave.UI;
using Vallerio.DataSlave.Extensibility;

namespace Vallerio.DataSlave.MapEditor
{
	/// <summary>
	/// Summary description for AboutBox.
	/// </summary>
	public class AboutBox : DataSlaveForm
	{
		private System.Windows.Forms.Label lblWarning;
		private System.Windows.Forms.Button butOK;
		private System.Windows.Forms.Label lblCopyright;
		private System.Windows.Forms.Label lblAddIns;
		private System.Windows.Forms.ListView lvwAddIns;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colDescription;
		private System.Windows.Forms.ColumnHeader colVersion;
		private System.Windows.Forms.ColumnHeader colAuthor;
		private System.Windows.Forms.ColumnHeader colAssembly;
		/// <summary>
		/// Its designer background image stays beneath any Image that the constructor assigns.
		/// </summary>
		private System.Windows.Forms.PictureBox picHeader;
		private System.Windows.Forms.Label lblLicense;
		private System.Windows.Forms.Label lblLicensedTo;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.Label lblOrganization;
		private System.Windows.Forms.Label lblSerialNumberCaption;
		private System.Windows.Forms.TextBox txtSerialNumber;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AboutBox()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Remove icon
			// 
			Icon = null;

			//
			// Initialize text
			//
			lblWarning.Text = "Warning: This computer program is protected by copyright law. Unauthorized reproduction or distribution of this program, or any portion of it, may result in severe civil and criminal penalties, and prosecution to the maximum extent possible under law.";

			// Assign header image
			if (AboutDialog.Image != null)
			{
				// The header image is replaced only when one is supplied; otherwise picHeader
				// shows only its designer background image.
				picHeader.Image = AboutDialog.Image;
			}

			//
			// Initialize Version
			//
			Text = "About " + EditorDialog.ProductName;
			lblCopyright.Text = AboutDialog.Copyright;

			string licenseType = LicenseInformation.License.Type;
			string version = Runtime.Version;
			// Trial licenses append the remaining day count and show the text in red; for example,
			// version "2.1", type "Trial" and 14 days give "2.1 Trial (14 days remaining)".
			if (LicenseInformation.License.IsTrial)
			{
				int trialDaysRemaining = LicenseInformation.License.TrialDaysRemaining;
				// Singular and plural are chosen here: 14 gives "(14 days remaining)" and 1 gives
				// "(1 day remaining)".
				lblLicense.Text = version + " " + licenseType + " (" + trialDaysRemaining + ( ( trialDaysRemaining == 1 ) ? " day" : " days" ) +" remaining)";
				lblLicense.ForeColor = System.Drawing.Color.Red;
			}
			else
			{
				// A non-trial license shows only the version and type, separated by one space.
				lblLicense.Text = version + " " + licenseType ;
				// Black must be set here because the designer sets this label's ForeColor to Red.
				lblLicense.ForeColor = System.Drawing.Color.Black;
			}

			// The serial number is placed in a borderless read-only text box so it can be copied.
			txtSerialNumber.Text = LicenseInformation.License.SerialNumber;
			// With no border, read-only text and the form's back colour, the serial number looks
			// like a label but can still be selected and copied.
			txtSerialNumber.BackColor = BackColor;
			// Null and empty user both display "n/a"; the same rule applies to organisation below.
			if ((LicenseInformation.License.User == null)||(LicenseInformation.License.User == ""))
			{
				lblUser.Text = "n/a";
			}
			else
			{
				lblUser.Text = LicenseInformation.License.User;
			}

			if ((LicenseInformation.License.Organization == null)||(LicenseInformation.License.Organization == ""))
			{
				lblOrganization.Text = "n/a";
			}
			else
			{
				lblOrganization.Text = LicenseInformation.License.Organization;
			}

			// With no add-ins, the list shows only its column headers.
			foreach (AddIn addin in Runtime.AddIns)
			{
				// Values must stay in the column order set in InitializeComponent: Name,
				// Description, Version, Author, Assembly. Only the assembly's file name is shown.
				ListViewItem item = new ListViewItem( new string[] { addin.Name, addin.Description, addin.Version, addin.Author, Path.GetFileName(addin.Type.Assembly.Location) } );
				lvwAddIns.Items.Add(item);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is false on the finalizer path, where managed components must not be
			// touched.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The base form's cleanup runs on both paths, after the container is released.
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
			this.lblWarning = new System.Windows.Forms.Label();
			this.butOK = new System.Windows.Forms.Button();
			this.lblCopyright = new System.Windows.Forms.Label();
			this.lblAddIns = new System.Windows.Forms.Label();
			this.lvwAddIns = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colDescription = new System.Windows.Forms.ColumnHeader();
			this.colVersion = new System.Windows.Forms.ColumnHeader();
			this.colAuthor = new System.Windows.Forms.ColumnHeader();
			this.colAssembly = new System.Windows.Forms.ColumnHeader();
			this.picHeader = new System.Windows.Forms.PictureBox();
			this.lblLicense = new System.Windows.Forms.Label();
			this.lblLicensedTo = new System.Windows.Forms.Label();
			this.lblUser = new System.Windows.Forms.Label();
			this.lblOrganization = new System.Windows.Forms.Label();
			this.lblSerialNumberCaption = new System.Windows.Forms.Label();
			this.txtSerialNumber = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.picHeader)).BeginInit();
			this.SuspendLayout();
			// 
			// lblWarning
			// 
			this.lblWarning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lblWarning.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblWarning.Location = new System.Drawing.Point(8, 329);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(360, 56);
			this.lblWarning.TabIndex = 3;
			this.lblWarning.Text = "Warning";
			// 
			// butOK
			// 
			this.butOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butOK.Location = new System.Drawing.Point(376, 361);
			this.butOK.Name = "butOK";
			this.butOK.Size = new System.Drawing.Size(88, 24);
			this.butOK.TabIndex = 4;
			this.butOK.Text = "&Close";
			this.butOK.Click += new System.EventHandler(this.butOK_Click);
			// 
			// lblCopyright
			// 
			this.lblCopyright.Location = new System.Drawing.Point(8, 88);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new System.Drawing.Size(272, 16);
			this.lblCopyright.TabIndex = 5;
			this.lblCopyright.Text = "Copyright";
			// 
			// lblAddIns
			// 
			this.lblAddIns.Location = new System.Drawing.Point(8, 56);
			this.lblAddIns.Name = "lblAddIns";
			this.lblAddIns.Size = new System.Drawing.Size(440, 16);
			this.lblAddIns.TabIndex = 6;
			this.lblAddIns.Text = "Add-Ins";
			// 
			// lvwAddIns
			// 
			this.lvwAddIns.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lvwAddIns.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.colName,
																						 this.colDescription,
																						 this.colVersion,
																						 this.colAuthor,
																						 this.colAssembly});
			this.lvwAddIns.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvwAddIns.FullRowSelect = true;
			this.lvwAddIns.Location = new System.Drawing.Point(8, 201);
			this.lvwAddIns.MultiSelect = false;
			this.lvwAddIns.Name = "lvwAddIns";
			this.lvwAddIns.Size = new System.Drawing.Size(456, 120);
			this.lvwAddIns.TabIndex = 7;
			this.lvwAddIns.UseCompatibleStateImageBehavior = false;
			this.lvwAddIns.View = System.Windows.Forms.View.Details;
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 126;
			// 
			// colDescription
			// 
			this.colDescription.Text = "Description";
			this.colDescription.Width = 399;
			// 
			// colVersion
			// 
			this.colVersion.Text = "Version";
			this.colVersion.Width = 75;
			// 
			// colAuthor
			// 
			this.colAuthor.Text = "Author";
			this.colAuthor.Width = 167;
			// 
			// colAssembly
			// 
			this.colAssembly.Text = "Assembly";
			this.colAssembly.Width = 250;
			// 
			// picHeader
			// 
			this.picHeader.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("picHeader.BackgroundImage")));
			this.picHeader.Location = new System.Drawing.Point(8, 8);
			this.picHeader.Name = "picHeader";
			this.picHeader.Size = new System.Drawing.Size(455, 75);
			this.picHeader.TabIndex = 8;
			this.picHeader.TabStop = false;
			// 
			// lblLicense
			// 
			this.lblLicense.ForeColor = System.Drawing.Color.Red;
			this.lblLicense.Location = new System.Drawing.Point(8, 110);
			this.lblLicense.Name = "lblLicense";
			this.lblLicense.Size = new System.Drawing.Size(456, 16);
			this.lblLicense.TabIndex = 9;
			this.lblLicense.Text = "Trial Version 1.0  (14 Days Remaining)";
			// 
			// lblLicensedTo
			// 
			this.lblLicensedTo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblLicensedTo.Location = new System.Drawing.Point(8, 153);
			this.lblLicensedTo.Name = "lblLicensedTo";
			this.lblLicensedTo.Size = new System.Drawing.Size(88, 16);
			this.lblLicensedTo.TabIndex = 10;
			this.lblLicensedTo.Text = "Licensed To Jane Sample";
			// 
			// lblUser
			// 
			this.lblUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblUser.Location = new System.Drawing.Point(112, 153);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(352, 16);
			this.lblUser.TabIndex = 11;
			// 
			// lblOrganization
			// 
			this.lblOrganization.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblOrganization.Location = new System.Drawing.Point(112, 177);
			this.lblOrganization.Name = "lblOrganization";
			this.lblOrganization.Size = new System.Drawing.Size(352, 16);
			this.lblOrganization.TabIndex = 12;
			// 
			// lblSerialNumberCaption
			// 
			this.lblSerialNumberCaption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblSerialNumberCaption.Location = new System.Drawing.Point(8, 131);
			this.lblSerialNumberCaption.Name = "lblSerialNumberCaption";
			this.lblSerialNumberCaption.Size = new System.Drawing.Size(107, 16);
			this.lblSerialNumberCaption.TabIndex = 13;
			this.lblSerialNumberCaption.Text = "Serial Number";
			// 
			// txtSerialNumber
			// 
			this.txtSerialNumber.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtSerialNumber.Location = new System.Drawing.Point(112, 131);
			this.txtSerialNumber.Name = "txtSerialNumber";
			this.txtSerialNumber.ReadOnly = true;
			this.txtSerialNumber.Size = new System.Drawing.Size(352, 15);
			this.txtSerialNumber.TabIndex = 15;
			// 
			// AboutBox
			// 
			this.AcceptButton = this.butOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.CancelButton = this.butOK;
			this.ClientSize = new System.Drawing.Size(474, 393);
			this.Controls.Add(this.txtSerialNumber);
			this.Controls.Add(this.lblSerialNumberCaption);
			this.Controls.Add(this.lblOrganization);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.lblLicensedTo);
			this.Controls.Add(this.lblLicense);
			this.Controls.Add(this.picHeader);
			this.Controls.Add(this.lvwAddIns);
			this.Controls.Add(this.lblAddIns);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.butOK);
			this.Controls.Add(this.lblWarning);
			this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About DataSlave";
			((System.ComponentModel.ISupportInitialize)(this.picHeader)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// butOK is also AcceptButton and CancelButton with DialogResult Cancel, so Enter and Esc
		/// close the dialog as well.
		/// </summary>
		private void butOK_Click(object sender, System.EventArgs e)
		{
			// Because butOK has DialogResult Cancel, a caller using ShowDialog receives Cancel
			// however the dialog is closed.
			Close();
		}
	}
}
