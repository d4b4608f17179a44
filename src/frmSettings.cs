/*
 * Edits a frmMain's refresh time and webcam list; the caller must set formMain before the dialog
 * loads, since Load reads from it at once. Load copies the main form's values into the controls
 * and into a private working list. Add and Remove change only that copy and raise
 * formMain.camUpdate. OK checks the time, copies back whatever changed, then has formMain save its
 * settings and refill its drop-down. Cancel closes through its DialogResult without copying
 * anything back.
 */
using System;
using System.Windows.Forms;
using System.Collections;
namespace GreenerPastures
{
	public class frmSettings : System.Windows.Forms.Form
	{
		public frmMain formMain;
		/// <summary>
		/// Working copy of formMain.camList. Each entry is a cams struct, so the entries are
		/// copied, not shared.
		/// </summary>
		private ArrayList editList;
		/// <summary>
		/// Index into editList of the webcam that becomes formMain.globalSelectedCam when OK
		/// commits the list.
		/// </summary>
		private int editSelected;
		private System.Windows.Forms.Label lblMinutes;
		private System.Windows.Forms.NumericUpDown nudMinutes;
		private System.Windows.Forms.Label lblSeconds;
		private System.Windows.Forms.NumericUpDown nudSeconds;
		private System.Windows.Forms.ListBox lstSkycams;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.TextBox txtName;
		private System.Windows.Forms.Label lblURL;
		private System.Windows.Forms.TextBox txtURL;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		public frmSettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblMinutes = new System.Windows.Forms.Label();
			this.nudMinutes = new System.Windows.Forms.NumericUpDown();
			this.lblSeconds = new System.Windows.Forms.Label();
			this.nudSeconds = new System.Windows.Forms.NumericUpDown();
			this.lstSkycams = new System.Windows.Forms.ListBox();
			this.lblName = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.lblURL = new System.Windows.Forms.Label();
			this.txtURL = new System.Windows.Forms.TextBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.nudMinutes)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudSeconds)).BeginInit();
			this.SuspendLayout();
			// 
			// lblMinutes
			// 
			this.lblMinutes.Location = new System.Drawing.Point(8, 16);
			this.lblMinutes.Name = "lblMinutes";
			this.lblMinutes.Size = new System.Drawing.Size(80, 16);
			this.lblMinutes.TabIndex = 0;
			this.lblMinutes.Text = "Minutes:";
			// 
			// nudMinutes
			// 
			this.nudMinutes.Location = new System.Drawing.Point(88, 14);
			this.nudMinutes.Maximum = new decimal(new int[] {1440, 0, 0, 0});
			this.nudMinutes.Name = "nudMinutes";
			this.nudMinutes.Size = new System.Drawing.Size(56, 20);
			this.nudMinutes.TabIndex = 1;
			// 
			// lblSeconds
			// 
			this.lblSeconds.Location = new System.Drawing.Point(160, 16);
			this.lblSeconds.Name = "lblSeconds";
			this.lblSeconds.Size = new System.Drawing.Size(56, 16);
			this.lblSeconds.TabIndex = 2;
			this.lblSeconds.Text = "Seconds:";
			// 
			// nudSeconds
			// 
			this.nudSeconds.Location = new System.Drawing.Point(216, 14);
			this.nudSeconds.Maximum = new decimal(new int[] {59, 0, 0, 0});
			this.nudSeconds.Name = "nudSeconds";
			this.nudSeconds.Size = new System.Drawing.Size(56, 20);
			this.nudSeconds.TabIndex = 3;
			// 
			// lstSkycams
			// 
			this.lstSkycams.Location = new System.Drawing.Point(8, 48);
			this.lstSkycams.Name = "lstSkycams";
			this.lstSkycams.Size = new System.Drawing.Size(336, 95);
			this.lstSkycams.TabIndex = 4;
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(8, 156);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(40, 16);
			this.lblName.TabIndex = 5;
			this.lblName.Text = "Name:";
			// 
			// txtName
			// 
			this.txtName.Location = new System.Drawing.Point(48, 154);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(296, 20);
			this.txtName.TabIndex = 6;
			// 
			// lblURL
			// 
			this.lblURL.Location = new System.Drawing.Point(8, 184);
			this.lblURL.Name = "lblURL";
			this.lblURL.Size = new System.Drawing.Size(40, 16);
			this.lblURL.TabIndex = 7;
			this.lblURL.Text = "URL:";
			// 
			// txtURL
			// 
			this.txtURL.Location = new System.Drawing.Point(48, 182);
			this.txtURL.Name = "txtURL";
			this.txtURL.Size = new System.Drawing.Size(296, 20);
			this.txtURL.TabIndex = 8;
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(188, 210);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.TabIndex = 9;
			this.btnAdd.Text = "Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Location = new System.Drawing.Point(269, 210);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.TabIndex = 10;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(188, 250);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 11;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(269, 250);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 12;
			this.btnCancel.Text = "Cancel";
			// 
			// frmSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(352, 283);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.btnOK,
																		  this.btnRemove,
																		  this.btnAdd,
																		  this.txtURL,
																		  this.lblURL,
																		  this.txtName,
																		  this.lblName,
																		  this.lstSkycams,
																		  this.nudSeconds,
																		  this.lblSeconds,
																		  this.nudMinutes,
																		  this.lblMinutes});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Settings";
			this.Load += new System.EventHandler(this.frmSettings_Load);
			((System.ComponentModel.ISupportInitialize)(this.nudMinutes)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudSeconds)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void frmSettings_Load(object sender, System.EventArgs e)
		{
			nudMinutes.Value = formMain.globalMinutes;
			nudSeconds.Value = formMain.globalSeconds;
			editList = new ArrayList(formMain.camList);
			editSelected = formMain.globalSelectedCam;
			foreach(cams cam in editList)
			{
				lstSkycams.Items.Add(cam.name);
			}
			// Both flags start false each time the dialog opens, so OK commits only what this
			// session changed.
			formMain.camUpdate = false;
			formMain.refreshUpdate = false;
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			formMain.newName = txtName.Text.Trim();
			formMain.newURL = txtURL.Text.Trim();
			if (formMain.newName.Length == 0 || formMain.newURL.Length == 0)
			{
				MessageBox.Show("Please enter both a name and a URL for the webcam.", "Settings");
				return;
			}
			cams c;
			c.name = formMain.newName;
			c.url = formMain.newURL;
			editList.Add(c);
			lstSkycams.Items.Add(c.name);
			txtName.Text = "";
			txtURL.Text = "";
			formMain.camUpdate = true;
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			int i = lstSkycams.SelectedIndex;
			if (i < 0)
			{
				return;
			}
			editList.RemoveAt(i);
			lstSkycams.Items.RemoveAt(i);
			// Keeps the same webcam chosen. With A, B and C and C (index 2) chosen, removing A
			// (index 0) makes the choice 1, still C. Removing the chosen last item moves the
			// choice back one place, and an emptied list floors it at 0.
			if (editSelected > i || editSelected >= editList.Count)
			{
				editSelected--;
			}
			if (editSelected < 0)
			{
				editSelected = 0;
			}
			formMain.camUpdate = true;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			if (nudMinutes.Value == 0 && nudSeconds.Value == 0)
			{
				MessageBox.Show("The refresh time must be longer than 0:00.", "Settings");
				return;
			}
			formMain.refreshUpdate = formMain.globalMinutes != (int)nudMinutes.Value || formMain.globalSeconds != (int)nudSeconds.Value;
			if (formMain.refreshUpdate)
			{
				formMain.globalMinutes = (int)nudMinutes.Value;
				formMain.globalSeconds = (int)nudSeconds.Value;
			}
			if (formMain.camUpdate)
			{
				formMain.camList = editList;
				formMain.globalSelectedCam = editSelected;
				if (editList.Count == 0)
				{
					formMain.globalURL = null;
				}
			}
			formMain.SaveSettings();
			formMain.FillCamsList();
			DialogResult = DialogResult.OK;
		}
	}
}
