/*
 * Downloads a recording to a local temporary file for the tree's download action. It follows the
 * copy worker's read-and-report steps without drag support.
 */
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Recording.LogPanel
{
	public class DownloadWorker : global::PELDEBEX.Library.BaseWorker.DownloadWorker<NewRecordingEventArgs>
	{
		private IRecordingDB m_itemDB;
		public DownloadWorker(ctrlBaseTreeList<NewRecordingEventArgs> treeList)
		{
			m_treeList = treeList;
			m_itemType = ItemType.Recording;
		}
		protected override string Download(NewRecordingEventArgs args, bool ifRaiseProgress)
		{
			// The store is looked up on every download instead of at construction. CancelDownload
			// therefore works on whichever store the last Download set.
			m_itemDB = ServerProvider.Server.RecordingDB;
			if (ifRaiseProgress)
				m_itemDB.OnProgress += m_itemDB_OnProgress;
			try
			{
				var recording = m_itemDB.Read(args.ItemId);
				return recording.TempLoc;
			}
			finally
			{
				if (ifRaiseProgress)
					m_itemDB.OnProgress -= m_itemDB_OnProgress;
			}
		}
		/// <summary>
		/// Passes the transferred and total byte counts and the message through unchanged.
		/// </summary>
		private void m_itemDB_OnProgress(object sender, FileTransferEventArgs args)
		{
			OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
		}
		protected override void CancelDownload()
		{
			m_itemDB.CancelFileUpload();
		}

	}
}
