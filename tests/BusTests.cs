/*
 * Tests how the panel reacts to events raised by key on the module event bus: a new recording, a
 * reconnect, item updates, playback in the viewer, a language change and disposal. Each test opens
 * a Host in a using block and raises events through ModuleInfoCollection. It pumps with Host.Pump
 * so the handlers can run, then checks the panel's tree list, the events the host recorded and the
 * state kept by host.Server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Background.EventArgs;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Main.NewItemPanel;
using PELDEBEX.Client.Framework.Main.PreviewPanel.EventArgs;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Client.Framework.Recording.Viewer.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Recording;
using Xunit;

namespace PELDEBEX.Tests
{
	public class BusTests
	{
		/// <summary>
		/// Start and end are both the current UTC time and Duration is 0; the tests find these rows
		/// by the subject "New " plus the number.
		/// </summary>
		private static Recording NewRecording(int id)
		{
			return new Recording { Id = new Guid(Host.Id(id)), Name = "New " + id, TypeEnum = RecordingType.Voicemail, StartTime = DateTime.UtcNow, EndTime = DateTime.UtcNow, Duration = 0 };
		}

		/// <summary>
		/// Raising is followed by a pump whose condition never holds, so its second argument, not a
		/// state check, is what ends it and gives queued handlers time to run.
		/// </summary>
		private static void Raise(string key, object sender, EventArgs e)
		{
			ModuleInfoCollection.DefaultModule.RaiseEvent(key, sender, e);
			Host.Pump(() => false, 100);
		}

		[Fact]
		public void NewRecordingShowsAtOnceAndAsksForItsFile()
		{
			using (var host = new Host())
			{
				// The row must be listed first straight away, and its file must be asked for by
				// exactly one AddRequests event with one request. 3 is one more than the 2 unread
				// that PlayingTheFocusedFileInTheViewerMarksItRead finds before it plays anything.
				Raise("Recording.Action.EventKeys.NewRecording", null, new NewRecordingEventArgs(NewRecording(7), ItemDirection.Incoming, true, false, DateTime.UtcNow));
				Assert.Equal("New 7", host.Subjects()[0]);
				var request = ((RequestEventArgs)host.Got("AddRequests").Single()).Requests.Single();
				Assert.Equal(new Guid(Host.Id(7)), request.ItemId);
				Assert.Equal(3, host.Unread);
			}
		}

		[Fact]
		public void ReconnectReloadsWhatReachedTheServer()
		{
			using (var host = new Host())
			{
				// These server changes are made behind the panel's back, so they may show only
				// once the list is reloaded on reconnect; while disconnected, the list still has 4
				// rows.
				host.Server.AddRecording(Client.Global.Global.LoginUserId, NewRecording(8), Path.Combine(host.Dir, "1.wav"), ItemDirection.Incoming, true);
				var itemNew = host.Server.ItemNewDB.Read(Client.Global.Global.LoginUserId, ItemType.Recording, new Guid(Host.Id(2)));
				itemNew.IsRead = true;
				host.Server.ItemNewDB.Update(itemNew);
				Raise("Default.EventKeys.ConnectionStatus", null, new ConnectionStatusEventArgs(ConnectionStatus.Disconnected, null));
				Assert.Equal(4, host.Subjects().Count);

				using (var progress = new frmProgress(false))
				{
					Raise("Default.EventKeys.ConnectionStatus", null, new ConnectionStatusEventArgs(ConnectionStatus.Connected, progress));
					Assert.Equal("Reloading recording list...", progress.Message);
				}
				Assert.Equal("New 8", host.Subjects()[0]);
				Assert.True(host.Panel.TreeList.FindArgs(Host.Id(2)).IsRead);
				// 2 unread is the starting 2, plus recording 8, minus recording 2, which was
				// marked read on the server.
				Assert.Equal(2, host.Unread);
			}
		}

		[Fact]
		public void ItemUpdatedElsewhereUpdatesTheRow()
		{
			using (var host = new Host())
			{
				// Each copy rebuilds event arguments from the row's current Recording, with both
				// flags false.
				Func<int, NewRecordingEventArgs> copy = id => new NewRecordingEventArgs(new Recording(host.Panel.TreeList.FindArgs(Host.Id(id)).Recording), ItemDirection.Incoming, false, false, DateTime.UtcNow);
				Action<ItemUpdatedType, object, NewRecordingEventArgs> update = (type, sender, args) =>
					Raise("Default.EventKeys.ItemUpdated", sender, new ItemUpdatedEventArgs<NewRecordingEventArgs>(type, new List<NewRecordingEventArgs> { args }));

				// Row 1 must be read after the ReadUnread event that carries plain ids. The
				// null-sender update with a copy then has to turn it back to unread.
				update(ItemUpdatedType.ReadUnread, host.Panel.TreeList, copy(1));
				Raise("Default.EventKeys.ItemUpdated", null, new ItemUpdatedEventArgs<string>(ItemUpdatedType.ReadUnread, new List<string> { Host.Id(1) }));
				Assert.True(host.Panel.TreeList.FindArgs(Host.Id(1)).IsRead);
				update(ItemUpdatedType.ReadUnread, null, copy(1));
				Assert.False(host.Panel.TreeList.FindArgs(Host.Id(1)).IsRead);

				var binary = copy(2);
				binary.BinaryFilePath = "/tmp/2.wav";
				// A Binary update must set the row's file path and leave the row read, although
				// the copy it carries was built with both flags false.
				update(ItemUpdatedType.Binary, null, binary);
				Assert.Equal("/tmp/2.wav", host.Panel.TreeList.FindArgs(Host.Id(2)).BinaryFilePath);
				Assert.True(host.Panel.TreeList.FindArgs(Host.Id(2)).IsRead);

				var comment = copy(1);
				comment.CommentId = Guid.NewGuid();
				update(ItemUpdatedType.Comment, null, comment);
				Assert.Equal(comment.CommentId, host.Panel.TreeList.FindArgs(Host.Id(1)).CommentId);

				// After a KnownUnknown update with a copy of row 1, the subject "Rec 1" must be
				// gone from the list.
				update(ItemUpdatedType.KnownUnknown, null, copy(1));
				Assert.DoesNotContain("Rec 1", host.Subjects());
			}
		}

		[Fact]
		public void PlayingTheFocusedFileInTheViewerMarksItRead()
		{
			using (var host = new Host())
			{
				// The preview panel is told that a Recording tab was created before the viewer
				// events are raised. Only a MediaPlaying event for the focused row's own file path
				// may mark it read: another path leaves 2 unread, and the matching one brings the
				// count to 1 and stores the read flag on the server.
				host.Select(2);
				var args = host.Panel.TreeList.FindArgs(Host.Id(2));
				args.BinaryFilePath = "/tmp/2.wav";
				ModuleInfoCollection.InstanceOf()["Main.PreviewPanel.Modules.ctrlPreview"].RaiseEvent("Main.PreviewPanel.EventKeys.PreviewPanelCreated", null, new ShowTabPageEventArgs(TabPage.Recording));
				var viewer = ModuleInfoCollection.InstanceOf()[Host.Viewer];
				viewer.RaiseEvent("Recording.Viewer.EventKeys.MediaPlaying", null, new MediaPlayingArgs("/tmp/other.wav"));
				Assert.False(args.IsRead);
				Assert.Equal(2, host.Unread);
				viewer.RaiseEvent("Recording.Viewer.EventKeys.MediaPlaying", null, new MediaPlayingArgs("/tmp/2.wav"));
				Host.Pump(() => host.Unread == 1);
				Assert.True(args.IsRead);
				Assert.Equal(1, host.Unread);
				Assert.True(host.Server.ItemNewDB.Read(Client.Global.Global.LoginUserId, ItemType.Recording, new Guid(Host.Id(2))).IsRead);
			}
		}

		[Fact]
		public void LanguageChangeRelabelsMenuHintsAndColumns()
		{
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language");
			// Test.lang is English.lang with "!" appended to every line holding "=", so each
			// relabelled text ends in "!", for example "&Delete" becomes "&Delete!".
			File.WriteAllLines(Path.Combine(folder, "Test.lang"), File.ReadAllLines(Path.Combine(folder, "English.lang")).Select(l => l.Contains("=") ? l + "!" : l));
			using (var host = new Host())
			{
				try
				{
					LanguageService.ChangeLanguage("Test");
					Host.Pump(() => false, 50);
					// The tooltip is checked as "Delete!" without the "&", while the menu text
					// keeps it.
					Assert.Equal("&Delete!", host.Item("&Delete!").Text);
					Assert.Equal("Delete!", host.Item("&Delete!").ToolTipText);
					Assert.Equal("Subject!", host.Panel.TreeList.Columns["Subject"].Caption);
				}
				finally
				{
					// English is restored and Test.lang deleted even when an assertion fails, so
					// the tests that follow see the usual texts.
					LanguageService.ChangeLanguage("English");
					File.Delete(Path.Combine(folder, "Test.lang"));
				}
			}
		}

		[Fact]
		public void UnloadedPanelNoLongerHearsTheBus()
		{
			using (var host = new Host())
			{
				// Once the panel is disposed, a new recording on the bus must no longer produce
				// any AddRequests.
				host.Panel.Dispose();
				Raise("Recording.Action.EventKeys.NewRecording", null, new NewRecordingEventArgs(NewRecording(7), ItemDirection.Incoming, true, false, DateTime.UtcNow));
				Assert.Empty(host.Got("AddRequests"));
			}
		}
	}
}
