/*
 * Binds the generic comment worker to recordings. It hands the base class the tree list and item
 * kind, and on an update it writes the new-item state through the recording store and returns the
 * same arguments carrying the stored result.
 */
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Recording.LogPanel
{
	public class CommentWorker : global::PELDEBEX.Library.BaseWorker.CommentWorker<NewRecordingEventArgs>
	{
		private readonly IRecordingDB m_itemDB;
		public CommentWorker(ctrlBaseTreeList<NewRecordingEventArgs> treeList)
			: this(treeList, ServerProvider.Server.RecordingDB)
		{ }
		/// <summary>
		/// The store can be passed in; the one-argument constructor uses the server's recording
		/// store.
		/// </summary>
		public CommentWorker(ctrlBaseTreeList<NewRecordingEventArgs> treeList, IRecordingDB itemDB)
		{
			m_treeList = treeList;
			m_itemDB = itemDB;
			m_itemType = ItemType.Recording;
		}

		protected override NewRecordingEventArgs Update(NewRecordingEventArgs args, ItemNew itemNew)
		{
			// The recording returned by Update replaces the old one on the arguments object.
			args.Recording = m_itemDB.Update(args.Recording, itemNew);
			return args;
		}

	}
}
