/*
 * Provides an integer counter made of a text box and a vertical scroll bar, with Value kept
 * between Minimum and Maximum. Typed digits are committed on Enter or when the text box loses
 * focus, and the scroll arrows step the value by one. Every path goes through the Value setter,
 * which rejects out-of-range numbers and writes accepted ones back to the text box.
 */
namespace Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for CounterUpDown.
	/// </summary>
	public class CounterUpDown : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.VScrollBar scrollBar;
		private System.ComponentModel.Container components = null;
		private int minimum = 0;
		private int maximum = 100;
		private int currentValue = 50;

		public CounterUpDown()
		{
			this.InitializeComponent();
			textBox.Text = scrollBar.Value.ToString();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified)
		{
			// Height is forced to 20 whatever the caller or layout asks for, so the control stays
			// one text line tall.
			base.SetBoundsCore (x, y, width, 20, specified);
		}		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox = new System.Windows.Forms.TextBox();
			this.scrollBar = new System.Windows.Forms.VScrollBar();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox.Dock = System.Windows.Forms.DockStyle.Left;
			this.textBox.Location = new System.Drawing.Point(0, 0);
			this.textBox.Name = "textBox1";
			this.textBox.Size = new System.Drawing.Size(133, 20);
			this.textBox.TabIndex = 15;
			this.textBox.Text = "";
			this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HandleTextKeyDown);
			this.textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.HandleTextKeyPress);
			this.textBox.Leave += new System.EventHandler(this.HandleTextLeave);
			// 
			// vScrollBar1
			// 
			this.scrollBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.scrollBar.LargeChange = 1;
			this.scrollBar.Location = new System.Drawing.Point(133, 0);
			this.scrollBar.Name = "vScrollBar1";
			this.scrollBar.Size = new System.Drawing.Size(17, 20);
			this.scrollBar.TabIndex = 14;
			this.scrollBar.Value = 50;
			this.scrollBar.ValueChanged += new System.EventHandler(this.HandleScrollValueChanged);
			this.scrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.HandleScroll);
			// 
			// CounterUpDown
			// 
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.scrollBar);
			this.Name = "CounterUpDown";
			this.Size = new System.Drawing.Size(150, 20);
			this.ResumeLayout(false);
		}
		#endregion

		void HandleScrollValueChanged(object sender, System.EventArgs e)
		{
		}
		void HandleTextKeyPress(object sender, KeyPressEventArgs e)
		{
			// Only digits and control keys such as Backspace get through, so a minus sign can't be
			// typed.
			if((e.KeyChar < '0' || e.KeyChar > '9') && !Char.IsControl(e.KeyChar))
				e.Handled = true;
		}
		void HandleTextKeyDown(object sender, KeyEventArgs e)
		{
			int parsed;
			if(e.KeyCode == Keys.Enter && Int32.TryParse(textBox.Text, out parsed))
				Value = parsed;
		}
		void HandleTextLeave(object sender, System.EventArgs e)
		{
			int parsed;
			if(Int32.TryParse(textBox.Text, out parsed))
				Value = parsed;
		}
		void HandleScroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			if(e.Type == ScrollEventType.SmallDecrement)
			{
				// The up arrow of a vertical scroll bar raises SmallDecrement, so here it
				// increases the value.
				Value = Value + 1;
			}
			else if(e.Type == ScrollEventType.SmallIncrement)
			{
				Value = Value - 1;
			}		
		}

		#region data
		public int Minimum
		{
			get
			{
				return minimum;
			}
			set
			{
				try
				{
					minimum = value;
				}
				catch(Exception)
				{
				}
			}
		}
		public int Maximum
		{
			get
			{
				return maximum;
			}
			set
			{
				try
				{
					maximum = value;
				}
				catch(Exception)
				{
				}
			}
		}
		public int Value
		{
			get
			{
				return currentValue;
			}
			set
			{
				try
				{
					// An out-of-range value is dropped without error and the text box is not
					// rewritten; with the range 0 to 100, setting 150 leaves Value unchanged.
					if(value<=maximum && value>=minimum)
					{
						currentValue = value;
						textBox.Text = currentValue.ToString();
					}

				}
				catch(Exception)
				{
				}
			}
		}
		#endregion data
	}
}
