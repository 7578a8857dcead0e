/*
 * Runs a modal address prompt whose drop-down is refilled from the controller's recent addresses
 * each time ShowLocationDialog opens it. On OK the typed text, trimmed, goes to OpenAddress. That
 * method passes only an absolute http or https address on to the project manager's Download, and
 * warns about any other text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Controls;

namespace App.Preferences
{
	/// <summary>
	/// Asks for the web address of a project, offering the recent addresses, and downloads it.
	/// </summary>
	public class LocationDialog : Form
	{
		private AppController controller;
		private Label addressLabel;
		private NotifyingComboBox addressBox;
		private Button okButton;
		private Button cancelButton;

		internal LocationDialog(AppController controller)
		{
			this.controller = controller;
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.addressLabel = new Label();
			this.addressBox = new NotifyingComboBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.addressLabel.Location = new Point(8, 12);
			this.addressLabel.Size = new Size(60, 16);
			this.addressLabel.Text = "Address:";
			this.addressBox.Location = new Point(72, 8);
			this.addressBox.Size = new Size(312, 21);
			this.addressBox.TabIndex = 0;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(228, 40);
			this.okButton.Size = new Size(75, 24);
			this.okButton.TabIndex = 1;
			this.okButton.Text = "OK";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(309, 40);
			this.cancelButton.Size = new Size(75, 24);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Text = "Cancel";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(392, 72);
			this.Controls.Add(this.addressLabel);
			this.Controls.Add(this.addressBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LocationDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Open Location";
			this.ResumeLayout(false);
		}

		internal void SetAddress(string address)
		{
			addressBox.Text = address;
		}

		internal string GetAddress()
		{
			return addressBox.Text.Trim();
		}

		/// <summary>
		/// Shows the dialog; on OK a well-formed http or https address is downloaded, anything else is
		/// refused with a message.
		/// </summary>
		internal void ShowLocationDialog()
		{
			string address = addressBox.Text;
			// The typed text is kept aside and put back after the list is refilled, so the last
			// address stays in the box.
			addressBox.Items.Clear();
			addressBox.Items.AddRange(controller.preferences.RecentUrls.ToArray());
			addressBox.Text = address;
			if (ShowDialog(controller.MainView) == DialogResult.OK)
			{
				OpenAddress(GetAddress());
			}
		}

		internal void OpenAddress(string address)
		{
			Uri uri;
			if (!Uri.TryCreate(address, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			{
				MessageBox.Show(controller.MainView, "\"" + address + "\" is not a web address (http://...).", "Belvatia Viewer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			controller.projectManager.Download(address);
		}
	}
}
