/*
 * Tests the recording log panel's comment dialog and Find command on a fresh Host. Comment selects
 * a row, queues an answer for the modal frmComment and runs CommentWorker on the selection. Stored
 * reads the comment back from the server, so each check covers both the stored text and the row's
 * CommentId. Find is checked through the SelectItems actions that the business panel records.
 */
using System;
using System.Windows.Forms;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Client.Recording.LogPanel;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;
using Xunit;

namespace PELDEBEX.Tests
{
	public class CommentFindTests
	{
		/// <summary>Runs CommentWorker as ShowComment does, answering its dialog with act.</summary>
		private static void Comment(Host host, int id, Action<frmComment> act)
		{
			host.Select(id);
			// The answer is queued before Run, which shows the dialog modally and blocks; the
			// polling timer then fires inside the dialog's message loop.
			Host.OnModal(act);
			new CommentWorker(host.Panel.TreeList).Run(host.Panel.TreeList.SelectionArgs, true, true, Client.Global.Global.FrmMain);
		}

		private static string Stored(Host host, int id)
		{
			return host.Server.ItemNewDB.Read(Client.Global.Global.LoginUserId, ItemType.Recording, new Guid(Host.Id(id))).Comment;
		}

		[Fact]
		public void CommentOkStoresTheTextAndMarksTheRow()
		{
			using (var host = new Host())
			{
				ItemUpdatedType? updated = null;
				ModuleEventHandler handler = (k, s, e) => { updated = ((ItemUpdatedEventArgs<NewRecordingEventArgs>)e).Type; return null; };
				ModuleInfoCollection.DefaultModule.AddSupportedEvent("Default.EventKeys.ItemUpdated", handler);
				string shown = null;
				Comment(host, 1, f => { shown = f.Comment; f.Comment = "call back"; ((Button)f.Controls.Find("m_btnOK", true)[0]).PerformClick(); });
				// The handler is removed before the second comment, so updated keeps the type from
				// the first one.
				ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Default.EventKeys.ItemUpdated", handler);
				// Recording 1 is written without a comment, so the dialog opens empty.
				Assert.Empty(shown);
				Assert.Equal("call back", Stored(host, 1));
				Assert.NotEqual(Guid.Empty, host.Panel.TreeList.FindArgs(Host.Id(1)).CommentId);
				Assert.Equal(ItemUpdatedType.Comment, updated);

				// Recording 4 starts with the comment note, and saving empty text resets the row's
				// CommentId to Guid.Empty.
				Comment(host, 4, f => { shown = f.Comment; f.Comment = ""; ((Button)f.Controls.Find("m_btnOK", true)[0]).PerformClick(); });
				Assert.Equal("note", shown);
				Assert.Equal(Guid.Empty, host.Panel.TreeList.FindArgs(Host.Id(4)).CommentId);
			}
		}

		[Fact]
		public void CommentCancelChangesNothing()
		{
			using (var host = new Host())
			{
				Comment(host, 4, f => { f.Comment = "other"; ((Button)f.Controls.Find("m_btnCancel", true)[0]).PerformClick(); });
				Assert.Equal("note", Stored(host, 4));
				Assert.NotEqual(Guid.Empty, host.Panel.TreeList.FindArgs(Host.Id(4)).CommentId);
			}
		}

		[Fact]
		public void FindSendsTheOwnOrSharedRelationsEntityToTheBusinessPanel()
		{
			using (var host = new Host())
			{
				host.Select(1);
				host.Click("&Find");
				host.Select(4);
				host.Click("&Find");
				host.Select(2);
				host.Click("&Find");
				// Recording 1 has the user's own relation to a contact, 4 has another user's
				// shared relation to a business, and 2 has none, so two SelectItems actions arrive
				// in click order.
				var found = host.Got("SelectItems").ConvertAll(e => (SelectItemsArgs)e);
				Assert.Equal(2, found.Count);
				Assert.Equal(EntityType.Contact, found[0].EntityType);
				Assert.Equal("Jana", found[0].Items[0].Name);
				Assert.Equal(EntityType.Business, found[1].EntityType);
				Assert.Equal("Acme", found[1].Items[0].Name);
			}
		}
	}
}
