/*
 * Shows debug text in a list box that fills a resizable form, one entry per line. AppendLines and
 * ClearMessages may be called from any thread; off the UI thread they queue themselves with
 * BeginInvoke and return before the work runs.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace Controls
{
	public class DebugWindow : System.Windows.Forms.Form
	{
		public delegate void AppendLineHandler(string text);

		public delegate void ClearHandler();

		#region variables
		private System.Windows.Forms.ListBox listBox;
		private System.ComponentModel.Container components = null;
		#endregion

		public DebugWindow()
		{
			InitializeComponent();
			ClearMessages();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public void AppendLines(string text)
		{
			if (InvokeRequired)
			{
				// Casting the string[] to object[] makes text the single argument of the queued
				// call.
				BeginInvoke(new DebugWindow.AppendLineHandler(AppendLines), (object[])new string[]{text});
				return;
			}
			// Trimming runs before the new lines are added, so one large append can leave more
			// than 500 entries.
			while (listBox.Items.Count > 500) // keep only 500 lines of information
			{
				listBox.Items.RemoveAt(0);
			}
			// Bare "\n" becomes "\r\n"; an existing "\r\n" first becomes "\r\r\n", which the next
			// step folds back to "\r\n".
			text = text.Replace("\n", "\r\n");
			text = text.Replace("\r\r", "\r");
			if (text.Length >= 2)
			{
				// E.g. "a\nb\n" becomes "a\r\nb\r\n", then "a\r\nb", and splits into "a" and "b"
				// with no empty last entry.
				text = text.Substring(0, text.Length - 2); // remove last empty one
			}
			string[] lines = text.Split(new string[] { "\r\n", "\r" }, StringSplitOptions.None);
			foreach (string line in lines)
			{
				listBox.Items.Add(line);
			}

			listBox.SelectedIndex = listBox.Items.Count - 1; // this is for auto-scroll
			listBox.SelectedIndex = -1; // and deselect
		}
		public void ClearMessages()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new DebugWindow.ClearHandler(ClearMessages), (object[])null);
				return;
			}
			listBox.Items.Clear();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.listBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			//
			// listBox1
			//
			this.listBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBox.HorizontalScrollbar = true;
			this.listBox.IntegralHeight = false;
			this.listBox.Location = new System.Drawing.Point(0, 0);
			this.listBox.Name = "listBox1";
			this.listBox.ScrollAlwaysVisible = true;
			this.listBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBox.Size = new System.Drawing.Size(496, 253);
			this.listBox.TabIndex = 0;
			//
			// DebugWindow
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(496, 270);
			this.Controls.Add(this.listBox);
			this.DockPadding.Bottom = 17;
			this.Name = "DebugWindow";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Debug Window";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
