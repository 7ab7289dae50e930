// The start: does the host program's part, no more. It signs a user in to the stand-in server,
// registers plain stand-ins for the host's other modules (they print each action they get), and
// shows the recording log panel in a window whose title shows the unread count.
using System;
using System.Linq;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Background.EventArgs;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Main.BusinessPanel.EventArgs;
using PELDEBEX.Stub.Server;

namespace PELDEBEX.Example
{
	public static class Program
	{
		/// <summary>
		/// Each row names a module first and then the action keys to register on it, so Main skips
		/// the first entry when it walks a row's keys.
		/// </summary>
		private static readonly string[][] m_modules =
		{
			new[] { "Recording.Viewer.Modules.ctrlRecordingViewer", "Recording.Viewer.SupportedKeys.Load", "Recording.Viewer.SupportedKeys.Reset", "Recording.Viewer.SupportedKeys.Loading" },
			new[] { "Main.BusinessPanel.Modules.ctrlBusinessPanel", "Main.BusinessPanel.SupportedKeys.SelectItems" },
			new[] { "Background.Modules.BackgroundManager", "Background.SupportedKeys.AddRequests" },
		};

		[STAThread]
		public static int Main(string[] args)
		{
			// Exactly two arguments are required; any other count prints the usage to standard
			// error and exits with code 2 before any state is set.
			if (args.Length != 2)
			{
				Console.Error.WriteLine("usage: Example.exe <server data .xml> <user name>");
				return 2;
			}
			var server = new XmlServer(args[0]);
			// The server has to be set before the user is looked up, because the licence,
			// permission and per-user reads all go through ServerProvider.Server and LoginUserId.
			ServerProvider.Server = server;
			Client.Global.Global.LoginUserId = server.FindUser(args[1]);

			foreach (string[] module in m_modules)
				foreach (string key in module.Skip(1))
				{
					string name = module[0];
					// The collection's indexer creates a module the first time its name is used,
					// so these handlers can be registered before anything else touches the module;
					// registering the same key again would replace the earlier handler.
					ModuleInfoCollection.InstanceOf()[name].AddSupportedAction(key, (k, sender, e) =>
					{
						Console.WriteLine("{0}: {1} {2}", name, k, Describe(e));
						// Returning null gives whoever performed the action no reply args.
						return null;
					});
				}

			var form = new Form { Text = "Recordings", Width = 800, Height = 400 };
			Client.Global.Global.FrmMain = form;
			ModuleInfoCollection.DefaultModule.AddSupportedEvent("Default.EventKeys.UnreadCount", (k, sender, e) =>
			{
				// The handler casts without checking, so only UnreadCountEventArgs may be raised
				// under this key; a count of 3 gives the title "Recordings - 3 unread".
				form.Text = string.Format("Recordings - {0} unread", ((UnreadCountEventArgs)e).Count);
				return null;
			});
			// The panel class is found through its ModuleAttribute name; if no loaded or
			// neighbouring assembly has one, an ArgumentException ends the program here.
			Control panel = ModuleInfoCollection.CreateModule("Recording.LogPanel.Modules.ctrlRecordingLog");
			panel.Dock = DockStyle.Fill;
			form.Controls.Add(panel);
			Client.Global.Global.IsFinishedLoading = true;
			Application.Run(form);
			return 0;
		}

		/// <summary>
		/// The typed checks come first because an as-cast of null yields null and falls through to
		/// the null check; any other args are listed as Name=value pairs through reflection over
		/// their public properties.
		/// </summary>
		private static string Describe(EventArgs e)
		{
			var select = e as SelectItemsArgs;
			if (select != null) return select.EntityType + " " + string.Join(", ", select.Items.Select(item => item == null ? "?" : item.Name));
			var requests = e as RequestEventArgs;
			if (requests != null) return string.Join(", ", requests.Requests.Select(r => r.RequestType + " " + r.ItemId));
			if (e == null) return string.Empty;
			return string.Join(", ", e.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(e)));
		}
	}
}
