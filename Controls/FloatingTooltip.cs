/*
 * Shows a borderless, topmost tip window that fades in above a given screen point and fades out
 * when MoveTo gets a new point or the pointer moves over the tip. ShowAt sizes the window to its
 * text and starts the fade-in; MoveTo starts the fade-out, or waits on the hide timer until the
 * fade-in completes. Both fades share one timer whose direction follows isDisplaying, and the
 * Hidden event fires when the fade-out reaches zero opacity.
 */
namespace Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	
	/// <summary>
	/// Summary description for CustomToolTip.
	/// </summary>
	public class FloatingTooltip : System.Windows.Forms.Form
	{
        public delegate void ShowTipHandler(int x, int y, string text);
        public delegate void MoveHandler(int x, int y);
		private System.Windows.Forms.Label label;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer fadeTimer;
		private System.Windows.Forms.Timer hideTimer;

		private bool isDisplaying;
		private bool isVisible;
		private int x;
		private int y;

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();

		public FloatingTooltip()
		{
			InitializeComponent();

			this.Width = 0;
			this.Height = 0;
			// Showing and hiding at once creates the window before its first real use.
			this.Show();
			this.Hide();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
        [System.Runtime.InteropServices.DllImport("user32.Dll")]
        static extern IntPtr SetFocus(IntPtr hwnd);

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label = new System.Windows.Forms.Label();
			this.fadeTimer = new System.Windows.Forms.Timer(this.components);
			this.hideTimer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label.BackColor = System.Drawing.SystemColors.Info;
			this.label.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label.Font = new System.Drawing.Font("Trebuchet MS", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label.ForeColor = System.Drawing.SystemColors.InfoText;
			this.label.Location = new System.Drawing.Point(0, 0);
			this.label.Name = "label1";
			this.label.Size = new System.Drawing.Size(246, 190);
			this.label.TabIndex = 0;
            this.label.Text = "I realized the moment I fell into the fissure that the book would no be destroyed as I had planned.  It continued falling into that starry expanse, of which I had only a fleeting glimpse.  I have tried to speculate where it might have landed, but I must admit that such a conjecture is futile.  Still, questions about whose hands might one day hold my Myst book are unsettling to me.  I know my apprehensions might never be allayed, and so I close, realizing that perhaps the ending has not yet been written.";
			this.label.UseMnemonic = false;
			this.label.MouseMove += new System.Windows.Forms.MouseEventHandler(this.HandleLabelMouseMove);
			// 
			// timer1
			// 
			this.fadeTimer.Interval = 10;
			this.fadeTimer.Tick += new System.EventHandler(this.HandleFadeTick);
			// 
			// timer2
			// 
			this.hideTimer.Tick += new System.EventHandler(this.HandleHideTick);
			// 
			// CustomToolTip
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(246, 190);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(1, 1);
			this.Name = "CustomToolTip";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion
		public void ShowAt(int left, int top, string text)
		{
			if(isDisplaying) return;

			x = left;
			y = top;

			// The current foreground window is saved so focus can be handed back to it after Show.
			IntPtr fw = GetForegroundWindow();

			isVisible = false;
			isDisplaying = true;

			label.Text = text;
			int width;
			int height;
            StringFormat fmt = new StringFormat();
			Graphics gfx = label.CreateGraphics();
			SizeF size = new SizeF(250.0f, 250.0f);
			size = gfx.MeasureString(label.Text,label.Font,size,fmt);
			gfx.Dispose();
			fmt.Dispose();
			// Text is measured inside a 250 by 250 box and padded by 3 pixels; the window's bottom
			// edge sits at the given top, so height 40 at top 300 places it at 260.
			width = (int)(size.Width) + 3;
			height = (int)(size.Height) + 3;
			this.Size = new Size(width, height);
			this.Location = new Point(left, top-height);
			                      
			this.Opacity = (float)0.0;
            fadeTimer.Enabled = true;            	
			this.Show();
			if(fw!=IntPtr.Zero)
				SetFocus(fw);
		}
		public void MoveTo(int left, int top)
		{
			// A call with the stored coordinates is ignored, which is why the timer and mouse
			// handlers pass x-1 and y-1.
			if(x==left && y==top) return;
			if(!isDisplaying) return;

			if(!isVisible)
			{
				// Still fading in: the hide timer retries this move once the window is fully
				// visible.
				hideTimer.Enabled = true;
				return;
			}

			isDisplaying = false;
			fadeTimer.Enabled = true;
		}
		
		#region Custom Events
        private System.EventHandler hidden;
		public event System.EventHandler Hidden {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { hidden += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { hidden -= value; }
		}
		protected virtual void OnHidden(System.EventArgs e) 
		{
			if (hidden != null)
			{
				hidden(this, e);
			}
		}
		#endregion

		private void HandleFadeTick(object sender, System.EventArgs e)
		{
			float delta = 0.0f;
			// Each 10 ms tick moves opacity by 0.1, so a full fade takes about ten ticks.
			if(isDisplaying) delta = 0.1f;
			else delta = -0.1f;

			this.Opacity += delta;

			if(this.Opacity <= 0) 
			{
				this.Hide();
				fadeTimer.Enabled = false;
				this.OnHidden(new EventArgs());
			}
			if(this.Opacity >=1) 
			{
				isVisible = true;
				fadeTimer.Enabled = false;
			}
		}

		private void HandleHideTick(object sender, System.EventArgs e)
		{
			if(isVisible)
			{
				hideTimer.Enabled = false;
				this.MoveTo(x-1, y-1);
			}
		}

		private void HandleLabelMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.MoveTo(x-1, y-1);
		}
	}
}
