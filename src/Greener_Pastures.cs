/*
 * Runs as a tray application that downloads an image from the selected webcam URL on a timer and
 * makes it the Windows desktop wallpaper. On load, settings.ini supplies the camera list, the
 * refresh interval and the selected index. If that file is absent, an installer-supplied file is
 * moved into place or defaults are written. Filling the combo box triggers its selection handler,
 * which saves the settings and calls RefreshSkycam. RefreshSkycam, timer1 and the Start menu item
 * all run GetImage then SetBackground on backgroundWorker1; these share downloadURL and
 * downloadFile, and the combo is re-enabled through Invoke when the work ends. A user close only
 * hides the form to the tray; the Quit and Exit menu items end the program.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Net;
namespace GreenerPastures
{
	public class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Sections are [SETTINGS] with key=value lines and [SKYCAMS] with name¦url lines, each
		/// ending at a blank line or end of file.
		/// </summary>
		public string settingsFile = System.Windows.Forms.Application.UserAppDataPath + "\\settings.ini";
		/// <summary>
		/// Replaced by the saved index in ReadSettings; FillCamsList briefly sets it to -1 so the
		/// selection handler sees a change.
		/// </summary>
		public int globalSelectedCam = -2;
		/// <summary>
		/// Holds cams structs in file order, so a combo box index is also an index into this list.
		/// </summary>
		public ArrayList camList = new ArrayList();
		string downloadURL;
		/// <summary>
		/// Written by GetImage and read by SetBackground, both on the worker thread within one
		/// DoWork run.
		/// </summary>
		string downloadFile;
		private const string APPNAME  = "Skycam Background";
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem mnuHelpRoot;
		private System.Windows.Forms.MenuItem mnuSettings;
		private System.Windows.Forms.MenuItem mnuSeperator1;
		private System.Windows.Forms.MenuItem mnuQuit;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.NotifyIcon TrayIcon;
		private System.Windows.Forms.ContextMenu rightClickMenu;
		private System.Windows.Forms.MenuItem mnuRCStart;
		private System.Windows.Forms.MenuItem mnuRCStop;
		private System.Windows.Forms.MenuItem mnuRCSeperator1;
		private System.Windows.Forms.MenuItem mnuRCSettings;
		private System.Windows.Forms.MenuItem mnuRCSeparator2;
		private System.Windows.Forms.MenuItem mnuRCQuit;
		private System.Threading.Thread setBackgroundThread;
		private string appDataPath;
		public int globalMinutes;
		public int globalSeconds;
		public string globalURL;
		public frmSettings formSettings;
		public string newName;
		private System.Windows.Forms.Label lblSkycam;
		private System.Windows.Forms.ComboBox cboSkycam;
		private System.Windows.Forms.GroupBox gbSettings;
		private System.Windows.Forms.Label lblRTDisplay;
		private System.Windows.Forms.Label lblRefreshTime;
		public string newURL;
		public bool camUpdate;
		public bool refreshUpdate;
		private System.Windows.Forms.Timer timer2;
		private System.ComponentModel.BackgroundWorker backgroundWorker1;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem mnuAbout;
		/// <summary>
		/// Set during Dispose through ExitApplication; SetBackground checks it after applying the
		/// wallpaper.
		/// </summary>
		bool exitInProgress = false;
		/// <summary>
		/// Set only when initsettings.ini is adopted, so that first start shows the window instead
		/// of staying in the tray.
		/// </summary>
		bool restoreWindow = false;
		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Runs before the components are disposed, so a worker run finishing later sees
			// exitInProgress already set.
			ExitApplication();
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				TrayIcon.Dispose();	//Mono's NotifyIcon does not join the container
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.mnuSettings = new System.Windows.Forms.MenuItem();
			this.mnuSeperator1 = new System.Windows.Forms.MenuItem();
			this.mnuQuit = new System.Windows.Forms.MenuItem();
			this.mnuHelpRoot = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.mnuAbout = new System.Windows.Forms.MenuItem();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.TrayIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.rightClickMenu = new System.Windows.Forms.ContextMenu();
			this.mnuRCStart = new System.Windows.Forms.MenuItem();
			this.mnuRCStop = new System.Windows.Forms.MenuItem();
			this.mnuRCSeperator1 = new System.Windows.Forms.MenuItem();
			this.mnuRCSettings = new System.Windows.Forms.MenuItem();
			this.mnuRCSeparator2 = new System.Windows.Forms.MenuItem();
			this.mnuRCQuit = new System.Windows.Forms.MenuItem();
			this.lblSkycam = new System.Windows.Forms.Label();
			this.cboSkycam = new System.Windows.Forms.ComboBox();
			this.gbSettings = new System.Windows.Forms.GroupBox();
			this.lblRefreshTime = new System.Windows.Forms.Label();
			this.lblRTDisplay = new System.Windows.Forms.Label();
			this.timer2 = new System.Windows.Forms.Timer(this.components);
			this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			this.gbSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.mnuHelpRoot});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mnuSettings,
																					  this.mnuSeperator1,
																					  this.mnuQuit});
			this.menuItem1.Text = "File";
			// 
			// mnuSettings
			// 
			this.mnuSettings.Index = 0;
			this.mnuSettings.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.mnuSettings.Text = "Settings";
			this.mnuSettings.Click += new System.EventHandler(this.mnuSettings_Click);
			// 
			// mnuSeperator1
			// 
			this.mnuSeperator1.Index = 1;
			this.mnuSeperator1.Text = "-";
			// 
			// mnuQuit
			// 
			this.mnuQuit.Index = 2;
			this.mnuQuit.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
			this.mnuQuit.Text = "Exit";
			this.mnuQuit.Click += new System.EventHandler(this.mnuQuit_Click);
			// 
			// mnuHelpRoot
			// 
			this.mnuHelpRoot.Index = 1;
			this.mnuHelpRoot.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.mnuHelp,
																						this.menuItem2,
																						this.mnuAbout});
			this.mnuHelpRoot.Text = "Help";
			// 
			// mnuHelp
			// 
			this.mnuHelp.Index = 0;
			this.mnuHelp.Text = "Help";
			this.mnuHelp.Click += new System.EventHandler(this.mnuHelp_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// mnuAbout
			// 
			this.mnuAbout.Index = 2;
			this.mnuAbout.Text = "About Greener Pastures";
			this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 60000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// TrayIcon
			// 
			this.TrayIcon.ContextMenu = this.rightClickMenu;
			this.TrayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("TrayIcon.Icon")));
			this.TrayIcon.Text = APPNAME;
			this.TrayIcon.Visible = true;
			this.TrayIcon.DoubleClick += new System.EventHandler(this.TrayIcon_DoubleClick);
			// 
			// rightClickMenu
			// 
			this.rightClickMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.mnuRCStart,
																						   this.mnuRCStop,
																						   this.mnuRCSeperator1,
																						   this.mnuRCSettings,
																						   this.mnuRCSeparator2,
																						   this.mnuRCQuit});
			// 
			// mnuRCStart
			// 
			this.mnuRCStart.Enabled = false;
			this.mnuRCStart.Index = 0;
			this.mnuRCStart.Text = "Start";
			this.mnuRCStart.Click += new System.EventHandler(this.mnuRCStart_Click);
			// 
			// mnuRCStop
			// 
			this.mnuRCStop.Index = 1;
			this.mnuRCStop.Text = "Stop";
			this.mnuRCStop.Click += new System.EventHandler(this.mnuRCStop_Click);
			// 
			// mnuRCSeperator1
			// 
			this.mnuRCSeperator1.Index = 2;
			this.mnuRCSeperator1.Text = "-";
			// 
			// mnuRCSettings
			// 
			this.mnuRCSettings.Index = 3;
			this.mnuRCSettings.Text = "Settings";
			this.mnuRCSettings.Click += new System.EventHandler(this.mnuRCSettings_Click);
			// 
			// mnuRCSeparator2
			// 
			this.mnuRCSeparator2.Index = 4;
			this.mnuRCSeparator2.Text = "-";
			// 
			// mnuRCQuit
			// 
			this.mnuRCQuit.Index = 5;
			this.mnuRCQuit.Text = "Quit";
			this.mnuRCQuit.Click += new System.EventHandler(this.mnuRCQuit_Click);
			// 
			// lblSkycam
			// 
			this.lblSkycam.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSkycam.Location = new System.Drawing.Point(8, 16);
			this.lblSkycam.Name = "lblSkycam";
			this.lblSkycam.Size = new System.Drawing.Size(74, 24);
			this.lblSkycam.TabIndex = 7;
			this.lblSkycam.Text = "Webcam:";
			// 
			// cboSkycam
			// 
			this.cboSkycam.Cursor = System.Windows.Forms.Cursors.Default;
			this.cboSkycam.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboSkycam.Location = new System.Drawing.Point(88, 16);
			this.cboSkycam.Name = "cboSkycam";
			this.cboSkycam.Size = new System.Drawing.Size(336, 21);
			this.cboSkycam.TabIndex = 8;
			this.cboSkycam.SelectedIndexChanged += new System.EventHandler(this.cboSkycam_SelectedIndexChanged);
			// 
			// gbSettings
			// 
			this.gbSettings.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.lblRefreshTime,
																					 this.lblRTDisplay});
			this.gbSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.gbSettings.Location = new System.Drawing.Point(8, 48);
			this.gbSettings.Name = "gbSettings";
			this.gbSettings.Size = new System.Drawing.Size(416, 49);
			this.gbSettings.TabIndex = 10;
			this.gbSettings.TabStop = false;
			this.gbSettings.Text = "Settings";
			this.gbSettings.Enter += new System.EventHandler(this.gbSettings_Enter);
			// 
			// lblRefreshTime
			// 
			this.lblRefreshTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblRefreshTime.Location = new System.Drawing.Point(105, 22);
			this.lblRefreshTime.Name = "lblRefreshTime";
			this.lblRefreshTime.Size = new System.Drawing.Size(64, 16);
			this.lblRefreshTime.TabIndex = 1;
			// 
			// lblRTDisplay
			// 
			this.lblRTDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblRTDisplay.Location = new System.Drawing.Point(16, 22);
			this.lblRTDisplay.Name = "lblRTDisplay";
			this.lblRTDisplay.Size = new System.Drawing.Size(80, 16);
			this.lblRTDisplay.TabIndex = 0;
			this.lblRTDisplay.Text = "Refresh Time:";
			// 
			// timer2
			// 
			this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
			// 
			// backgroundWorker1
			// 
			this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(432, 105);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gbSettings,
																		  this.cboSkycam,
																		  this.lblSkycam});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "frmMain";
			this.ShowInTaskbar = false;
			this.Text = "Opulence Greener Pastures";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Resize += new System.EventHandler(this.frmMain_Resize);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.gbSettings.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// The form is created minimized, and its Resize handler hides it, so the program
			// starts with only the tray icon visible.
			Application.Run(new frmMain());
		}

		/// <summary>
		/// ReadSettings must run before FillCamsList, because the list and the selected index both
		/// come from the file.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			appDataPath = Application.UserAppDataPath;
			ReadSettings();
			FillCamsList();
			if (restoreWindow)
			{
				WindowState = FormWindowState.Normal;
			}
		}

		private void frmMain_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Only a user close is cancelled; Application.Exit from the Quit items and system
			// shutdowns pass through.
			if (e.CloseReason == CloseReason.UserClosing)
			{
				TrayIcon.ShowBalloonTip(500, "Greener Pastures is still running.", "Greener Pastures will continue working in the background.  Right click on the tray-icon and select Quit to exit the application.", ToolTipIcon.Info);
				e.Cancel = true;
				WindowState = FormWindowState.Minimized;
			}
		}

		/// <summary>
		/// Hiding on minimize keeps the window off screen; a double-click on the tray icon shows it
		/// again.
		/// </summary>
		private void frmMain_Resize(object sender, System.EventArgs e)
		{
			if (FormWindowState.Minimized == WindowState)
			{
				Hide();
			}
		}

		private void mnuQuit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void ExitApplication()
		{
			exitInProgress = true;
		}

		/// <summary>
		/// Takes the extension as the text after the last dot of the downloaded path, so
		/// "…\view.jpg" gives "jpg". The match is case-sensitive, so "JPG" reaches the
		/// unsupported-file message. Every accepted format ends up as CurrentBackground.bmp in app
		/// data.
		/// </summary>
		private void SetBackground()
		{
			string checkFile = downloadFile;
			string ext = null;
			try
			{
				string[] sp = checkFile.Split('.');
				ext = sp[sp.Length-1];
				
			}
			catch
			{
				MessageBox.Show("Invalid URL");
			}
			// When the download failed no file exists, and the method returns with the previous
			// wallpaper left in place.
			if (File.Exists(checkFile))
			{
				if ( ext.CompareTo("bmp") == 0)
				{
					string fullPath = appDataPath + "\\CurrentBackground.bmp"; //Get full path to image
					File.Copy(checkFile, fullPath, true);
					File.Delete(checkFile);
					
					WinAPI.SystemParametersInfo(20, 0, fullPath, 3);	//Set background
				}
				else if ( ext.CompareTo("jpg") == 0 ||  ext.CompareTo("gif") == 0 ||  ext.CompareTo("tif") == 0 )
				{
					
					// Image.FromFile holds the file open until Dispose, so the image is disposed
					// before the source file is deleted.
					Image img = Image.FromFile(checkFile);
					string fullPath = appDataPath + "\\CurrentBackground.bmp"; //Get full path to image
					img.Save(fullPath, System.Drawing.Imaging.ImageFormat.Bmp);
					img.Dispose();
					img = null;
					File.Delete(checkFile);
					WinAPI.SystemParametersInfo(20, 0, fullPath, 3);	//Set background
				}
				else
				{
					MessageBox.Show("That is not a supported file.  Please try again.");
				}
			}
			else
			{
				return;
			}
			if (!exitInProgress)
			{
				GetSystemTime();
			}
			
		}

		private void GetImage()
		{
			if (globalURL.Length > 0)	//Make sure we're not setting an empty background
			{
				downloadURL = globalURL;
				string[] sp = downloadURL.Split('.');
				string ext = sp[sp.Length-1];
				if(ext.CompareTo("jpg") == 0 || ext.CompareTo("bmp") == 0 || ext.CompareTo("gif") == 0 || ext.CompareTo("tif") == 0)
				{
					
					sp = downloadURL.Split('/');
					string filename = sp[sp.Length-1];
					downloadFile = appDataPath + "\\" + filename;//Make download path in AppData
            
					System.Net.WebClient wc = new WebClient();
					try
					{
						wc.DownloadFile(downloadURL, downloadFile);		// Send download
					}
					catch
					{
					
					}
					wc.Dispose();
					wc = null;
					sp = null;
				}
				else
					MessageBox.Show("Incompatable File");
			}
		}

		/// <summary>
		/// Fires every getInterval() milliseconds once ReadSettings or SaveSettings has set the
		/// interval.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			RefreshSkycam();
		}

		private void TrayIcon_DoubleClick(object sender, System.EventArgs e)
		{
			this.Show();
			if (!this.ShowInTaskbar)
			{
				this.ShowInTaskbar = true;
			}
			WindowState = FormWindowState.Normal;
		}

		private void mnuRCQuit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void ThreadRun()
		{
			setBackgroundThread.Abort();
		}

		/// <summary>
		/// Stop only disables timer1; a worker run already in progress still completes.
		/// </summary>
		private void mnuRCStop_Click(object sender, System.EventArgs e)
		{
			mnuRCStop.Enabled = false;
			mnuRCStart.Enabled = true;
			timer1.Enabled = false;
		}

		/// <summary>
		/// Start also refreshes at once instead of waiting a full interval.
		/// </summary>
		private void mnuRCStart_Click(object sender, System.EventArgs e)
		{
			mnuRCStart.Enabled = false;
			mnuRCStop.Enabled = true;
			timer1.Enabled = true;
			RefreshSkycam();
		}

		/// <summary>
		/// The dialog gets this form as formMain and is shown modally, so this form waits until it
		/// closes.
		/// </summary>
		private void mnuSettings_Click(object sender, System.EventArgs e)
		{
			formSettings = new frmSettings();
			formSettings.formMain = this;
			formSettings.ShowDialog(this);
		}

		private void mnuRCSettings_Click(object sender, System.EventArgs e)
		{
			formSettings = new frmSettings();
			formSettings.formMain = this;
			formSettings.ShowDialog(this);
		}

		/// <summary>
		/// Keys other than minutes, seconds and current_skycam are ignored. A non-numeric value
		/// makes Convert.ToInt32 throw.
		/// </summary>
		private void ReadSettings()
		{
			if (File.Exists(settingsFile))
			{
				camList.Clear();	//Mono raises Load again when the tray shows the window
				StreamReader sr = new StreamReader(settingsFile);
				string Line;
				while ((Line = sr.ReadLine()) != null)
				{
					if (Line.CompareTo("[SKYCAMS]") == 0)
					{
						while((Line = sr.ReadLine()) != "" && Line != null)
						{
							cams c;
							string[] str;
							str = Line.Split('¦');
							// A camera line must split into exactly a name and a URL, so a URL
							// containing ¦ counts as corrupt.
							if (str.Length == 2)
							{
								c.name = str[0];
								c.url = str[1];
								camList.Add(c);
							}
							else
							{
								MessageBox.Show("Settings file corrupt");
								Application.Exit();
							}
						}
					}
					else if (Line.CompareTo("[SETTINGS]") == 0)
					{
						while((Line = sr.ReadLine()) != "" && Line != null)
						{
							string[] str;
							str = Line.Split('=');
							if (str[0].CompareTo("minutes") == 0)
								globalMinutes = Convert.ToInt32(str[1]);
							else if (str[0].CompareTo("seconds") == 0)
								globalSeconds = Convert.ToInt32(str[1]);
							else if (str[0].CompareTo("current_skycam") == 0)
								globalSelectedCam = Convert.ToInt32(str[1]);
						}
					}
				}
				sr.Close();
				sr = null;
			}
			else	//File not found, see if special installer has initsettings.ini 
			{
				// The moved file becomes settings.ini, and the recursive call then takes the
				// branch that reads it.
				string initSettingsFile = Application.StartupPath + "\\initsettings.ini";
				if (File.Exists(initSettingsFile))
				{
					restoreWindow = true;
					File.Move(initSettingsFile, settingsFile);
					ReadSettings();

				}
				else	//Create new one
				{
					// Defaults are one minute, camera 0 and an empty camera list.
					StreamWriter sw = new StreamWriter(settingsFile);
					sw.WriteLine("[SETTINGS]");
					sw.WriteLine("minutes=1");
					sw.WriteLine("seconds=0");
					sw.WriteLine("current_skycam=0");
					sw.WriteLine("");
					sw.WriteLine("[SKYCAMS]");
					sw.Close();
					sw = null;
					globalMinutes = 1;
					globalSeconds = 0;
					globalSelectedCam = 0;
				}
			}
			// For example, 1 minute 0 seconds gives 60000 ms. Minutes and seconds must not both be
			// zero, because a Timer interval must be positive.
			timer1.Interval = (int)getInterval();
		}

		public void FillCamsList()
		{
			cboSkycam.Items.Clear();
			foreach(cams cam in camList)
			{
				cboSkycam.Items.Add(cam.name);
			}
			// With an empty list no index is set, so globalURL stays unset and RefreshSkycam
			// starts no work.
			if (cboSkycam.Items.Count > 0)
			{
				int newSelected = globalSelectedCam;//Trick the _Change event into thinking the selected index changed so we can set the URL
				globalSelectedCam = -1;
				this.cboSkycam.SelectedIndex = newSelected;
			}
		}

		/// <summary>
		/// The combo stays disabled until EnableDropDown(true) runs at the end of the worker, which
		/// blocks a second change mid-download.
		/// </summary>
		private void cboSkycam_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (globalSelectedCam != cboSkycam.SelectedIndex)
			{
				cboSkycam.Enabled = false;
				globalSelectedCam = cboSkycam.SelectedIndex;
				SaveSettings();
				cams c = (cams)camList[globalSelectedCam];
				globalURL = c.url;
				RefreshSkycam();
			}
		}

		/// <summary>
		/// Rewrites the file only if it already exists; the layout matches what ReadSettings
		/// parses.
		/// </summary>
		public void SaveSettings()
		{
			if (File.Exists(settingsFile))
			{
				File.Delete(settingsFile);
				StreamWriter sw = new StreamWriter(settingsFile);
				sw.WriteLine("[SETTINGS]");
				sw.WriteLine("minutes=" + globalMinutes);
				sw.WriteLine("seconds=" + globalSeconds);
				sw.WriteLine("current_skycam=" + globalSelectedCam);
				sw.WriteLine("");
				sw.WriteLine("[SKYCAMS]");
				foreach(cams cam in camList)
				{
					sw.WriteLine(cam.name + "¦" + cam.url);
				}
				sw.Close();
				sw = null;
                timer1.Interval = (int)getInterval();
				// For example, 2 minutes 5 seconds shows as "2:05".
				string strSecs = globalSeconds < 10 ? "0" + globalSeconds.ToString() : globalSeconds.ToString();
				lblRefreshTime.Text = globalMinutes + ":" + strSecs;
			}
		}

		/// <summary>
		/// The worker starts only when a URL is set and the worker is idle, so a tick during a
		/// running download is dropped.
		/// </summary>
		private void RefreshSkycam()
		{
			if (setBackgroundThread != null && setBackgroundThread.ThreadState != System.Threading.ThreadState.Aborted)
			{
				System.Threading.Thread.Sleep(0);
			}
			if(globalURL != null && globalURL.CompareTo("") != 0 && !backgroundWorker1.IsBusy)
			{
				backgroundWorker1.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Builds a 12-hour string, so 15:07:09 becomes "3:07:09 PM". Minutes and seconds are
		/// padded to two digits.
		/// </summary>
		private string GetSystemTime()
		{
			string time;
			int hours, minutes, seconds;
			bool PM;
			hours = DateTime.Now.Hour;
			minutes = DateTime.Now.Minute;
			seconds = DateTime.Now.Second;
			if (hours > 12)
			{
				hours = hours - 12;
				PM = true;
			}			
			else
			{
				PM = false;
			}
			time = hours.ToString();
			time = time + ":" + (minutes < 10 ? "0" + minutes.ToString() : minutes.ToString());
			time = time + ":" + (seconds < 10 ? "0" + seconds.ToString() : seconds.ToString());
			if (PM)
			{
				time+= " PM";
			}
			else
			{
				time +=  " AM";
			}
			return time;
		}

		/// <summary>
		/// For example, 2 minutes 30 seconds gives 120000 + 30000 = 150000 ms.
		/// </summary>
		public long getInterval()
		{
			long result;
			result = globalMinutes * 1000 * 60;
			result+= globalSeconds * 1000;
			return result;
		}

		/// <summary>
		/// Acts once: it turns itself off, then re-enables the combo box.
		/// </summary>
		private void timer2_Tick(object sender, System.EventArgs e)
		{
			timer2.Enabled = false;
			cboSkycam.Enabled = true;
		}

		/// <summary>
		/// The finally block re-enables the combo box even when GetImage or SetBackground throws.
		/// </summary>
		private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			try
			{
				GetImage();
				SetBackground();
			}
			finally
			{
				EnableDropDown(true);
			}
		}
		delegate void SetCboCallback(bool enabled);
		/// <summary>
		/// DoWork runs off the UI thread, so the call is re-posted through Invoke to touch the
		/// control on the thread that owns it.
		/// </summary>
		private void EnableDropDown(bool enabled)
		{
			if (cboSkycam.InvokeRequired)
			{
				SetCboCallback d = new SetCboCallback(EnableDropDown);
				
				this.Invoke(d, new object[]{enabled});
			}
			else
			{
				cboSkycam.Enabled = enabled;
			}
		}

		private void gbSettings_Enter(object sender, System.EventArgs e)
		{
		}

		private void mnuHelp_Click(object sender, System.EventArgs e)
		{
			// Both the text file next to the executable and the fixed Notepad path must exist, or
			// only an error box appears.
			string helpFile = Application.StartupPath + "\\GPHelp.txt";
			string appFile = "c:\\windows\\notepad.exe";

			if(File.Exists(helpFile) && File.Exists(appFile)){
				System.Diagnostics.Process p = new System.Diagnostics.Process();
				p.StartInfo.FileName = appFile;
				p.StartInfo.Arguments = helpFile;            
				p.Start();
				return;
			}
			else {
				MessageBox.Show("Help file missing!", "Help", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			frmAbout f = new frmAbout();
			f.Show();
		}
	}

	/// <summary>
	/// A P/Invoke binding to user32 SystemParametersInfo; SetBackground uses it to apply the saved
	/// bitmap path.
	/// </summary>
	public class WinAPI
	{
		[System.Runtime.InteropServices.DllImport("user32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern int SystemParametersInfo (int uAction, int uParam, string lpvParam, int fuWinIni);
	}

	/// <summary>
	/// One webcam entry: the name is shown in the combo box and the url is downloaded. It is a
	/// value type, so the ArrayList holds boxed copies.
	/// </summary>
	public struct cams
	{
		public string url;
		public string name;
	}
}
