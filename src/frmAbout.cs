/*
 * Shows a fixed-size About dialog with the program's title, a one-line description and a version
 * line. OK closes it, and Enter also presses OK because it is the AcceptButton.
 */
using System;
using System.Windows.Forms;
namespace GreenerPastures
{
	public class frmAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Button btnOK;
		public frmAbout()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The version is read from the assembly at run time, so this text never needs hand
			// editing.
			lblVersion.Text = "Version " + Application.ProductVersion;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTitle.Location = new System.Drawing.Point(8, 8);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(336, 24);
			this.lblTitle.TabIndex = 0;
			this.lblTitle.Text = "Opulence Greener Pastures";
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(8, 32);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(336, 16);
			this.lblVersion.TabIndex = 1;
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(8, 56);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(336, 48);
			this.lblDescription.TabIndex = 2;
			this.lblDescription.Text = "Skycam Background: downloads a webcam\'s picture every few minutes and makes it your desktop background.";
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(269, 112);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// frmAbout
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 145);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnOK,
																		  this.lblDescription,
																		  this.lblVersion,
																		  this.lblTitle});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAbout";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About Greener Pastures";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
