/*
 * Tests deleting, marking read or unread, and removal announced by another module, each on a fresh
 * Host. Each test acts through captions or keys. It then compares the listed rows, the unread
 * count, the server's data and the actions the viewer recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Recording;
using Xunit;

namespace PELDEBEX.Tests
{
	public class DeleteMarkTests
	{
		private static int OnServer(Host host)
		{
			// Counts what the server returns for the signed-in user; with Host's data this starts
			// at five, the unknown recording included.
			return host.Server.ReadAll(Client.Global.Global.LoginUserId, DateTime.MinValue).Count;
		}

		[Fact]
		public void DeleteAsksFirstAndRemovesTheRowsForGood()
		{
			using (var host = new Host())
			{
				// Row 2 gets the focus and row 1 joins the selection.
				host.Select(2, 1);
				// The first prompt is answered No, so all four rows stay.
				Host.OnModal<frmMessageBox>(f => ((Button)f.Controls.Find("m_btnNo", true)[0]).PerformClick());
				host.Click("&Delete");
				Assert.Equal(4, host.Subjects().Count);

				string question = null;
				Host.OnModal<frmMessageBox>(f => { question = f.Message; ((Button)f.Controls.Find("m_btnYes", true)[0]).PerformClick(); });
				host.Click("&Delete");
				Assert.Equal("Delete the 2 selected recordings?", question);
				Assert.Equal(new[] { "Rec 4", "Rec 5" }, host.Subjects());
				// Recording 3 is unread but unknown and not listed, and it alone keeps the count
				// at 1; the server holds three.
				Assert.Equal(1, host.Unread);
				Assert.Equal(3, OnServer(host));
				Assert.NotEmpty(host.Got("Reset"));
			}
		}

		[Fact]
		public void DeleteKeyNeedsThePermissionAndAsksNothingBelowTheThreshold()
		{
			// Gives the second user, who lacks the delete permission, a read state, so that user's
			// list shows only recording 1.
			string bobs = "<state user='" + Host.Id(92) + "' recording='" + Host.Id(1) + "' direction='Incoming' known='true' read='true' timestamp='2026-12-01T09:00:00Z'/>";
			using (var host = new Host("bob", extra: bobs))
			{
				host.Select(1);
				host.Key(Keys.Delete);
				Assert.Single(host.Subjects());
			}
			using (var host = new Host())
			{
				bool asked = false;
				// A single selected row goes without a prompt, unlike the two rows above; this
				// timer never fires and is disposed with the host.
				Host.OnModal<frmMessageBox>(f => { asked = true; f.Close(); });
				host.Select(1);
				host.Key(Keys.Delete);
				Assert.False(asked);
				Assert.Equal(3, host.Subjects().Count);
				Assert.Equal(4, OnServer(host));
			}
		}

		[Fact]
		public void MarkAsReadAndUnreadStoresTheStateAndAnnouncesIt()
		{
			using (var host = new Host())
			{
				ItemUpdatedEventArgs<NewRecordingEventArgs> updated = null;
				ModuleEventHandler handler = (k, s, e) => { updated = (ItemUpdatedEventArgs<NewRecordingEventArgs>)e; return null; };
				ModuleInfoCollection.DefaultModule.AddSupportedEvent("Default.EventKeys.ItemUpdated", handler);
				try
				{
					host.Select(2);
					host.Click("Mark as &Read");
					Assert.True(host.Server.ItemNewDB.Read(Client.Global.Global.LoginUserId, ItemType.Recording, new Guid(Host.Id(2))).IsRead);
					Assert.Equal(ItemUpdatedType.ReadUnread, updated.Type);
					Assert.Equal(1, host.Unread);

					host.Select(1);
					// Focus leaves and returns before the check; row 2 is read now, so Mark as
					// Read is off.
					host.Select(2);
					Assert.False(host.Item("Mark as &Read").Enabled);
					host.Click("Mark as &Unread");
					Assert.False(host.Panel.TreeList.FindArgs(Host.Id(2)).IsRead);
					Assert.False(host.Server.ItemNewDB.Read(Client.Global.Global.LoginUserId, ItemType.Recording, new Guid(Host.Id(2))).IsRead);
					Assert.Equal(2, host.Unread);
				}
				finally
				{
					ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Default.EventKeys.ItemUpdated", handler);
				}
			}
		}

		[Fact]
		public void RecordingRemovedElsewhereGoesWithItsFile()
		{
			using (var host = new Host())
			{
				string file = Path.Combine(host.Dir, "local.wav");
				File.WriteAllText(file, "x");
				// A local file is attached to row 1 so that its deletion can be seen.
				host.Panel.TreeList.FindArgs(Host.Id(1)).BinaryFilePath = file;
				var args = new NewRecordingEventArgs(new Recording { Id = new Guid(Host.Id(1)) }, ItemDirection.Incoming, true, true, DateTime.UtcNow);
				// The arguments carry only the recording's Id. That is enough for the row and its
				// file to go, and for the server to end one below the five written.
				ModuleInfoCollection.DefaultModule.RaiseEvent("Recording.Action.EventKeys.RemoveRecording", null, args);
				Assert.False(File.Exists(file));
				Assert.Null(host.Panel.TreeList.FindArgs(Host.Id(1)));
				Assert.Equal(3, host.Subjects().Count);
				Assert.Equal(4, OnServer(host));
				Assert.NotEmpty(host.Got("Reset"));
			}
		}
	}
}
