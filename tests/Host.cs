/*
 * Builds the fixture every test uses. It writes an XML data file and wave files into a new
 * temporary directory, points the client's static server, user and main-form globals at them, and
 * shows the recording log panel in a form. Module actions and the UnreadCount event are subscribed
 * before the panel exists, and the constructor waits for the first count as the sign that the list
 * has loaded. Tests drive the panel with Select, Click and Key, wait with Pump, answer dialogs
 * with OnModal and read actions with Got; parallel runs are off because every Host sets the same
 * statics.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Client.Recording.LogPanel;
using PELDEBEX.Stub.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELDEBEX.Tests
{
	/// <summary>
	/// Writes the server's data, signs a user in and shows the panel in a window as the host does;
	/// the host's other modules record the actions they get.
	/// </summary>
	public sealed class Host : IDisposable
	{
		public const string Viewer = "Recording.Viewer.Modules.ctrlRecordingViewer";
		public static readonly string[] Keys = { "Recording.Viewer.SupportedKeys.Load", "Recording.Viewer.SupportedKeys.Reset", "Recording.Viewer.SupportedKeys.Loading" };
		/// <summary>
		/// Each Host gets a new directory, which Dispose deletes along with all its files.
		/// </summary>
		public readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		public readonly List<KeyValuePair<string, EventArgs>> Actions = new List<KeyValuePair<string, EventArgs>>();
		public readonly XmlServer Server;
		public readonly Form Form = new Form { Width = 700, Height = 300 };
		public readonly ctrlRecordingLog Panel;
		/// <summary>
		/// Stays -1 until the first UnreadCount event, which the constructor waits for.
		/// </summary>
		public int Unread = -1;

		public static string Id(int n)
		{
			// Example: Id(42) gives 00000000-0000-4000-8000-000000000042, a valid Guid string as
			// long as n has at most twelve digits.
			return "00000000-0000-4000-8000-" + n.ToString("000000000000");
		}

		/// <summary>
		/// alice may delete; bob may not; carol has no recordings. Of alice's recordings 1, 2, 4 and
		/// 5 are known (2 newest), 3 unknown; 2 and 3 unread; 2 is over 50 KiB; 4 has a comment;
		/// 5's file is missing. 1 has an own incoming relation to a contact, 4 a shared one.
		/// </summary>
		public Host(string user = "alice", bool finishedLoading = false, string extra = "")
		{
			Directory.CreateDirectory(Dir);
			// Users have ids 91 to 93 and entities 81 and 82; extra goes just before the closing
			// tag.
			var xml = "<server><user id='" + Id(91) + "' name='alice' permissions='AllowDeleteItems'/><user id='" + Id(92) + "' name='bob'/><user id='" + Id(93) + "' name='carol'/>"
				+ Rec(1, "PhoneCall", "2026-12-01T09:00:00Z", 125, "known='true' read='true'", 100)
				+ Rec(2, "Recording", "2026-12-02T09:00:00Z", 60, "known='true' read='false'", 60000)
				+ Rec(3, "Voicemail", "2026-12-03T09:00:00Z", 30, "known='false' read='false'", 100)
				+ Rec(4, "Recording", "2026-11-30T09:00:00Z", 30, "known='true' read='true' comment='note'", 100)
				+ Rec(5, "PhoneCall", "2026-11-29T09:00:00Z", 30, "known='true' read='true'", -1)
				+ "<entity type='Contact' id='" + Id(81) + "' name='Jana'/><entity type='Business' id='" + Id(82) + "' name='Acme'/>"
				+ "<relation user='" + Id(91) + "' recording='" + Id(1) + "' entity='" + Id(81) + "' direction='Incoming' shared='false'/>"
				+ "<relation user='" + Id(92) + "' recording='" + Id(4) + "' entity='" + Id(82) + "' direction='Incoming' shared='true'/>"
				+ extra + "</server>";
			File.WriteAllText(Path.Combine(Dir, "data.xml"), xml);
			Server = new XmlServer(Path.Combine(Dir, "data.xml"));
			ServerProvider.Server = Server;
			Client.Global.Global.LoginUserId = Server.FindUser(user);
			Client.Global.Global.FrmMain = Form;
			Client.Global.Global.IsFinishedLoading = finishedLoading;
			// These are subscribed before CreateModule so that nothing raised while the list loads
			// is missed.
			foreach (string key in Keys) Record(Viewer, key);
			Record("Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.SupportedKeys.SelectItems");
			Record("Background.Modules.BackgroundManager", "Background.SupportedKeys.AddRequests");
			ModuleInfoCollection.DefaultModule.AddSupportedEvent("Default.EventKeys.UnreadCount", OnCount);
			Panel = (ctrlRecordingLog)ModuleInfoCollection.CreateModule("Recording.LogPanel.Modules.ctrlRecordingLog");
			Panel.Dock = DockStyle.Fill;
			Form.Controls.Add(Panel);
			Form.Show();
			// Pump gives up after five seconds, which fails the constructor; the next call is a
			// fixed 100 ms of message pumping.
			Assert.True(Pump(() => Unread >= 0), "the list did not load");
			Pump(() => false, 100);
		}

		private string Rec(int n, string type, string start, int duration, string state, int bytes)
		{
			// Parse turns the Z time into local time, so ToUniversalTime restores the UTC value
			// written below.
			DateTime from = DateTime.Parse(start).ToUniversalTime();
			// A negative size writes no file, which is what leaves recording 5 without one.
			if (bytes >= 0) File.WriteAllBytes(Path.Combine(Dir, n + ".wav"), new byte[bytes]);
			// End is start plus duration, so 125 seconds ends 2 minutes 5 seconds later; the state
			// always belongs to user 91.
			return string.Format("<recording id='{0}' name='Rec {1}' type='{2}' start='{3:s}Z' end='{4:s}Z' duration='{5}' file='{1}.wav'/>"
				+ "<state user='{6}' recording='{0}' direction='Incoming' timestamp='{3:s}Z' {7}/>", Id(n), n, type, from, from.AddSeconds(duration), duration, Id(91), state);
		}

		private void Record(string module, string key)
		{
			ModuleInfoCollection.InstanceOf()[module].AddSupportedAction(key, (k, sender, e) =>
			{
				// Example: Recording.Viewer.SupportedKeys.Load is stored as Load.
				lock (Actions) Actions.Add(new KeyValuePair<string, EventArgs>(k.Substring(k.LastIndexOf('.') + 1), e));
				return null;
			});
		}

		private EventArgs OnCount(string key, object sender, EventArgs e)
		{
			Unread = ((UnreadCountEventArgs)e).Count;
			return null;
		}

		public List<EventArgs> Got(string action)
		{
			lock (Actions) return Actions.Where(a => a.Key == action).Select(a => a.Value).ToList();
		}

		public List<string> Subjects()
		{
			return Panel.TreeList.VisibleNodes.Select(n => ((NewRecordingEventArgs)n.Tag).Recording.Name).ToList();
		}

		/// <summary>Focuses and selects the rows, as clicks with Ctrl would.</summary>
		public void Select(params int[] ids)
		{
			// Nodes keep the tree's order, so Select(2, 1) focuses row 2 either way; ids with no
			// match throw at nodes[0].
			var nodes = Panel.TreeList.Nodes.Where(n => ids.Any(id => ((NewRecordingEventArgs)n.Tag).UID == Id(id))).ToList();
			Panel.TreeList.FocusedNode = nodes[0];
			foreach (var node in nodes.Skip(1)) Panel.TreeList.Selection.Add(node);
			Pump(() => false, 100);
		}

		/// <summary>The toolbar button or menu item with the caption.</summary>
		public ToolStripItem Item(string caption)
		{
			// Only toolbars placed directly on the panel and the tree's context menu are searched;
			// captions must match exactly, ampersand included, and a miss returns null.
			var strips = Panel.Controls.OfType<ToolStrip>().Concat(new[] { Panel.TreeList.ContextMenuStrip });
			return strips.SelectMany(s => s.Items.OfType<ToolStripItem>()).FirstOrDefault(i => i.Text == caption);
		}

		public void Key(Keys key)
		{
			// OnKeyDown is protected, so it is called by reflection, without focus or the message
			// queue.
			typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Panel.TreeList, new object[] { new KeyEventArgs(key) });
			Pump(() => false, 50);
		}

		public void Click(string caption)
		{
			Item(caption).PerformClick();
			Pump(() => false, 100);
		}

		public static bool Pump(Func<bool> until, int ms = 5000)
		{
			var watch = Stopwatch.StartNew();
			// The condition is checked before the timeout; a condition that never holds makes this
			// a wait of about ms that returns false.
			while (!until())
			{
				if (watch.ElapsedMilliseconds > ms) return false;
				Application.DoEvents();
				Thread.Sleep(5);
			}
			Application.DoEvents();
			return true;
		}

		/// <summary>Runs act on the next modal form of type T once it shows.</summary>
		public static void OnModal<T>(Action<T> act) where T : Form
		{
			// A Windows Forms timer ticks on the UI thread even inside a modal dialog's own loop,
			// so act reaches forms shown by blocking calls.
			var timer = new System.Windows.Forms.Timer { Interval = 20 };
			m_timers.Add(timer);
			timer.Tick += delegate
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null) return;
				// The timer is disposed before act so that a later tick cannot run act twice.
				timer.Dispose();
				act(form);
			};
			timer.Start();
		}

		/// <summary>
		/// The list is static like OnModal; Dispose also removes timers whose form never showed.
		/// </summary>
		private static readonly List<System.Windows.Forms.Timer> m_timers = new List<System.Windows.Forms.Timer>();

		public void Dispose()
		{
			m_timers.ForEach(t => t.Dispose());
			m_timers.Clear();
			ModuleInfoCollection.DefaultModule.RemoveSupportedEvent("Default.EventKeys.UnreadCount", OnCount);
			Form.Dispose();
			Directory.Delete(Dir, true);
		}
	}
}
