/*
 * Tests playing with Enter or the Play button and copying to the clipboard, including a missing
 * file and a cancelled download.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Recording.Action.DragItems;
using PELDEBEX.Library.FormLibrary;
using Xunit;

namespace PELDEBEX.Tests
{
	public class PlayCopyTests
	{
		[Fact]
		public void EnterPlaysAndAnUnreadableRecordingShowsOpenFailed()
		{
			using (var host = new Host())
			{
				string caption = null;
				Host.OnModal<frmMessageBox>(f => { caption = f.Text; f.Close(); });
				// Recording 5's file was never written, so Enter ends in the Open failed box.
				host.Select(5);
				host.Key(Keys.Enter);
				Assert.Equal("Open failed", caption);
			}
		}

		[Fact]
		public void CancelOnTheProgressFormStopsPlay()
		{
			using (var host = new Host())
			{
				// Slowed chunks keep the download running until Cancel is clicked on the progress
				// form; the later wait lets any late failure box appear.
				host.Server.ChunkDelayMs = 100;
				bool shown = false, failed = false;
				Host.OnModal<frmMessageBox>(f => { failed = true; f.Close(); });
				Host.OnModal<frmProgress>(f => { shown = true; ((Button)f.Controls["m_btnCancel"]).PerformClick(); });
				host.Select(2);
				host.Click("&Play");
				Assert.True(shown);
				Assert.Null(host.Panel.TreeList.FindArgs(Host.Id(2)).BinaryFilePath);
				Host.Pump(() => false, 200);
				Assert.False(failed);
			}
		}

		[Fact]
		public void CopyPutsTheDownloadedRecordingsOnTheClipboard()
		{
			using (var host = new Host())
			{
				host.Select(1, 2);
				host.Click("&Copy");
				var item = (RecordingDragItem)Clipboard.GetDataObject().GetData(typeof(RecordingDragItem));
				Assert.Equal(new[] { Host.Id(1), Host.Id(2) }, item.Items.Select(i => i.UID));
				// Each copied item points at a downloaded file that exists.
				Assert.All(item.Items, i => Assert.True(File.Exists(i.BinaryFilePath)));
			}
		}
	}
}
