/*
 * Keeps a zero-height, fully transparent window that stands in for the controller's main view:
 * moving it moves the view, activating it brings the view forward, and closing it is cancelled and
 * handed to the controller's Exit. It also answers a custom window message by loading a file
 * described in the per-user registry key. Each entry point checks InvokeRequired so work from
 * another thread runs on the form's thread before it reaches the controller.
 */
namespace App.Preferences
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for AppForm.
	/// </summary>
	internal class HostForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.Container components = null;

		private AppController parent;
		internal HostForm(AppController parent)
		{
			this.parent = parent;
			this.InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HostForm));
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(115, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "TheApp";
            this.Opacity = 0;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Belvatia Viewer";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.HandleClosing);
            this.Move += new System.EventHandler(this.HandleMove);
            this.Activated += new System.EventHandler(this.HandleActivated);
        }
		#endregion Windows Form Designer generated code

		#region Messages
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// The message parameters are not read; the file path and open type come from the
			// registry values named path and type.
			if(m.Msg == DocViewer.SingleInstanceContext.LoadFileMessageId)
			{
				Microsoft.Win32.RegistryKey key = Application.UserAppDataRegistry;
				string filePath = (string)key.GetValue("path");
				// The stored type must unbox to the enum's underlying type; a missing value makes
				// this cast throw.
				DocViewer.DocLoaderEventArgs.FileOpenType type = (DocViewer.DocLoaderEventArgs.FileOpenType)key.GetValue("type");
				key.Close();
                // The message still falls through to default handling below after the load is
                // relayed.
                this.RelayData(this, new DocViewer.DocLoaderEventArgs(filePath, type));
			}
			//default handling
			base.WndProc(ref m);
		}

		#endregion Messages
		#region Event handlers

		private delegate void EntryHandler(object sender, DocViewer.DocLoaderEventArgs e);
        private void HandleActivated(object sender, System.EventArgs e)
		{
            parent.MainView.BringToFront();
            parent.MainView.Focus();
		}
        private void HandleMove(object sender, System.EventArgs e)
		{
            parent.MainView.Location = this.Location;
		}
        private void HandleClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling stops the form closing itself; shutting down is left to the controller's
			// Exit.
			e.Cancel = true;
            parent.Exit();
		}

        internal void RelayData(object sender, DocViewer.DocLoaderEventArgs e)
		{
            if (this.InvokeRequired)
			{
				// BeginInvoke queues the call and returns at once, unlike the Invoke calls below,
				// which block the caller until the work has run.
				this.BeginInvoke(new EntryHandler(RelayData), new object[2] { sender, e });
			}
			else
			{
                parent.LoadDocument(sender, e);
			}
		}
		
		#endregion Event Handlers

		#region Generic Interface Delegates
		private delegate void PairHandler(string first, string second);
        internal void ExecutePair(string first, string second)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(new PairHandler(ExecutePair), new object[2] {first, second});
			}
			else
			{
				PairStore store = new PairStore(parent);
				store.Store(first, second);
			}
		}

		private delegate void StringHandler(string s);
        internal void ExecuteCommand(string command)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(new StringHandler(ExecuteCommand), new object[1] {command});
			}
			else
			{
				CommandRunner runner = new CommandRunner(parent);
				runner.Run(command);
			}
		}
		#endregion Generic Interface Delegates
    }
}
