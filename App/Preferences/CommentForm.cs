/*
 * A read-only comment window whose behaviour depends on one interactive flag set from outside.
 * While the flag is true, key presses go to the controller, the corner grip resizes the window by
 * dragging, and the close button asks the main view to toggle the window. While it is false, those
 * inputs are ignored and WndProc pins the visible window to its current bounds. ShowComment can be
 * called from any thread and writes the text on the UI thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace App.Preferences
{
	public class CommentForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Panel panelResize;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		System.ComponentModel.Container components = null;

		AppController controller;
		/// <summary>
		/// Starts false, so until SetInteractive(true) the form ignores keys, drags and close
		/// requests.
		/// </summary>
		bool interactive;
		/// <summary>
		/// Cursor-to-corner offsets recorded on mouse-down and reused on every drag move.
		/// </summary>
		int panelResizex=0;
		int panelResizey=0;

		internal CommentForm(AppController controller)
		{
			this.controller = controller;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CommentForm));
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.panelResize = new System.Windows.Forms.Panel();
			this.panelBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBox1.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.textBox1.Location = new System.Drawing.Point(0, 0);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.Size = new System.Drawing.Size(294, 109);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "";
			// 
			// panelBottom
			// 
			this.panelBottom.Controls.Add(this.panelResize);
			this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelBottom.Location = new System.Drawing.Point(0, 109);
			this.panelBottom.Name = "panelBottom";
			this.panelBottom.Size = new System.Drawing.Size(294, 17);
			this.panelBottom.TabIndex = 1;
			// 
			// panelResize
			// 
			this.panelResize.BackColor = System.Drawing.Color.Transparent;
			this.panelResize.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelResize.BackgroundImage")));
			this.panelResize.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
			this.panelResize.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelResize.Location = new System.Drawing.Point(277, 0);
			this.panelResize.Name = "panelResize";
			this.panelResize.Size = new System.Drawing.Size(17, 17);
			this.panelResize.TabIndex = 0;
			this.panelResize.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelResize_MouseUp);
			this.panelResize.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelResize_MouseMove);
			this.panelResize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelResize_MouseDown);
			// 
			// CommentForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(294, 126);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.panelBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 150);
			this.Name = "CommentController";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "  Comments";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CommentForm_KeyDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CommentForm_Closing);
			this.Activated += new System.EventHandler(this.CommentForm_Activated);
			this.panelBottom.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void CommentForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Keys are forwarded only while the window is in the state set by SetInteractive(true).
			if(!IsInteractive()) return;
			controller.HandleKeyDown(sender,e); 
		}

		private delegate void SetTextCallback(string text);
		public void ShowComment(string text)
		{
			if(textBox1.InvokeRequired)
			{
				// Cross-thread calls are queued onto the UI thread and return without waiting.
				textBox1.BeginInvoke(new SetTextCallback(this.ShowComment), new object[]{text});
				return;
			}
			textBox1.Text = global::Layout.LineEndings.ToCrLf(text);
			// Clearing the selection after replacing the text leaves the caret at the start with
			// nothing highlighted.
			textBox1.SelectionStart=0;
			textBox1.SelectionLength=0;
		}

		#region Resize
		bool isResize=false;
		private void panelResize_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(!IsInteractive()) return;
			isResize=true;
			// Records how far the cursor is from the bottom-right corner, so dragging keeps that
			// distance instead of jumping the corner to the cursor.
			panelResizex = Left+Width-Control.MousePosition.X;
			panelResizey = Top+Height-Control.MousePosition.Y;
		}

		private void panelResize_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Not gated on the flag, so a drag always ends on release even if interactivity was
			// switched off during it.
			isResize = false;
		}

		private void panelResize_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(!IsInteractive()) return;
			if(isResize)
			{
				// Example: Left 100, Width 300, cursor at 390 on mouse-down gives offset 10;
				// moving the cursor to 450 gives width 450+10-100 = 360. MinimumSize (300x150)
				// stops it shrinking further.
				int newWidth = Control.MousePosition.X+panelResizex-Left;
				int newHeight = Control.MousePosition.Y+panelResizey-Top;
				Size = new Size(newWidth, newHeight);
			}
		}
		#endregion

		internal bool IsInteractive()
		{
			return interactive;
		}

		internal void SetInteractive(bool value)
		{
			interactive = value;
		}

		private void CommentForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The window is never really closed. Closing becomes a toggle through the controller,
			// so the same instance can be shown again.
			e.Cancel=true;
			if(!IsInteractive()) return;
			controller.MainView.ToggleCommentWindow(this, new EventArgs());
		}

		private void CommentForm_Activated(object sender, System.EventArgs e)
		{
			// Activation is reported whatever the interactive flag says.
			controller.WindowActivated(this);
		}


		/// <summary>
		/// 70 is 0x46, the Win32 WM_WINDOWPOSCHANGING message id.
		/// </summary>
		const int WM_WINDOWPOSCHANGING=70;

		/// <summary>
		/// Sequential layout matches the native WINDOWPOS record, so lParam can be read and
		/// rewritten in place.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		private struct WindowPos
		{
			public IntPtr Handle; 
			public IntPtr InsertAfter;
			public int X;
			public int Y;
			public int Width;
			public int Height;
			public uint Flags;
		}

		
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			int msg = m.Msg;
			switch(msg)
			{
				// While the flag is false and the window is visible, every attempted move or
				// resize is rewritten to the current bounds, which freezes the window in place.
				case WM_WINDOWPOSCHANGING:
					if(!IsInteractive() && Visible)
					{
						WindowPos wp = (WindowPos) System.Runtime.InteropServices.Marshal.PtrToStructure(m.LParam, typeof(WindowPos));
						wp.X=Left; wp.Y=Top; wp.Width=Width; wp.Height=Height;
						System.Runtime.InteropServices.Marshal.StructureToPtr(wp,m.LParam,false);
						return;
					}
					break;
			}
			base.WndProc(ref m);
		}
	}
}
