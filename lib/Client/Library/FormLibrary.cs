using System;
using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Library.FormLibrary
{
	/// <summary>
	/// The client's message box: a small dialog with the text and one button per answer.
	/// </summary>
	public static class PELDEBEXMessageBox
	{
		public static DialogResult Show(string text)
		{
			return Show(null, text, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None);
		}

		public static DialogResult Show(string text, string caption)
		{
			return Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
		}

		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			using (var form = new frmMessageBox(text, caption, buttons))
				return form.ShowDialog(owner);
		}
	}

	public class frmMessageBox : Form
	{
		public frmMessageBox(string text, string caption, MessageBoxButtons buttons)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 130);
			Controls.Add(new Label { Text = text, Name = "m_lblText", Location = new Point(12, 12), Size = new Size(336, 70) });
			var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
			Controls.Add(panel);
			if (buttons == MessageBoxButtons.YesNo)
			{
				AddButton(panel, DialogResult.No, "Button.No");
				AcceptButton = AddButton(panel, DialogResult.Yes, "Button.Yes");
			}
			else AcceptButton = CancelButton = AddButton(panel, DialogResult.OK, "Button.OK");
		}

		public string Message
		{
			get { return Controls["m_lblText"].Text; }
		}

		private static Button AddButton(FlowLayoutPanel panel, DialogResult result, string key)
		{
			var button = new Button { Text = LanguageService.GetString(key), DialogResult = result, Name = "m_btn" + result };
			panel.Controls.Add(button);
			return button;
		}
	}

	/// <summary>
	/// Progress of a long job: a message, a bar, and Cancel where the job can be cancelled.
	/// </summary>
	public class frmProgress : Form
	{
		private readonly Label m_lblMessage = new Label { Location = new Point(12, 12), Size = new Size(336, 20) };
		private readonly ProgressBar m_progressBar = new ProgressBar { Location = new Point(12, 38), Size = new Size(336, 20) };
		private readonly Button m_btnCancel = new Button { Location = new Point(273, 68), Name = "m_btnCancel" };

		public event EventHandler CancelClicked;

		public frmProgress(bool ifCanCancel)
		{
			Text = LanguageService.GetString("Progress.Caption");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ControlBox = MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 100);
			m_btnCancel.Text = LanguageService.GetString("Button.Cancel");
			m_btnCancel.Enabled = ifCanCancel;
			m_btnCancel.Click += delegate
			{
				m_btnCancel.Enabled = false;
				if (CancelClicked != null) CancelClicked(this, EventArgs.Empty);
			};
			Controls.AddRange(new Control[] { m_lblMessage, m_progressBar, m_btnCancel });
		}

		public string Message
		{
			get { return m_lblMessage.Text; }
		}

		/// <summary>
		/// Shows the next step's message and moves the bar on by one step.
		/// </summary>
		public void step(string message)
		{
			m_lblMessage.Text = message;
			m_progressBar.Value = Math.Min(m_progressBar.Value + 10, m_progressBar.Maximum);
		}

		/// <summary>
		/// Shows a transfer's progress; may be called from any thread.
		/// </summary>
		public void SetProgress(long current, long total, string message)
		{
			if (!IsHandleCreated) return;
			BeginInvoke((MethodInvoker)delegate
			{
				m_lblMessage.Text = message;
				m_progressBar.Value = total <= 0 ? 0 : (int)Math.Min(100, current * 100 / total);
			});
		}
	}

	/// <summary>
	/// Edits the user's comment on an item.
	/// </summary>
	public class frmComment : Form
	{
		private readonly TextBox m_txtComment = new TextBox { Multiline = true, Dock = DockStyle.Fill, Name = "m_txtComment" };

		public frmComment(string comment)
		{
			Text = LanguageService.GetString("Comment.Caption");
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			ClientSize = new Size(360, 180);
			m_txtComment.Text = comment;
			var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
			var cancel = new Button { Text = LanguageService.GetString("Button.Cancel"), DialogResult = DialogResult.Cancel, Name = "m_btnCancel" };
			var ok = new Button { Text = LanguageService.GetString("Button.OK"), DialogResult = DialogResult.OK, Name = "m_btnOK" };
			panel.Controls.AddRange(new Control[] { cancel, ok });
			Controls.Add(m_txtComment);
			Controls.Add(panel);
			CancelButton = cancel;
		}

		public string Comment
		{
			get { return m_txtComment.Text; }
			set { m_txtComment.Text = value; }
		}
	}
}
