/*
 * Loads the logged-in user's recordings from a given timestamp and turns each row into the event
 * arguments the tree host displays. LoadDB reads from the store and maps every row through
 * GetArgs, which is public and converts single rows the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Client.Global;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Recording;

namespace PELDEBEX.Client.Recording.LogPanel
{
	public class LoadWorker : global::PELDEBEX.Library.BaseWorker.LoadWorker<NewRecordingEventArgs>
	{
		private readonly IRecordingDB m_itemDB;

		public LoadWorker(ITreeListHost<NewRecordingEventArgs> host, IRecordingDB itemDB)
		{
			Host = host;
			m_itemDB = itemDB;
			m_itemType = ItemType.Recording;
		}

		public LoadWorker(ITreeListHost<NewRecordingEventArgs> host) :
			this(host, ServerProvider.Server.RecordingDB) { }

		protected override IList<NewRecordingEventArgs> LoadDB(DateTime fromTimestamp)
		{
			var itemList = m_itemDB.ReadAll(Global.Global.LoginUserId, fromTimestamp);
			// ToList fixes the mapped result so later enumeration does not repeat the conversion.
			// No rows gives an empty list.
			return itemList.Select(GetArgs).ToList();
		}

		/// <summary>
		/// Builds a new Recording from the row and copies its direction, known, read and timestamp
		/// values into the arguments as they are.
		/// </summary>
		public NewRecordingEventArgs GetArgs(RecordingUser item)
		{
			return new NewRecordingEventArgs(
				new ServerCluster.Recording.Recording(item),
				item.ItemNewDirection,
				item.ItemNewIsKnown,
				item.ItemNewIsRead,
				item.ItemNewTimestamp);
		}

	}
}
