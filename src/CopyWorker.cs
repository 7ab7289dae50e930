/*
 * Fetches recordings to a local temporary file and packs selected ones for drag-and-drop. Download
 * reads a recording through the store and returns its temporary location. When asked, it relays
 * the store's transfer progress as worker progress, but only while that one read runs. GetDragObj
 * wraps the selected arguments in a RecordingDragItem stored under that type.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Recording.Action.DragItems;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Recording.LogPanel
{
	public class CopyWorker : global::PELDEBEX.Library.BaseWorker.CopyWorker<NewRecordingEventArgs>
	{
		private readonly IRecordingDB m_itemDB;

		public CopyWorker(ctrlBaseTreeList<NewRecordingEventArgs> treeList)
			: this(treeList, ServerProvider.Server.RecordingDB)
		{ }
		public CopyWorker(ctrlBaseTreeList<NewRecordingEventArgs> treeList, IRecordingDB itemDB)
		{
			m_treeList = treeList;
			m_itemDB = itemDB;
			m_itemType = ItemType.Recording;
		}
		protected override string Download(NewRecordingEventArgs args, bool ifRaiseProgress)
		{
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
		private void m_itemDB_OnProgress(object sender, FileTransferEventArgs args)
		{
			OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
		}
		protected override void CancelDownload()
		{
			m_itemDB.CancelFileUpload();
		}
		protected override DataObject GetDragObj(IList<NewRecordingEventArgs> args)
		{
			// The list is copied into a fresh array for the drag item, and an empty selection
			// yields an empty array.
			var evs = new NewRecordingEventArgs[args.Count];
			for (var i = 0; i < args.Count; i++)
				evs[i] = args[i];
			var item = new RecordingDragItem("Recording.LogPanel.Modules.ctrlRecordingLog", evs);
			var data = new DataObject();
			// A drop target must ask for the RecordingDragItem type to get the item back.
			data.SetData(typeof(RecordingDragItem), item);
			return data;
		}
	}
}
