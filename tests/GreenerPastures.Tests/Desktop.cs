/*
 * Drives frmMain and serves its pictures for the tests. The tests run one at a time because each
 * Desktop changes a process-wide environment variable and scans the application's open forms.
 * Tests read private fields by name, click menu items, and pump events until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GreenerPastures.Tests
{
	// Runs frmMain as Main does (new frmMain(), shown), each time with an application data folder of its own,
	// and answers every message box it shows, keeping its text.
	public class Desktop : IDisposable
	{
		public frmMain Main;
		public List<string> Messages = new List<string>();
		System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
		/// <summary>
		/// A fresh folder for each Desktop, deleted again in Dispose.
		/// </summary>
		string home = Path.Combine(Path.GetTempPath(), "gp-" + Guid.NewGuid().ToString("N"));

		public Desktop(string settings)
		{
			// Must be set before UserAppDataPath is first read, so the settings path resolves
			// under home wherever that path is built from XDG_CONFIG_HOME.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
			if (settings != null)
			{
				File.WriteAllText(Application.UserAppDataPath + "\\settings.ini", settings);
			}
			answer.Interval = 50;
			// The list is copied first because closing a form changes OpenForms while it is being
			// walked.
			answer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
				{
					if (f.GetType().Name == "MessageBoxForm")
					{
						Messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
						f.Close();
					}
				}
			};
			// Started before frmMain exists, so boxes shown while it loads are answered too.
			answer.Start();
			Main = new frmMain();
			try
			{
				Main.Show();
			}
			catch (ObjectDisposedException)	// a corrupt settings file ends the program while it loads
			{
			}
			// Ready once the form has ended itself, or once the drop-down is enabled with no
			// download running.
			Assert.True(Pump(() => Main.IsDisposed || Get<ComboBox>("cboSkycam").Enabled && !Get<System.ComponentModel.BackgroundWorker>("backgroundWorker1").IsBusy));
		}

		public string SettingsFile { get { return File.ReadAllText(Main.settingsFile); } }
		public string Background { get { return Main.settingsFile.Replace("settings.ini", "CurrentBackground.bmp"); } }

		public T Get<T>(string name)
		{
			// A wrong name makes GetField return null, which throws a NullReferenceException here.
			return (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main);
		}

		public void Click(string menu)
		{
			Get<MenuItem>(menu).PerformClick();
		}

		// Opens the settings dialog from File > Settings and works it while it is shown.
		public void Settings(Action<frmSettings> work)
		{
			bool done = false;
			Exception failure = null;
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
			t.Interval = 50;
			t.Tick += delegate
			{
				if (!done && Main.formSettings != null && Main.formSettings.Visible)
				{
					done = true;
					try
					{
						work(Main.formSettings);
					}
					catch (Exception e)
					{
						failure = e;
						Main.formSettings.Close();
					}
				}
			};
			t.Start();
			Click("mnuSettings");
			t.Dispose();
			Assert.True(done);
			if (failure != null)
			{
				throw failure;
			}
		}

		public static T Control<T>(Form f, string name) where T : Control
		{
			return (T)f.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Each round handles pending events, then sleeps 20 ms, so the default 500 rounds wait
		/// about ten seconds. The result is the condition checked once more after the last round.
		/// </summary>
		public static bool Pump(Func<bool> until, int tries = 500)
		{
			for (int i = 0; i < tries && !until(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return until();
		}

		public void Dispose()
		{
			// Lets any download finish before the folder it writes into is deleted.
			Pump(() => !Get<System.ComponentModel.BackgroundWorker>("backgroundWorker1").IsBusy);
			answer.Dispose();
			Main.Dispose();
			Directory.Delete(home, true);
		}
	}

	// Serves webcam pictures on 127.0.0.1: /<name>.<ext> is a picture of the size the name gives (e.g. /320x200.jpg),
	// after Delay milliseconds; any other name (e.g. /broken.jpg) is served empty, as a broken picture.
	public class Webcams : IDisposable
	{
		HttpListener listener = new HttpListener();
		public string Url;
		public int Hits;
		public int Delay;

		public Webcams()
		{
			// Port 0 has the system pick a free port, which is released again so HttpListener can
			// bind it.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
			free.Stop();
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = listener.GetContext(); } catch { return; }
				// '320x200.jpg' splits into 320, 200 and jpg. 'broken.jpg' gives only two parts
				// and gets an empty reply. Any extension but jpg is served as BMP.
				string[] name = c.Request.Url.AbsolutePath.Trim('/').Split('.', 'x');
				Thread.Sleep(Delay);
				if (name.Length == 3)
				using (Bitmap b = new Bitmap(int.Parse(name[0]), int.Parse(name[1])))
				using (MemoryStream m = new MemoryStream())
				{
					b.Save(m, name[2] == "jpg" ? ImageFormat.Jpeg : ImageFormat.Bmp);
					c.Response.OutputStream.Write(m.ToArray(), 0, (int)m.Length);
				}
				c.Response.Close();
				// Counted only after the reply closes, and atomically because the tests read Hits
				// from their own thread.
				Interlocked.Increment(ref Hits);
			}
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
