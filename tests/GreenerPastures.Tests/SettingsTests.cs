/*
 * Works the settings dialog through its controls and checks what reaches frmMain and the settings
 * file. Added webcams and a new refresh time are saved and shown, and removing a webcam before the
 * chosen one keeps that choice. Cancel leaves everything as it was, and empty input is refused
 * with messages.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GreenerPastures.Tests
{
	public class SettingsTests
	{
		/// <summary>
		/// Fills the name and URL boxes and presses Add, as a user would.
		/// </summary>
		static void Add(frmSettings s, string name, string url)
		{
			Desktop.Control<TextBox>(s, "txtName").Text = name;
			Desktop.Control<TextBox>(s, "txtURL").Text = url;
			Desktop.Control<Button>(s, "btnAdd").PerformClick();
		}

		[Fact]
		public void AddedWebcamAndRefreshTimeAreSavedAndListed()
		{
			using (Webcams w = new Webcams())
			using (Desktop d = new Desktop(null))
			{
				d.Settings(s =>
				{
					Add(s, "North", w.Url + "8x8.jpg");
					Add(s, "South", w.Url + "9x9.bmp");
					Desktop.Control<NumericUpDown>(s, "nudMinutes").Value = 0;
					Desktop.Control<NumericUpDown>(s, "nudSeconds").Value = 30;
					Desktop.Control<Button>(s, "btnOK").PerformClick();
				});
				Assert.Equal("[SETTINGS]\nminutes=0\nseconds=30\ncurrent_skycam=0\n\n[SKYCAMS]\nNorth¦" + w.Url + "8x8.jpg\nSouth¦" + w.Url + "9x9.bmp\n", d.SettingsFile.Replace("\r", ""));
				Assert.Equal(new object[] { "North", "South" }, d.Get<ComboBox>("cboSkycam").Items.Cast<object>());
				Assert.Equal("0:30", d.Get<Label>("lblRefreshTime").Text);
				// The first added webcam is the current one (current_skycam=0), so its picture is
				// fetched into the background.
				Assert.True(Desktop.Pump(() => File.Exists(d.Background)));
			}
		}

		[Fact]
		public void RemovingAWebcamKeepsTheChosenOne()
		{
			using (Webcams w = new Webcams())
			using (Desktop d = new Desktop("[SETTINGS]\nminutes=1\nseconds=0\ncurrent_skycam=2\n\n[SKYCAMS]\nA¦" + w.Url + "1x1.jpg\nB¦" + w.Url + "2x2.jpg\nC¦" + w.Url + "3x3.jpg\n"))
			{
				d.Settings(s =>
				{
					Desktop.Control<ListBox>(s, "lstSkycams").SelectedIndex = 0;
					Desktop.Control<Button>(s, "btnRemove").PerformClick();
					Desktop.Control<Button>(s, "btnOK").PerformClick();
				});
				Assert.DoesNotContain("A¦", d.SettingsFile);
				// C was index 2; with A gone it is index 1.
				Assert.Contains("current_skycam=1", d.SettingsFile);
				Assert.Equal("C", d.Get<ComboBox>("cboSkycam").Text);
			}
		}

		[Fact]
		public void CancelChangesNothing()
		{
			using (Desktop d = new Desktop(null))
			{
				string before = d.SettingsFile;
				d.Settings(s =>
				{
					// This URL is never fetched, because the dialog is cancelled before anything
					// is committed.
					Add(s, "North", "http://localhost/north.jpg");
					Desktop.Control<NumericUpDown>(s, "nudMinutes").Value = 5;
					Desktop.Control<Button>(s, "btnCancel").PerformClick();
				});
				// The additions went only to the dialog's working list, so the file, camList and
				// minutes are all unchanged.
				Assert.Equal(before, d.SettingsFile);
				Assert.Empty(d.Main.camList);
				Assert.Equal(1, d.Main.globalMinutes);
			}
		}

		[Fact]
		public void RefusesNoRefreshTimeAndAWebcamWithoutURL()
		{
			using (Desktop d = new Desktop(null))
			{
				d.Settings(s =>
				{
					Add(s, "North", "");
					Assert.Empty(Desktop.Control<ListBox>(s, "lstSkycams").Items);
					// Seconds stay at their default of 0, so the time is 0:00.
					Desktop.Control<NumericUpDown>(s, "nudMinutes").Value = 0;
					Desktop.Control<Button>(s, "btnOK").PerformClick();
					// A refused OK leaves the dialog open, hence the Cancel that follows.
					Assert.True(s.Visible);
					Desktop.Control<Button>(s, "btnCancel").PerformClick();
				});
				Assert.Equal(new[] { "Please enter both a name and a URL for the webcam.", "The refresh time must be longer than 0:00." }, d.Messages);
				Assert.Equal(60000, d.Get<Timer>("timer1").Interval);
			}
		}
	}
}
