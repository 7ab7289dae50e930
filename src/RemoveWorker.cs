/*
 * Binds the generic remove worker to recordings by giving it the tree list and the recording item
 * kind, adding no behavior of its own.
 */
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Recording.LogPanel
{
	public class RemoveWorker : global::PELDEBEX.Library.BaseWorker.RemoveWorker<NewRecordingEventArgs>
	{
		public RemoveWorker(ctrlBaseTreeList<NewRecordingEventArgs> treeList)
		{
			m_treeList = treeList;
			m_itemType = ItemType.Recording;
		}
	}
}
