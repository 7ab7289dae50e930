using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList;

namespace PELDEBEX.Library.BaseTreeList
{
	/// <summary>
	/// What the generic list and workers need of an item.
	/// </summary>
	public interface ITreeListItem
	{
		Guid ItemId { get; }
		/// <summary>The row's unique key.</summary>
		string UID { get; }
		bool IsRead { get; set; }
		/// <summary>The local file, once downloaded.</summary>
		string BinaryFilePath { get; set; }
	}

	/// <summary>
	/// The panel a list belongs to: it supplies the schema, the rows and what is visible.
	/// </summary>
	public interface ITreeListHost<T> where T : class, ITreeListItem
	{
		ctrlBaseTreeList<T> TreeList { get; }
		void InitArgs();
		void AfterInit();
		DataTable GetDataTable();
		bool GetDataRow(T args, DataRow row);
		void CustomizeColumns();
		bool IsArgsVisible(T args);
		bool IsFilteringAllowed();
	}

	public delegate void NodesEventHandler<T>(object sender, IList<T> objects, KeyEventArgs e);

	/// <summary>
	/// A list of items, one row each, filled and filtered by its host.
	/// </summary>
	public class ctrlBaseTreeList<T> : TreeList where T : class, ITreeListItem
	{
		private static readonly string[] m_hiddenFields = { "UID", "ParentID", "ImageIndex" };
		private readonly Dictionary<string, TreeListNode> m_nodes = new Dictionary<string, TreeListNode>();
		private ITreeListHost<T> m_host;
		private DataTable m_table;
		private Font m_boldFont;

		public ctrlBaseTreeList()
		{
			FocusedNodeChanged += (sender, e) => PostAsync(() => { if (AsyncFocusedNodeChanged != null) AsyncFocusedNodeChanged(this, e); });
			SelectionChanged += (sender, e) => PostAsync(() => { if (AsyncSelectionChanged != null) AsyncSelectionChanged(this, e); });
		}

		/// <summary>Raised on the UI thread after the focus changed, unless loading.</summary>
		public event FocusedNodeChangedEventHandler AsyncFocusedNodeChanged;
		/// <summary>Raised on the UI thread after the selection changed, unless loading.</summary>
		public event EventHandler AsyncSelectionChanged;
		/// <summary>Raised on Enter with the selection, when EnableKeyEvents.</summary>
		public event NodesEventHandler<T> KeyOpen;
		/// <summary>Raised on Delete with the selection, when EnableKeyEvents.</summary>
		public event NodesEventHandler<T> KeyDelete;
		/// <summary>Raised with the items whose highlight (unread state) changed.</summary>
		public event NodesEventHandler<T> NodesHighlighted;
		/// <summary>Raised when items are added, updated, removed or highlighted.</summary>
		public event EventHandler ArgsChanged;

		/// <summary>Unread rows are drawn highlighted.</summary>
		public bool EnableHighlight { get; set; }
		public bool EnableKeyEvents { get; set; }
		public bool IfLoading { get; set; }

		/// <summary>
		/// Builds the table, lets the host load its items, then customizes the columns.
		/// </summary>
		public void LoadData(ITreeListHost<T> host)
		{
			m_host = host;
			IfLoading = true;
			try
			{
				m_table = host.GetDataTable();
				Columns.Clear();
				foreach (DataColumn column in m_table.Columns)
					if (!m_hiddenFields.Contains(column.ColumnName))
						Columns.Add(new TreeListColumn { FieldName = column.ColumnName, Caption = column.ColumnName });
				host.InitArgs();
				host.CustomizeColumns();
			}
			finally
			{
				IfLoading = false;
			}
			host.AfterInit();
		}

		public IList<T> AllArgs
		{
			get { return m_nodes.Values.Select(node => (T)node.Tag).ToList(); }
		}

		public T FocusedArgs
		{
			get { return FindArgs(FocusedNode); }
		}

