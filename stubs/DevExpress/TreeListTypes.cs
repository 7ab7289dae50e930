// Stand-in for the DevExpress TreeList helper types (columns, nodes, selection, options, event args), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraTreeList
{
	public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowOnlyInEditor }

	public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);
	public delegate void CustomDrawColumnHeaderEventHandler(object sender, CustomDrawColumnHeaderEventArgs e);

	// The previous and the new focused node.
	public class FocusedNodeChangedEventArgs : EventArgs
	{
		public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node) { OldNode = oldNode; Node = node; }
		public TreeListNode OldNode { get; }
		public TreeListNode Node { get; }
	}

	// What the header painter needs for one cell.
	public class HeaderObjectInfoArgs
	{
		public Graphics Graphics { get; set; }
		public Rectangle Bounds { get; set; }
		public string Caption { get; set; }
	}

	// Draws a header cell's background and border, not its caption.
	public class HeaderPainter
	{
		public virtual void DrawObject(HeaderObjectInfoArgs e)
		{
			Rectangle r = e.Bounds;
			if (r.Width <= 0 || r.Height <= 0) return;
			using (var b = new LinearGradientBrush(r, SystemColors.Window, SystemColors.Control, 90f)) e.Graphics.FillRectangle(b, r);
			e.Graphics.DrawLine(SystemPens.ControlDark, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
			e.Graphics.DrawLine(SystemPens.ControlDark, r.Right - 1, r.Top + 3, r.Right - 1, r.Bottom - 4);
		}
	}

	// Raised for each header cell (Column null for the empty area right of the last one).
	public class CustomDrawColumnHeaderEventArgs : EventArgs
	{
		public TreeListColumn Column { get; internal set; }
		public Graphics Graphics => ObjectArgs.Graphics;
		public Rectangle Bounds => ObjectArgs.Bounds;
		public Rectangle CaptionRect { get; internal set; }
		public HeaderObjectInfoArgs ObjectArgs { get; internal set; }
		public HeaderPainter Painter { get; internal set; }
		public bool Handled { get; set; }
	}

	// The designer's appearance settings; TreeList paints with Empty, Row, EvenRow, OddRow, FocusedRow, SelectedRow, HorzLine, VertLine.
	public class TreeListAppearanceCollection
	{
		public AppearanceObject Empty { get; } = new AppearanceObject();
		public AppearanceObject EvenRow { get; } = new AppearanceObject();
		public AppearanceObject FocusedCell { get; } = new AppearanceObject();
		public AppearanceObject FocusedRow { get; } = new AppearanceObject();
		public AppearanceObject FooterPanel { get; } = new AppearanceObject();
		public AppearanceObject GroupButton { get; } = new AppearanceObject();
		public AppearanceObject GroupFooter { get; } = new AppearanceObject();
		public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
		public AppearanceObject HorzLine { get; } = new AppearanceObject();
		public AppearanceObject OddRow { get; } = new AppearanceObject();
		public AppearanceObject Preview { get; } = new AppearanceObject();
		public AppearanceObject Row { get; } = new AppearanceObject();
		public AppearanceObject SelectedRow { get; } = new AppearanceObject();
		public AppearanceObject TreeLine { get; } = new AppearanceObject();
		public AppearanceObject VertLine { get; } = new AppearanceObject();
	}

	public class TreeListOptionsBehavior
	{
		public bool AutoMoveRowFocus { get; set; }
		public bool Editable { get; set; } = true;
		public bool MoveOnEdit { get; set; }
		public bool ResizeNodes { get; set; } = true;
		public bool DragNodes { get; set; }
	}

	public class TreeListOptionsMenu
	{
		public bool EnableColumnMenu { get; set; } = true;
		public bool EnableFooterMenu { get; set; } = true;
	}

	// MultiSelect is honoured (Ctrl/Shift clicks and Shift keys).
	public class TreeListOptionsSelection
	{
		public bool EnableAppearanceFocusedCell { get; set; } = true;
		public bool MultiSelect { get; set; }
	}

	// EnableAppearanceEvenRow/OddRow and ShowVertLines are honoured.
	public class TreeListOptionsView
	{
		public bool AutoCalcPreviewLineCount { get; set; }
		public bool EnableAppearanceEvenRow { get; set; }
		public bool EnableAppearanceOddRow { get; set; }
		public bool ShowButtons { get; set; } = true;
		public bool ShowFocusedFrame { get; set; } = true;
		public bool ShowIndicator { get; set; } = true;
		public bool ShowPreview { get; set; }
		public bool ShowRoot { get; set; } = true;
		public bool ShowVertLines { get; set; } = true;
	}

	// AllowSort and FixedWidth are honoured.
	public class TreeListOptionsColumn
	{
		public bool AllowEdit { get; set; } = true;
		public bool AllowFocus { get; set; } = true;
		public bool AllowMove { get; set; } = true;
		public bool AllowMoveToCustomizationForm { get; set; } = true;
		public bool AllowSize { get; set; } = true;
		public bool AllowSort { get; set; } = true;
		public bool FixedWidth { get; set; }
		public bool ReadOnly { get; set; }
		public bool ShowInCustomizationForm { get; set; } = true;
	}

	// One column: the field it shows, its caption, relative width, format and sort.
	public class TreeListColumn
	{
		string m_caption = "";
		int m_width = 75;
		bool m_visible = true;
		SortOrder m_sortOrder;

		public string FieldName { get; set; } = "";
		public string Caption { get { return m_caption; } set { m_caption = value; TreeList?.Invalidate(); } }
		public int Width { get { return m_width; } set { m_width = Math.Max(0, value); TreeList?.Invalidate(); } }
		public bool Visible { get { return m_visible; } set { m_visible = value; TreeList?.Invalidate(); } }
		public RepositoryItem ColumnEdit { get; set; }
		public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
		public FormatInfo Format { get; } = new FormatInfo();
		public TreeList TreeList { get; internal set; }

		public SortOrder SortOrder
		{
			get { return m_sortOrder; }
			set { if (m_sortOrder == value) return; m_sortOrder = value; TreeList?.OnSortChanged(); }
		}
	}

	public class TreeListColumnCollection : Collection<TreeListColumn>
	{
		readonly TreeList m_tree;
		internal TreeListColumnCollection(TreeList tree) { m_tree = tree; }

		public TreeListColumn this[string fieldName] => this.FirstOrDefault(c => c.FieldName == fieldName);

		protected override void InsertItem(int index, TreeListColumn item)
		{
			item.TreeList = m_tree;
			base.InsertItem(index, item);
			m_tree.OnSortChanged();
		}

		protected override void RemoveItem(int index)
		{
			this[index].TreeList = null;
			base.RemoveItem(index);
			m_tree.OnSortChanged();
		}

		protected override void ClearItems()
		{
			foreach (TreeListColumn c in this) c.TreeList = null;
			base.ClearItems();
			m_tree.OnSortChanged();
		}
	}

	// One row of the list; it shows a DataRow.
	public class TreeListNode
	{
		internal readonly int m_seq;
		bool m_visible = true;

		/// <summary>
		/// Nodes here carry no children or parent, unlike DevExpress nodes, which form a tree
		/// through their Nodes and ParentNode members.
		/// </summary>
		internal TreeListNode(TreeList tree, DataRow row, int seq) { TreeList = tree; Row = row; m_seq = seq; }

		public TreeList TreeList { get; internal set; }
		public DataRow Row { get; }
		public object Tag { get; set; }
		public bool Visible { get { return m_visible; } set { if (m_visible == value) return; m_visible = value; TreeList?.OnNodesChanged(); } }

		/// <summary>
		/// This stub takes only a field name, while the DevExpress GetValue also accepts a
		/// TreeListColumn or a column index.
		/// </summary>
		public object GetValue(string fieldName)
		{
			if (Row == null || Row.RowState == DataRowState.Deleted || !Row.Table.Columns.Contains(fieldName)) return null;
			return Row[fieldName];
		}
	}

	// The selected nodes in the order they were selected; changes raise TreeList.SelectionChanged.
	public class TreeListMultiSelection : IEnumerable<TreeListNode>
	{
		readonly TreeList m_tree;
		internal List<TreeListNode> m_list = new List<TreeListNode>();
		internal TreeListMultiSelection(TreeList tree) { m_tree = tree; }

		public int Count => m_list.Count;
		public TreeListNode this[int index] => m_list[index];
		public bool Contains(TreeListNode node) => m_list.Contains(node);
		public void Set(TreeListNode node) => m_tree.SetSelection(new[] { node }, true);
		public void Add(TreeListNode node) => m_tree.SetSelection(m_list.Concat(new[] { node }), true);
		public void Remove(TreeListNode node) => m_tree.SetSelection(m_list.Where(n => n != node), true);
		public void Clear() => m_tree.SetSelection(new TreeListNode[0], true);
		public IEnumerator<TreeListNode> GetEnumerator() => m_list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
