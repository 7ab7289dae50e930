/*
 * Adapts the generic mark-read worker to new-recording events: the constructor fills two inherited
 * fields with the given tree list and the recording item type.
 */
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Recording.Action.EventArgs;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Recording.LogPanel
{
    public class MarkReadWorker : PELDEBEX.Library.BaseWorker.MarkReadWorker<NewRecordingEventArgs>
    {
        #region Constructor

        /// <summary>
        /// The tree list is stored as given, without a null check.
        /// </summary>
        public MarkReadWorker(ctrlBaseTreeList<NewRecordingEventArgs> treeList)
        {
            m_treeList = treeList;
            m_itemType = ItemType.Recording;
        }

        #endregion
    }
}
