using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Skybound.VisualStyles;

namespace App.Preferences
{
	/// <summary>
	/// Shows the program name, copyright and version.
	/// </summary>
	public class AboutDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Supplies the Version text shown in the version label; the constructor sets it before the
		/// Load event can fire.
		/// </summary>
		private AppController controller;

		private System.Windows.Forms.Panel logoPanel;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.Label copyrightLabel;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Label titleLabel;

		private Skybound.VisualStyles.VisualStyleProvider visualStyleProvider;
		private System.ComponentModel.Container components = null;

		internal AboutDialog( AppController owner )
		{
			controller= owner;

			// required windows generated code...
			InitializeComponent();
		}

		// override
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only on an explicit dispose; base.Dispose runs in both
			// cases.
			if( disposing )
				if( components != null )
					components.Dispose();

			base.Dispose( disposing );
		}

		// required for designer support - don't modify the contents of this method
		private void InitializeComponent()
		{
      System.Resources.ResourceManager resources = 
        new System.Resources.ResourceManager(typeof(AboutDialog));
      this.logoPanel = new System.Windows.Forms.Panel();
      this.closeButton = new System.Windows.Forms.Button();
      this.copyrightLabel = new System.Windows.Forms.Label();
      this.versionLabel = new System.Windows.Forms.Label();
      this.titleLabel = new System.Windows.Forms.Label();
      this.visualStyleProvider = new Skybound.VisualStyles.VisualStyleProvider();
      this.SuspendLayout();
      // 
      // panel1
      //
      this.logoPanel.BackColor = System.Drawing.Color.Transparent;
      this.logoPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
      this.logoPanel.Location = new System.Drawing.Point(88, 16);
      this.logoPanel.Name = "panel1";
      this.logoPanel.Size = new System.Drawing.Size(128, 128);
      this.logoPanel.TabIndex = 0;
      this.visualStyleProvider.SetVisualStyleSupport(this.logoPanel, true);
      //
      // button1
      //
      this.closeButton.Location = new System.Drawing.Point(112, 240);
      this.closeButton.Name = "button1";
      this.closeButton.Size = new System.Drawing.Size(75, 24);
      this.closeButton.TabIndex = 8;
      this.closeButton.Text = "Close";
      this.visualStyleProvider.SetVisualStyleSupport(this.closeButton, true);
      this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
      //
      // label3
      //
      this.copyrightLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.copyrightLabel.Location = new System.Drawing.Point(0, 208);
      this.copyrightLabel.Name = "label3";
      this.copyrightLabel.Size = new System.Drawing.Size(296, 24);
      this.copyrightLabel.TabIndex = 7;
      this.copyrightLabel.Text = "™ and © Contoso Software, 2005";
      this.copyrightLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      this.visualStyleProvider.SetVisualStyleSupport(this.copyrightLabel, true);
      //
      // lblVersion
      //
      this.versionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.versionLabel.Location = new System.Drawing.Point(0, 184);
      this.versionLabel.Name = "lblVersion";
      this.versionLabel.Size = new System.Drawing.Size(296, 24);
      this.versionLabel.TabIndex = 6;
      this.versionLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      this.visualStyleProvider.SetVisualStyleSupport(this.versionLabel, true);
      //
      // label1
      //
      this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.titleLabel.Location = new System.Drawing.Point(0, 160);
      this.titleLabel.Name = "label1";
      this.titleLabel.Size = new System.Drawing.Size(296, 24);
      this.titleLabel.TabIndex = 5;
      this.titleLabel.Text = "Belvatia Viewer";
      this.titleLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      this.visualStyleProvider.SetVisualStyleSupport(this.titleLabel, true);
      //
      // AboutWindow
      //
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(298, 272);
      this.Controls.Add(this.closeButton);
      this.Controls.Add(this.copyrightLabel);
      this.Controls.Add(this.versionLabel);
      this.Controls.Add(this.titleLabel);
      this.Controls.Add(this.logoPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AboutWindow";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "About...";
      this.Load += new System.EventHandler(this.AboutDialog_Load);
      this.ResumeLayout(false);
		}

		// raised when the user clicks the Close button.. close the form...
		private void closeButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
    
		// raised when the window is loaded... put the version number
    // into the version number label...

		private void AboutDialog_Load(object sender, System.EventArgs e)
		{
			// Prefixes "v" to the version, so a Version of 1.2 shows as v1.2.
			versionLabel.Text= "v" + controller.Version;
		}
	}
}
