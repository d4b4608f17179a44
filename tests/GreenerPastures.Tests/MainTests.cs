/*
 * Starts frmMain with different settings files and checks five cases: the defaults written on
 * first start, how a settings file fills the drop-down and timer, the installer's settings file,
 * showing and closing the window, and a corrupt webcam line.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace GreenerPastures.Tests
{
	public class MainTests
	{
		[Fact]
		public void FirstStartWritesDefaultSettingsAndHidesInTray()
		{
			using (Desktop d = new Desktop(null))
			{
				// Carriage returns are dropped, so the check holds whatever line ending the file
				// uses.
				Assert.Equal("[SETTINGS]\nminutes=1\nseconds=0\ncurrent_skycam=0\n\n[SKYCAMS]\n", d.SettingsFile.Replace("\r", ""));
				Assert.Equal(60000, d.Get<Timer>("timer1").Interval);
				Assert.False(d.Main.Visible);
				Assert.True(d.Get<NotifyIcon>("TrayIcon").Visible);
			}
		}

		[Fact]
		public void SettingsFileFillsDropDown()
		{
			using (Webcams w = new Webcams())
			using (Desktop d = new Desktop("[SETTINGS]\nminutes=2\nseconds=5\ncurrent_skycam=1\n\n[SKYCAMS]\nNorth¦" + w.Url + "8x8.jpg\nSouth¦" + w.Url + "9x9.bmp\n"))
			{
				ComboBox cbo = d.Get<ComboBox>("cboSkycam");
				Assert.Equal(new object[] { "North", "South" }, cbo.Items.Cast<object>());
				Assert.Equal(1, cbo.SelectedIndex);
				Assert.Equal("2:05", d.Get<Label>("lblRefreshTime").Text);
				// 2 minutes 5 seconds is 2×60000 + 5×1000 = 125000 ms.
				Assert.Equal(125000, d.Get<Timer>("timer1").Interval);
			}
		}

		[Fact]
		public void InstallersSettingsAreMovedIntoPlaceAndOpenTheWindow()
		{
			// Written to the program's own folder, not the per-test folder; it must be gone from
			// there once frmMain starts.
			string init = Application.StartupPath + "\\initsettings.ini";
			File.WriteAllText(init, "[SETTINGS]\nminutes=3\nseconds=0\ncurrent_skycam=0\n\n[SKYCAMS]\n");
			using (Desktop d = new Desktop(null))
			{
				Assert.False(File.Exists(init));
				Assert.Contains("minutes=3", d.SettingsFile);
				Assert.Equal(FormWindowState.Normal, d.Main.WindowState);
			}
		}

		[Fact]
		public void DoubleClickShowsTheWindowAndClosingKeepsTheProgram()
		{
			using (Webcams w = new Webcams())
			using (Desktop d = new Desktop("[SETTINGS]\nminutes=1\nseconds=0\ncurrent_skycam=0\n\n[SKYCAMS]\nNorth¦" + w.Url + "8x8.jpg\n"))
			{
				typeof(frmMain).GetMethod("TrayIcon_DoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(d.Main, new object[] { null, null });
				Assert.True(Desktop.Pump(() => d.Main.Visible && d.Get<ComboBox>("cboSkycam").Enabled));
				Assert.Equal(FormWindowState.Normal, d.Main.WindowState);
				Assert.Single(d.Get<ComboBox>("cboSkycam").Items);
				bool kept = false;
				// kept records the Cancel value this handler sees. The close must be refused and
				// the form left undisposed.
				d.Main.FormClosing += (s, e) => kept = e.Cancel;
				d.Main.Close();
				Assert.True(kept);
				Assert.False(d.Main.IsDisposed);
			}
		}

		[Fact]
		public void BrokenWebcamLineSaysSettingsFileCorrupt()
		{
			// A webcam line without the ¦ separator, and no [SETTINGS] section at all.
			using (Desktop d = new Desktop("[SKYCAMS]\nNorth without a URL\n"))
			{
				Assert.Contains("Settings file corrupt", d.Messages);
				Assert.True(d.Main.IsDisposed);
			}
		}
	}
}
