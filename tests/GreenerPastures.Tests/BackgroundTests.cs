/*
 * Runs a live frmMain against a local picture server and checks three things: the chosen webcam's
 * picture becomes the background, choosing another webcam replaces it, and the Stop and Start menu
 * items control the timed downloads. A PNG address is refused with a message.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace GreenerPastures.Tests
{
	public class BackgroundTests
	{
		static void AssertBackground(Desktop d, int width, int height)
		{
			// The bytes are read into memory first, so the image never holds the file open. The
			// background must be a BMP of the served size.
			using (Image img = Image.FromStream(new MemoryStream(File.ReadAllBytes(d.Background))))
			{
				Assert.Equal(ImageFormat.Bmp, img.RawFormat);
				Assert.Equal(new Size(width, height), img.Size);
			}
		}

		[Fact]
		public void ChosenWebcamBecomesTheBackground()
		{
			using (Webcams w = new Webcams())
			using (Desktop d = new Desktop("[SETTINGS]\nminutes=1\nseconds=0\ncurrent_skycam=0\n\n[SKYCAMS]\nNorth¦" + w.Url + "32x24.jpg\nSouth¦" + w.Url + "16x12.bmp\nBroken¦" + w.Url + "broken.jpg\n"))
			{
				AssertBackground(d, 32, 24);
				// No copy under the picture's own name may be left beside the background.
				Assert.False(File.Exists(d.Background.Replace("CurrentBackground.bmp", "32x24.jpg")));
				ComboBox cbo = d.Get<ComboBox>("cboSkycam");
				BackgroundWorker worker = d.Get<BackgroundWorker>("backgroundWorker1");
				cbo.SelectedIndex = 1;
				// The drop-down stays disabled while the new picture downloads and is enabled
				// again when the download ends.
				Assert.False(cbo.Enabled);
				Assert.True(Desktop.Pump(() => cbo.Enabled && !worker.IsBusy));
				AssertBackground(d, 16, 12);
				Assert.False(File.Exists(d.Background.Replace("CurrentBackground.bmp", "16x12.bmp")));
				Assert.Contains("current_skycam=1", d.SettingsFile);
				cbo.SelectedIndex = 2;	// a broken picture keeps the background and frees the drop-down
				Assert.True(Desktop.Pump(() => cbo.Enabled));
				AssertBackground(d, 16, 12);
			}
		}

		[Fact]
		public void TimerRefreshesUntilStoppedAndStartRefreshesAtOnce()
		{
			using (Webcams w = new Webcams())
			using (Desktop d = new Desktop("[SETTINGS]\nminutes=0\nseconds=1\ncurrent_skycam=0\n\n[SKYCAMS]\nNorth¦" + w.Url + "8x8.jpg\n"))
			{
				BackgroundWorker worker = d.Get<BackgroundWorker>("backgroundWorker1");
				Assert.True(Desktop.Pump(() => w.Hits >= 3));
				d.Click("mnuRCStop");
				Desktop.Pump(() => false == worker.IsBusy);
				int stopped = w.Hits;
				// Waits up to 150 rounds, about three seconds, for a hit that must not come.
				Desktop.Pump(() => w.Hits > stopped, 150);
				Assert.Equal(stopped, w.Hits);
				Assert.False(d.Get<Timer>("timer1").Enabled);
				// A long interval means the only download after Start is the one Start makes at
				// once.
				d.Get<Timer>("timer1").Interval = 60000;
				d.Click("mnuRCStart");
				Assert.True(d.Get<Timer>("timer1").Enabled);
				Assert.True(Desktop.Pump(() => w.Hits == stopped + 1 && !worker.IsBusy));
				// Each reply now takes a second, so the stop and start pairs below happen
				// mid-download and together must add just one more hit.
				w.Delay = 1000;
				d.Click("mnuRCStop");
				d.Click("mnuRCStart");
				d.Click("mnuRCStop");
				d.Click("mnuRCStart");	// while the picture still downloads
				Assert.True(Desktop.Pump(() => w.Hits == stopped + 2 && !worker.IsBusy));
			}
		}

		[Fact]
		public void OtherPictureTypesAreRefused()
		{
			using (Desktop d = new Desktop("[SETTINGS]\nminutes=1\nseconds=0\ncurrent_skycam=0\n\n[SKYCAMS]\nNorth¦http://localhost/north.png\n"))
			{
				Assert.Contains("Incompatable File", d.Messages);
				Assert.False(File.Exists(d.Background));
			}
		}
	}
}
