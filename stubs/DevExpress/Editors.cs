// Stand-in for the DevExpress editor repository items and utility types (ToolTipController, FormatInfo, AppearanceObject), written for this project.
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
	public enum BorderStyles { Default, NoBorder, Simple }
	public enum PictureSizeMode { Clip, Stretch, Zoom }
}

namespace DevExpress.XtraEditors.Repository
{
	// Settings of an in-place editor; only stored.
	public class RepositoryItem
	{
		public string Name { get; set; }
	}

	public class RepositoryItemPictureEdit : RepositoryItem
	{
		public BorderStyles BorderStyle { get; set; }
		public PictureSizeMode SizeMode { get; set; }
	}

	public class RepositoryItemProgressBar : RepositoryItem, ISupportInitialize
	{
		public void BeginInit() { }
		public void EndInit() { }
	}
}

namespace DevExpress.Utils
{
	public enum FormatType { None, Numeric, DateTime, Custom }

	// Placeholder component; tool tips come from the tool strips themselves.
	public class ToolTipController : Component
	{
		public ToolTipController() { }
		public ToolTipController(IContainer container) { container?.Add(this); }
	}

	// How a column turns its values into text.
	public class FormatInfo
	{
		public FormatType FormatType { get; set; }
		public string FormatString { get; set; } = "";
	}

	// Colours of one painted element; each is used only when its Use flag is set.
	public class AppearanceObject
	{
		public Color BackColor { get; set; }
		public Color BorderColor { get; set; }
		public Color ForeColor { get; set; }
		public AppearanceOptions Options { get; } = new AppearanceOptions();
	}

	public class AppearanceOptions
	{
		public bool UseBackColor { get; set; }
		public bool UseBorderColor { get; set; }
		public bool UseForeColor { get; set; }
	}
}
