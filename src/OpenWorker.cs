/*
 * Downloads recordings, then opens each with the program the operating system associates with its
 * file. Download repeats the download worker's read-and-report steps. _RunAfter starts one shell
 * process per item before passing the list to the base class.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Recording.LogPanel
{
	public class OpenWorker : global::PELDEBEX.Library.BaseWorker.DownloadWorker<NewRecordingEventArgs>
	{
		private IRecordingDB m_itemDB;
		public OpenWorker(ctrlBaseTreeList<NewRecordingEventArgs> treeList)
		{
			m_treeList = treeList;
			m_itemType = ItemType.Recording;
		}
		protected override string Download(NewRecordingEventArgs args, bool ifRaiseProgress)
		{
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
		private void m_itemDB_OnProgress(object sender, FileTransferEventArgs args)
		{
			OnWorkerProgress(args.BytesTransferred, args.BytesTotal, args.Message);
		}
		protected override void CancelDownload()
		{
			m_itemDB.CancelFileUpload();
		}
		/// <summary>
		/// The loop stops at the first item whose path cannot be opened, so later items are not
		/// opened.
		/// </summary>
		protected override IList<NewRecordingEventArgs> _RunAfter(IList<NewRecordingEventArgs> param)
		{
			foreach (var obj in param)
			{
				using (var p = new Process())
				{
					p.StartInfo = new ProcessStartInfo {FileName = obj.BinaryFilePath};
					// Without shell execute, Start would try to run the file itself as an
					// executable rather than open it with its associated program.
					p.StartInfo.UseShellExecute = true;
					// Disposing the Process afterwards releases only this handle, and the opened
					// program keeps running.
					p.Start();
				}
			}
			return base._RunAfter(param);
		}
	}
}