		public IList<T> SelectionArgs
		{
			get
			{
				var list = new List<T>();
				for (int i = 0; i < Selection.Count; i++) list.Add(FindArgs(Selection[i]));
				return list;
			}
		}

		public T FindArgs(string uid)
		{
			TreeListNode node;
			return m_nodes.TryGetValue(uid, out node) ? (T)node.Tag : null;
		}

		public T FindArgs(TreeListNode node)
		{
			return node == null ? null : (T)node.Tag;
		}

		/// <summary>
		/// Adds the item's row; a second item with the same UID throws.
		/// </summary>
		public void AddArgs(T args)
		{
			DataRow row = m_table.NewRow();
			m_host.GetDataRow(args, row);
			m_table.Rows.Add(row);
			TreeListNode node = AppendNode(row);
			node.Tag = args;
			node.Visible = m_host.IsArgsVisible(args);
			m_nodes[args.UID] = node;
			RefreshArgs(true);
		}

		/// <summary>
		/// Puts args in the place of the item with its UID; refreshRow fills the row again,
		/// refilter decides its visibility again.
		/// </summary>
		public void UpdateArgs(T args, bool refilter, bool refreshRow)
		{
			TreeListNode node;
			if (!m_nodes.TryGetValue(args.UID, out node)) return;
			node.Tag = args;
			if (refreshRow) m_host.GetDataRow(args, node.Row);
			if (refilter) node.Visible = m_host.IsArgsVisible(args);
			RefreshArgs(true);
		}

		public void RemoveArgs(T args)
		{
			TreeListNode node;
			if (!m_nodes.TryGetValue(args.UID, out node)) return;
			m_nodes.Remove(args.UID);
			DeleteNode(node);
			m_table.Rows.Remove(node.Row);
			RefreshArgs(true);
		}

		/// <summary>
		/// Shows exactly the items the host allows; the focus moves to the top when its row went.
		/// </summary>
		public void RefreshFilter()
		{
			foreach (TreeListNode node in m_nodes.Values) node.Visible = m_host.IsArgsVisible((T)node.Tag);
			RefreshArgs(false);
			if (FocusedNode == null) MoveFocusToTop();
		}

		public void MoveFocusToTop()
		{
			FocusedNode = VisibleNodes.FirstOrDefault();
			if (FocusedNode == null) Selection.Clear();
		}

		public void HighlightArgs(T args, bool highlight)
		{
			HighlightArgsRange(new List<T> { args }, highlight);
		}

		/// <summary>
		/// Highlighted means unread. Raises NodesHighlighted with the items that changed.
		/// </summary>
		public void HighlightArgsRange(IList<T> list, bool highlight)
		{
			List<T> changed = list.Where(args => args.IsRead == highlight).ToList();
			foreach (T args in changed) args.IsRead = !highlight;
			RefreshArgs(true);
			if (changed.Count > 0 && NodesHighlighted != null) NodesHighlighted(this, changed, null);
		}

		protected override Font GetNodeFont(TreeListNode node)
		{
			if (!EnableHighlight || FindArgs(node).IsRead) return base.GetNodeFont(node);
			return m_boldFont ?? (m_boldFont = new Font(Font, FontStyle.Bold));
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!EnableKeyEvents) return;
			NodesEventHandler<T> handler = e.KeyCode == Keys.Enter ? KeyOpen : e.KeyCode == Keys.Delete ? KeyDelete : null;
			if (handler == null) return;
			e.Handled = true;
			handler(this, SelectionArgs, e);
		}

		private void RefreshArgs(bool ifArgsChanged)
		{
			RefreshNodes();
			if (ifArgsChanged && ArgsChanged != null) ArgsChanged(this, EventArgs.Empty);
		}

		private void PostAsync(Action action)
		{
			if (IfLoading) return;
			if (IsHandleCreated) BeginInvoke(action);
			else action();
		}
	}
}
