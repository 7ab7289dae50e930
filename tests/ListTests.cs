/*
 * Tests the loaded list, its commands, the viewer actions and the unread count, each on a fresh
 * Host.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Client.Framework.Recording.Viewer.EventArgs;
using PELDEBEX.Library.FormLibrary;
using Xunit;

namespace PELDEBEX.Tests
{
	public class ListTests
	{
		[Fact]
		public void ListShowsTheUsersKnownRecordingsNewestFirst()
		{
			using (var host = new Host())
			{
				// Unknown recording 3 is left out, and row 1's 125 seconds show as 2:05.
				Assert.Equal(new[] { "Rec 2", "Rec 1", "Rec 4", "Rec 5" }, host.Subjects());
				var row = host.Panel.TreeList.VisibleNodes[1].Row;
				Assert.Equal("2:05", row["Duration"]);
				Assert.Equal(new DateTime(2026, 12, 1, 9, 0, 0, DateTimeKind.Utc).ToLocalTime(), row["StartTime"]);
				Assert.Equal(new[] { "&Known", "&Play", "&Copy", "&Delete" }, host.Panel.Controls.OfType<ToolStrip>().Single().Items.OfType<ToolStripButton>().Where(i => i.Available).Select(i => i.Text));
				var menu = host.Panel.TreeList.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().ToDictionary(i => i.Text);
				Assert.False(menu["C&omment"].Available);
				// Row 2 starts focused and unread, so Play and Mark as Read are on and Mark as
				// Unread is off.
				Assert.True(menu["&Play"].Enabled && menu["Mark as &Read"].Enabled);
				Assert.False(menu["Mark as &Unread"].Enabled);

				bool? handled = null;
				// This handler runs after those added earlier, so Handled true shows that one of
				// them drew the Recording column header.
				host.Panel.TreeList.CustomDrawColumnHeader += (s, e) => { if (e.Column != null && e.Column.FieldName == "Recording") handled = e.Handled; };
				host.Panel.TreeList.Refresh();
				Assert.True(Host.Pump(() => handled != null) && handled.Value);
			}
		}

		[Fact]
		public void UserWithoutRecordingsGetsAnEmptyListAndNoDelete()
		{
			using (var host = new Host("carol"))
			{
				Assert.Empty(host.Subjects());
				Assert.Equal(0, host.Unread);
				// The third user has neither recordings nor the delete permission.
				Assert.False(host.Item("&Delete").Available);
			}
		}

		[Fact]
		public void KnownSwitchesToTheUnknownRecordingsAndBack()
		{
			using (var host = new Host())
			{
				// The button's caption switches between Known and Unknown.
				host.Click("&Known");
				Assert.Equal(new[] { "Rec 3" }, host.Subjects());
				host.Click("&Unknown");
				Assert.Equal(4, host.Subjects().Count);
				Assert.NotNull(host.Item("&Known"));
			}
		}

		[Fact]
		public void FocusedRecordingIsDownloadedAndLoadedInTheViewer()
		{
			using (var host = new Host(finishedLoading: true))
			{
				Assert.True(Host.Pump(() => host.Got("Load").Count == 1));
				string path = ((LoadRecordingEventArgs)host.Got("Load")[0]).Path;
				// Row 2 starts focused, so its 60000-byte file reaches the viewer.
				Assert.Equal(60000, new FileInfo(path).Length);
				Assert.NotEmpty(host.Got("Loading"));

				host.Actions.Clear();
				host.Select(1);
				Assert.True(Host.Pump(() => host.Got("Load").Count == 1));
				// Moving to row 1 loads it without a Loading action.
				Assert.Empty(host.Got("Loading"));
				host.Select(2);
				// Back on row 2, the viewer gets the path of its first download.
				Assert.Equal(path, ((LoadRecordingEventArgs)host.Got("Load")[1]).Path);
				host.Panel.TreeList.FocusedNode = null;
				Assert.True(Host.Pump(() => host.Got("Reset").Count == 1));
			}
		}

		[Fact]
		public void MovingOnCancelsTheDownloadAndAFailedOneShowsTheBox()
		{
			using (var host = new Host())
			{
				Client.Global.Global.IsFinishedLoading = true;
				// Slowed chunks keep row 2's download running as focus moves on, which leaves the
				// row without a local file.
				host.Server.ChunkDelayMs = 100;
				host.Select(2);
				host.Select(1);
				Assert.True(Host.Pump(() => host.Got("Load").Count == 1));
				Assert.Null(host.Panel.TreeList.FindArgs(Host.Id(2)).BinaryFilePath);

				string caption = null;
				Host.OnModal<frmMessageBox>(f => { caption = f.Text; f.Close(); });
				// Recording 5 has no file, so its preview fails.
				host.Select(5);
				Assert.True(Host.Pump(() => caption != null));
				Assert.Equal("Preview failed", caption);
			}
		}

		[Fact]
		public void UnreadCountFollowsTheList()
		{
			using (var host = new Host())
			{
				Assert.Equal(2, host.Unread);
				// Highlighting row 1 adds it to the unread count, taking it from 2 to 3.
				host.Panel.TreeList.HighlightArgs(host.Panel.TreeList.FindArgs(Host.Id(1)), true);
				Assert.Equal(3, host.Unread);
			}
		}
	}
}
