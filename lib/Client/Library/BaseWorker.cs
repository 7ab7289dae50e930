using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Default.EventArgs;
using PELDEBEX.Client.Framework.Default.Types;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Library.BaseWorker
{
	public delegate void WorkerProgressHandler(object sender, long current, long total, string message);
	public delegate void WorkerExceptionHandler(object sender, Exception ex);
	public delegate void WorkerCompletedHandler<T>(object sender, bool ifSuccessful, IList<T> ret);

	/// <summary>
	/// A job on items of one type shown in a tree list.
	/// </summary>
	public abstract class BaseWorker<T> where T : class, ITreeListItem
	{
		protected ctrlBaseTreeList<T> m_treeList;
		protected ItemType m_itemType;

		/// <summary>
		/// Tells the other modules that the items changed; the tree list is the sender.
		/// </summary>
		protected void RaiseItemUpdated(ItemUpdatedType type, IList<T> list)
		{
			ModuleInfoCollection.DefaultModule.RaiseEvent("Default.EventKeys.ItemUpdated", m_treeList,
				new ItemUpdatedEventArgs<T>(type, new List<T>(list)));
		}

		/// <summary>
		/// The signed-in user's state of the item on the server.
		/// </summary>
		protected ItemNew ReadItemNew(T args)
		{
			return ServerProvider.Server.ItemNewDB.Read(Client.Global.Global.LoginUserId, m_itemType, args.ItemId);
		}
	}

	/// <summary>
	/// Loads the signed-in user's items into the host's list.
	/// </summary>
	public abstract class LoadWorker<T> : BaseWorker<T> where T : class, ITreeListItem
	{
		protected ITreeListHost<T> Host;
		private DateTime m_lastLoad;

		protected abstract IList<T> LoadDB(DateTime fromTimestamp);

		/// <summary>
		/// The first load brings in all items; a later one those that changed on the server since
		/// the last load, adding the new and updating those shown.
		/// </summary>
		public void Run(bool ifFirstLoad, bool ifShowProgress, bool ifCanCancel, Form owner)
		{
			if (ifShowProgress) Cursor.Current = Cursors.WaitCursor;
			DateTime now = DateTime.UtcNow;
			IList<T> items = LoadDB(ifFirstLoad ? DateTime.MinValue : m_lastLoad);
			m_lastLoad = now;
			foreach (T args in items)
			{
				if (Host.TreeList.FindArgs(args.UID) == null) Host.TreeList.AddArgs(args);
				else Host.TreeList.UpdateArgs(args, true, true);
			}
		}
	}

	/// <summary>
	/// Downloads items to local files, behind the progress form or on a background thread.
	/// </summary>
	public abstract class DownloadWorker<T> : BaseWorker<T> where T : class, ITreeListItem
	{
		private readonly object m_lock = new object();
		private volatile bool m_cancelled;
		private bool m_downloading;
		private Thread m_thread;
		private frmProgress m_progress;

		public event WorkerProgressHandler WorkerProgress;
		public event WorkerExceptionHandler WorkerException;
		public event WorkerCompletedHandler<T> WorkerCompleted;

		public bool InProgress { get; private set; }

		/// <summary>Downloads the item and returns its local file.</summary>
		protected abstract string Download(T args, bool ifRaiseProgress);
		/// <summary>Stops the Download that is running.</summary>
		protected abstract void CancelDownload();

		/// <summary>Runs on the downloaded items; returns the result.</summary>
		protected virtual IList<T> _RunAfter(IList<T> param)
		{
			return param;
		}

		protected void OnWorkerProgress(long current, long total, string message)
		{
			frmProgress progress = m_progress;
			if (progress != null) progress.SetProgress(current, total, message);
			if (WorkerProgress != null) WorkerProgress(this, current, total, message);
		}

		public void Cancel()
		{
			m_cancelled = true;
			lock (m_lock)
				if (m_downloading) CancelDownload();
		}

		/// <summary>
		/// Downloads the items, behind the progress form when ifShowProgress; returns the result of
		/// _RunAfter, or null when cancelled. A failure is thrown to the caller.
		/// </summary>
		public IList<T> Run(IList<T> list, bool ifShowProgress, bool ifCanCancel, Form owner)
		{
			m_cancelled = false;
			List<T> done = null;
			if (!ifShowProgress) done = DownloadAll(list, false);
			else
			{
				Exception error = null;
				using (m_progress = new frmProgress(ifCanCancel))
				{
					frmProgress progress = m_progress;
					progress.CancelClicked += delegate { Cancel(); };
					progress.Shown += delegate
					{
						new Thread(() =>
						{
							try { done = DownloadAll(list, true); }
							catch (Exception ex) { error = ex; }
							progress.BeginInvoke((MethodInvoker)progress.Close);
						}) { IsBackground = true }.Start();
					};
					progress.ShowDialog(owner);
				}
				m_progress = null;
				if (error != null) throw error;
			}
			return done == null ? null : _RunAfter(done);
		}

		/// <summary>
		/// Downloads the items on a background thread, cancelling a run still in progress first.
		/// WorkerException and WorkerCompleted come on the caller's thread.
		/// </summary>
		public void BeginRun(IList<T> list, bool ifShowProgress, bool ifCanCancel, Form owner)
		{
			if (m_thread != null)
			{
				Cancel();
				m_thread.Join();
			}
			m_cancelled = false;
			InProgress = true;
			SynchronizationContext context = SynchronizationContext.Current;
			m_thread = new Thread(() =>
			{
				List<T> done = null;
				Exception error = null;
				try
				{
					done = DownloadAll(list, true);
					if (done != null) done = _RunAfter(done).ToList();
				}
				catch (Exception ex) { error = ex; }
				InProgress = false;
				SendOrPostCallback complete = delegate
				{
					if (error != null && WorkerException != null) WorkerException(this, error);
					if (WorkerCompleted != null) WorkerCompleted(this, done != null, done ?? new List<T>());
				};
				if (context == null) complete(null);
				else context.Post(complete, null);
			}) { IsBackground = true };
			m_thread.Start();
		}

		/// <summary>
		/// Sets each item's BinaryFilePath; null when cancelled.
		/// </summary>
		private List<T> DownloadAll(IList<T> list, bool ifRaiseProgress)
		{
			var done = new List<T>();
			foreach (T args in list)
			{
				if (m_cancelled) return null;
				lock (m_lock) m_downloading = true;
				try
				{
					args.BinaryFilePath = Download(args, ifRaiseProgress);
				}
				catch
				{
					if (m_cancelled) return null;
					throw;
				}
				finally
				{
					lock (m_lock) m_downloading = false;
				}
				done.Add(args);
			}
			return m_cancelled ? null : done;
		}
	}

	/// <summary>
	/// Downloads the items, then puts them on the clipboard.
	/// </summary>
	public abstract class CopyWorker<T> : DownloadWorker<T> where T : class, ITreeListItem
	{
		protected abstract DataObject GetDragObj(IList<T> args);

		protected override IList<T> _RunAfter(IList<T> param)
		{
			Clipboard.SetDataObject(GetDragObj(param));
			return param;
		}
	}

	/// <summary>
	/// Edits the signed-in user's comment on one item.
	/// </summary>
	public abstract class CommentWorker<T> : BaseWorker<T> where T : class, ITreeListItem
	{
		/// <summary>Stores the new state on the server; returns the item as stored.</summary>
		protected abstract T Update(T args, ItemNew itemNew);

		public void Run(IList<T> list, bool ifShowProgress, bool ifCanCancel, Form owner)
		{
			if (list.Count != 1) return;
			ItemNew itemNew = ReadItemNew(list[0]);
			using (var form = new frmComment(itemNew.Comment))
			{
				if (form.ShowDialog(owner) != DialogResult.OK) return;
				itemNew.Comment = form.Comment;
			}
			T args = Update(list[0], itemNew);
			m_treeList.UpdateArgs(args, false, true);
			RaiseItemUpdated(ItemUpdatedType.Comment, new List<T> { args });
		}
	}

	/// <summary>
	/// Stores each item's read state for the signed-in user.
	/// </summary>
	public abstract class MarkReadWorker<T> : BaseWorker<T> where T : class, ITreeListItem
	{
		public void Run(IList<T> list)
		{
			foreach (T args in list)
			{
				ItemNew itemNew = ReadItemNew(args);
				if (itemNew == null) continue;
				itemNew.IsRead = args.IsRead;
				ServerProvider.Server.ItemNewDB.Update(itemNew);
			}
			RaiseItemUpdated(ItemUpdatedType.ReadUnread, list);
		}
	}

	/// <summary>
	/// Removes the items from the signed-in user's items and their rows from the list.
	/// </summary>
	public abstract class RemoveWorker<T> : BaseWorker<T> where T : class, ITreeListItem
	{
		public void Run(IList<T> list)
		{
			foreach (T args in list)
			{
				ServerProvider.Server.ItemNewDB.Remove(Client.Global.Global.LoginUserId, m_itemType, args.ItemId);
				m_treeList.RemoveArgs(args);
			}
		}
	}

	/// <summary>
	/// Keeps the number of unread items in the list and announces it on the default module.
	/// </summary>
	public class CountWorker<T> : BaseWorker<T> where T : class, ITreeListItem
	{
		private int m_count = -1;

		public CountWorker(ItemType itemType, ctrlBaseTreeList<T> treeList)
		{
			m_itemType = itemType;
			m_treeList = treeList;
			m_treeList.ArgsChanged += delegate { Recount(); };
			Recount();
		}

		public void ResetCount()
		{
			m_count = -1;
			Recount();
		}

		private void Recount()
		{
			int count = m_treeList.AllArgs.Count(args => !args.IsRead);
			if (count == m_count) return;
			m_count = count;
			ModuleInfoCollection.DefaultModule.RaiseEvent("Default.EventKeys.UnreadCount", m_treeList, new UnreadCountEventArgs(m_itemType, count));
		}
	}
}
