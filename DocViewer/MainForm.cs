/*
 * Main window that fills its client area with a GL panel and places a notifying combo box over it.
 * The constructor builds the controls, attaches the panel and shows a floating tooltip.
 * Mouse-downs on the panel are routed to glPanelCallback.
 */
using System.ComponentModel;
using System.Drawing;

namespace DocViewer
{
	public class MainForm : System.Windows.Forms.Form
	{
		App.Preferences.FileOpenOptions opts;
		Controls.NotifyingComboBox comboBoxPlus1;
		DummyGlPanel glPanel1;
		Controls.FloatingTooltip info = new Controls.FloatingTooltip();
		private System.ComponentModel.IContainer components = null; // Container to hold components

		internal MainForm(App.Preferences.FileOpenOptions _opts)
		{
			// This must be set before InitializeComponent, which passes it to the panel's
			// constructor.
			opts=_opts;
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			glPanel1.Attach();
			info.Show();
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.comboBoxPlus1 = new Controls.NotifyingComboBox();
			this.glPanel1 = new DummyGlPanel(opts);
			this.SuspendLayout();
			// 
			// comboBoxPlus1
			// 
			this.comboBoxPlus1.Items.AddRange(new object[] {
															   "asdf",
															   "asdf",
															   "asdf",
															   "asdf",
															   "asdf"});
			this.comboBoxPlus1.Location = new System.Drawing.Point(256, 192);
			this.comboBoxPlus1.Name = "comboBoxPlus1";
			this.comboBoxPlus1.Size = new System.Drawing.Size(121, 21);
			this.comboBoxPlus1.TabIndex = 0;
			this.comboBoxPlus1.Text = "comboBoxPlus1";
			// 
			// glPanel1
			// 
			this.glPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.glPanel1.Location = new System.Drawing.Point(0, 0);
			this.glPanel1.Name = "glPanel1";
			this.glPanel1.Size = new System.Drawing.Size(384, 230);
			this.glPanel1.TabIndex = 1;
			this.glPanel1.AddGlMouseDown(new Controls.ActionHandler(this.glPanelCallback));
			// 
			// Dummy
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(384, 230);
			this.Controls.Add(this.glPanel1);
			this.Controls.Add(this.comboBoxPlus1);
			this.Name = "Dummy";
			this.Text = "Dummy";
			this.ResumeLayout(false);

		}

		private void glPanelCallback(object sender, Controls.GlMouseEventArgs e)
		{
			
		}
	}
}
