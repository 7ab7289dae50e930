// Stand-in for the DevExpress bar controls (BarManager, Bar, BarButtonItem, PopupMenu), written for this project.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
	public enum BarLinkUserDefines { None, PaintStyle }
	public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
	public enum BarButtonStyle { Default, Check }
	public enum BarCanDockStyle { All, Top, Bottom, Left, Right, Floating }
	public enum BarDockStyle { None, Top, Bottom, Left, Right }
	public enum BarItemVisibility { Always, Never }

	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	// Names the item whose link was clicked.
	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item) { Item = item; }
		public BarItem Item { get; }
	}

	// Turns top-docked bars into ToolStrips on Form and popup menus into ContextMenuStrips.
	public class BarManager : Component, ISupportInitialize
	{
		readonly List<ToolStrip> m_strips = new List<ToolStrip>();
		ImageList m_images;
		int m_update;

		public BarManager() { }
		public BarManager(IContainer container) { container?.Add(this); }

		public List<Bar> Bars { get; } = new List<Bar>();
		public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
		public List<BarItem> Items { get; } = new List<BarItem>();
		public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
		public Control Form { get; set; }
		public int MaxItemId { get; set; }
		public ToolTipController ToolTipController { get; set; }
		public ImageList Images
		{
			get { return m_images; }
			set { m_images = value; foreach (BarItem i in Items) i.Sync(); }
		}

		public void BeginUpdate() { m_update++; }
		public void EndUpdate() { if (m_update > 0) m_update--; }
		public void BeginInit() { }

		public void EndInit()
		{
			if (Form == null) return;
			foreach (Bar b in Bars)
			{
				if (b.DockStyle != BarDockStyle.Top || b.m_strip != null) continue;
				b.m_strip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, Name = b.BarName, Text = b.Text };
				Fill(b.m_strip, b.LinksPersistInfo, false);
				Form.Controls.Add(b.m_strip);
			}
		}

		public void SetPopupContextMenu(Control control, PopupMenu menu)
		{
			ContextMenuStrip s = null;
			if (menu != null)
			{
				s = new ContextMenuStrip { Name = menu.Name };
				Fill(s, menu.LinksPersistInfo, true);
			}
			control.ContextMenuStrip = s;
		}

		void Fill(ToolStrip s, List<LinkPersistInfo> links, bool menu)
		{
			m_strips.Add(s);
			foreach (LinkPersistInfo l in links)
			{
				BarItem i = l.Item;
				if (i == null) continue;
				if (!Items.Contains(i)) Items.Add(i);
				if (l.BeginGroup && s.Items.Count > 0) s.Items.Add(i.Track(this, new ToolStripSeparator(), l));
				s.Items.Add(i.Track(this, menu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton { DisplayStyle = ToolStripItemDisplayStyle.ImageAndText }, l));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) foreach (ToolStrip s in m_strips.ToArray()) s.Dispose();
			base.Dispose(disposing);
		}
	}

	// A bar's settings; the manager builds a ToolStrip for it.
	public class Bar
	{
		internal ToolStrip m_strip;
		public string BarName { get; set; }
		public BarCanDockStyle CanDockStyle { get; set; }
		public int DockCol { get; set; }
		public int DockRow { get; set; }
		public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
		public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();
		public BarOptions OptionsBar { get; } = new BarOptions();
		public string Text { get; set; }
	}

	public class BarOptions
	{
		public bool DisableClose { get; set; }
		public bool DisableCustomization { get; set; }
		public bool RotateWhenVertical { get; set; }
		public bool UseWholeRow { get; set; }
	}

	// A command shown by any number of links (tool strip buttons, menu items); every change reaches them all.
	public class BarItem
	{
		readonly List<ToolStripItem> m_links = new List<ToolStripItem>();
		BarManager m_manager;
		string m_caption = "", m_hint = "";
		int m_imageIndex = -1, m_imageFor = -1;
		bool m_enabled = true;
		BarItemVisibility m_visibility;
		Image m_image;
		ImageList m_imageList;

		public string Caption { get { return m_caption; } set { m_caption = value; Sync(); } }
		public string Hint { get { return m_hint; } set { m_hint = value; Sync(); } }
		public int Id { get; set; }
		public string Name { get; set; }
		public int ImageIndex { get { return m_imageIndex; } set { m_imageIndex = value; Sync(); } }
		public bool Enabled { get { return m_enabled; } set { m_enabled = value; Sync(); } }
		public BarItemVisibility Visibility { get { return m_visibility; } set { m_visibility = value; Sync(); } }
		public event ItemClickEventHandler ItemClick;

		// What a click on a link does; nothing while the item is disabled or hidden.
		public void PerformClick()
		{
			if (m_enabled && m_visibility == BarItemVisibility.Always) OnLinkClick();
		}

		internal virtual void OnLinkClick() { ItemClick?.Invoke(this, new ItemClickEventArgs(this)); }

		internal void Sync() { foreach (ToolStripItem t in m_links) SyncLink(t); }

		internal virtual void SyncLink(ToolStripItem t)
		{
			t.Available = m_visibility == BarItemVisibility.Always && ((LinkPersistInfo)t.Tag).Visible;
			if (t is ToolStripSeparator) return;
			t.Text = m_caption;
			t.ToolTipText = m_hint;
			t.Enabled = m_enabled;
			ImageList il = m_manager?.Images;
			if (il != m_imageList || m_imageIndex != m_imageFor)
			{
				m_imageList = il;
				m_imageFor = m_imageIndex;
				m_image = il != null && m_imageIndex >= 0 && m_imageIndex < il.Images.Count ? il.Images[m_imageIndex] : null;
			}
			t.Image = m_image;
		}

		internal ToolStripItem Track(BarManager manager, ToolStripItem t, LinkPersistInfo link)
		{
			m_manager = manager;
			t.Tag = link;
			t.Name = Name;
			if (!(t is ToolStripSeparator)) t.Click += (s, e) => PerformClick();
			t.Disposed += (s, e) => m_links.Remove(t);
			m_links.Add(t);
			SyncLink(t);
			return t;
		}
	}

	// A push button, or with ButtonStyle Check a toggle whose clicks flip Down.
	public class BarButtonItem : BarItem
	{
		bool m_down;
		public BarButtonStyle ButtonStyle { get; set; }
		public event ItemClickEventHandler DownChanged;

		public bool Down
		{
			get { return m_down; }
			set
			{
				if (m_down == value) return;
				m_down = value;
				Sync();
				DownChanged?.Invoke(this, new ItemClickEventArgs(this));
			}
		}

		internal override void OnLinkClick()
		{
			if (ButtonStyle == BarButtonStyle.Check) Down = !Down;
			else base.OnLinkClick();
		}

		internal override void SyncLink(ToolStripItem t)
		{
			base.SyncLink(t);
			if (t is ToolStripButton b) b.Checked = m_down;
			else if (t is ToolStripMenuItem m) m.Checked = m_down;
		}
	}

	// Designer placeholder; the tool strips dock themselves.
	public class BarDockControl : Control
	{
		public BarDockControl() { TabStop = false; }
	}

	// A list of links that the manager turns into a ContextMenuStrip.
	public class PopupMenu : Component, ISupportInitialize
	{
		public PopupMenu() { }
		public PopupMenu(IContainer container) { container?.Add(this); }
		public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();
		public BarManager Manager { get; set; }
		public string Name { get; set; }
		public void BeginInit() { }
		public void EndInit() { }
	}

	// One link of a bar or popup menu: the item, whether a group starts before it, whether it shows.
	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item) : this(item, false) { }
		public LinkPersistInfo(BarItem item, bool beginGroup) : this(BarLinkUserDefines.None, item, "", beginGroup, true, true, 0, null, BarItemPaintStyle.Standard) { }
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, BarItemPaintStyle paintStyle) : this(userDefine, item, "", false, true, true, 0, null, paintStyle) { }

		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string keyTip, bool beginGroup, bool visible, bool userVisible, int width, object shortcut, BarItemPaintStyle paintStyle)
		{
			Item = item;
			BeginGroup = beginGroup;
			Visible = visible;
			PaintStyle = paintStyle;
		}

		public BarItem Item { get; }
		public bool BeginGroup { get; }
		public bool Visible { get; }
		public BarItemPaintStyle PaintStyle { get; }
	}
}
