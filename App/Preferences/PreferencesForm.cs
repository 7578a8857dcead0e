/*
 * Edits the controller's Preferences2 through the dialog's controls. Each time the dialog becomes
 * visible, the controls are loaded from the settings in force. OK runs SaveSettings, which writes
 * the values back, saves the prefs file and has the controller apply them to the windows. Cancel
 * closes through its DialogResult and leaves the prefs untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Configuration;
using Controls;
using Spots;

namespace App.Preferences
{
	/// <summary>
	/// The Options dialog: edits the settings the prefs file holds. OK saves the prefs file and hands
	/// the settings to the windows; Cancel changes nothing.
	/// </summary>
	public class PreferencesForm : Form
	{
		// The clear-cache modes in the order the list shows them.
		private static readonly AutoSaveMode[] CacheModes = new AutoSaveMode[] { AutoSaveMode.Never, AutoSaveMode.OnQuit, AutoSaveMode.OnProjectClose, AutoSaveMode.FirstRun };

		private AppController controller;
		private Label transTimeLabel;
		/// <summary>
		/// Counts tenths of a second, from 1 to 100, so the stored time runs from 0.1 to 10
		/// seconds.
		/// </summary>
		internal CounterUpDown transTimeBox;
		internal CheckBox linesCheck;
		internal CheckBox backgroundCheck;
		internal CheckBox lowBitDepthCheck;
		internal CheckBox lowDitheringCheck;
		internal CheckBox vsyncCheck;
		internal CheckBox startupScreenCheck;
		internal CheckBox checkUpdateCheck;
		internal CheckBox smartCacheCheck;
		private Label clearCacheLabel;
		/// <summary>
		/// The item at each index stands for the mode at the same index of CacheModes.
		/// </summary>
		internal ComboBox clearCacheBox;
		private Label recentFilesLabel;
		internal CounterUpDown recentFilesBox;
		private Label recentUrlsLabel;
		internal CounterUpDown recentUrlsBox;
		private Button okButton;
		private Button cancelButton;

		internal PreferencesForm(AppController controller)
		{
			this.controller = controller;
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.transTimeLabel = new Label();
			this.transTimeBox = new CounterUpDown();
			this.linesCheck = new CheckBox();
			this.backgroundCheck = new CheckBox();
			this.lowBitDepthCheck = new CheckBox();
			this.lowDitheringCheck = new CheckBox();
			this.vsyncCheck = new CheckBox();
			this.startupScreenCheck = new CheckBox();
			this.checkUpdateCheck = new CheckBox();
			this.smartCacheCheck = new CheckBox();
			this.clearCacheLabel = new Label();
			this.clearCacheBox = new ComboBox();
			this.recentFilesLabel = new Label();
			this.recentFilesBox = new CounterUpDown();
			this.recentUrlsLabel = new Label();
			this.recentUrlsBox = new CounterUpDown();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();

			this.transTimeLabel.Location = new Point(8, 12);
			this.transTimeLabel.Size = new Size(210, 16);
			this.transTimeLabel.Text = "Transition time (1/10 s):";
			this.transTimeBox.Location = new Point(222, 8);
			this.transTimeBox.Width = 150;
			this.transTimeBox.Minimum = 1;
			this.transTimeBox.Maximum = 100;

			CheckBox[] checks = new CheckBox[] { linesCheck, backgroundCheck, lowBitDepthCheck, lowDitheringCheck, vsyncCheck, startupScreenCheck, checkUpdateCheck, smartCacheCheck };
			string[] texts = new string[] { "Show lines between points on the map", "Show the map background", "Low bit depth (16-bit pages)", "Low dithering (no smoothing)", "Vertical sync", "Show the startup screen", "Check for updates", "Smart cache" };
			for (int i = 0; i < checks.Length; i++)
			{
				checks[i].Location = new Point(8, 36 + 22 * i);
				checks[i].Size = new Size(364, 20);
				checks[i].Text = texts[i];
			}

			this.clearCacheLabel.Location = new Point(8, 216);
			this.clearCacheLabel.Size = new Size(210, 16);
			this.clearCacheLabel.Text = "Clear the cache:";
			this.clearCacheBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.clearCacheBox.Items.AddRange(new object[] { "Never", "On quit", "When a project closes", "At start" });
			this.clearCacheBox.Location = new Point(222, 212);
			this.clearCacheBox.Size = new Size(150, 21);
			this.recentFilesLabel.Location = new Point(8, 244);
			this.recentFilesLabel.Size = new Size(210, 16);
			this.recentFilesLabel.Text = "Recent files to remember:";
			this.recentFilesBox.Location = new Point(222, 240);
			this.recentFilesBox.Width = 150;
			this.recentFilesBox.Minimum = 0;
			this.recentFilesBox.Maximum = 20;
			this.recentUrlsLabel.Location = new Point(8, 270);
			this.recentUrlsLabel.Size = new Size(210, 16);
			this.recentUrlsLabel.Text = "Recent addresses to remember:";
			this.recentUrlsBox.Location = new Point(222, 266);
			this.recentUrlsBox.Width = 150;
			this.recentUrlsBox.Minimum = 0;
			this.recentUrlsBox.Maximum = 20;

			this.okButton.Location = new Point(216, 300);
			this.okButton.Size = new Size(75, 24);
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.OkButton_Click);
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(297, 300);
			this.cancelButton.Size = new Size(75, 24);
			this.cancelButton.Text = "Cancel";

			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(380, 332);
			this.Controls.Add(this.transTimeLabel);
			this.Controls.Add(this.transTimeBox);
			this.Controls.AddRange(checks);
			this.Controls.Add(this.clearCacheLabel);
			this.Controls.Add(this.clearCacheBox);
			this.Controls.Add(this.recentFilesLabel);
			this.Controls.Add(this.recentFilesBox);
			this.Controls.Add(this.recentUrlsLabel);
			this.Controls.Add(this.recentUrlsBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PreferencesForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Options";
			this.VisibleChanged += new EventHandler(this.PreferencesForm_VisibleChanged);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Each time the dialog is shown it starts from the settings in force.
		/// </summary>
		private void PreferencesForm_VisibleChanged(object sender, EventArgs e)
		{
			if (!Visible)
			{
				return;
			}
			Preferences2 preferences = controller.preferences;
			// The stored time is in seconds: 0.5 shows as 5. Rounding keeps a product just under a
			// whole number from being cut down by one.
			transTimeBox.Value = (int)Math.Round(preferences.TransTime * 10);
			linesCheck.Checked = preferences.LinesOn;
			backgroundCheck.Checked = preferences.BackgroundOn;
			lowBitDepthCheck.Checked = preferences.LowBitDepth;
			lowDitheringCheck.Checked = preferences.LowDithering;
			vsyncCheck.Checked = preferences.VSync;
			startupScreenCheck.Checked = preferences.ShowStartupScreen;
			checkUpdateCheck.Checked = preferences.CheckUpdate;
			smartCacheCheck.Checked = preferences.SmartCache;
			// When IndexOf finds no match it gives -1 and no item is selected; SaveSettings then
			// keeps the stored mode.
			clearCacheBox.SelectedIndex = Array.IndexOf(CacheModes, preferences.ClearCache);
			recentFilesBox.Value = preferences.MaxRecentFiles;
			recentUrlsBox.Value = preferences.MaxRecentUrls;
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			SaveSettings();
			// The OK button has no DialogResult of its own, so the settings are saved before
			// setting it closes the dialog.
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Takes the dialog's values into the prefs, saves the prefs file and applies them: a lower
		/// recent limit trims the recent lists at once, and the startup screen setting shows when no
		/// project is open.
		/// </summary>
		internal void SaveSettings()
		{
			Preferences2 preferences = controller.preferences;
			// Read before LowBitDepth changes, so the test below sees a switch between 16 and 32
			// bits.
			int depth = controller.GetColorDepth();
			// A box value of 25 is stored as 2.5 seconds.
			preferences.TransTime = transTimeBox.Value / 10f;
			preferences.LinesOn = linesCheck.Checked;
			preferences.BackgroundOn = backgroundCheck.Checked;
			preferences.LowBitDepth = lowBitDepthCheck.Checked;
			preferences.LowDithering = lowDitheringCheck.Checked;
			preferences.VSync = vsyncCheck.Checked;
			preferences.ShowStartupScreen = startupScreenCheck.Checked;
			preferences.CheckUpdate = checkUpdateCheck.Checked;
			preferences.SmartCache = smartCacheCheck.Checked;
			if (clearCacheBox.SelectedIndex >= 0)
			{
				preferences.ClearCache = CacheModes[clearCacheBox.SelectedIndex];
			}
			preferences.MaxRecentFiles = recentFilesBox.Value;
			preferences.MaxRecentUrls = recentUrlsBox.Value;
			// Adding the newest entry again keeps the order and trims the list to its new limit.
			if (preferences.RecentFiles.Count > 0)
			{
				preferences.AddRecentFile((string)preferences.RecentFiles[0]);
			}
			if (preferences.RecentUrls.Count > 0)
			{
				preferences.AddRecentUrl((string)preferences.RecentUrls[0]);
			}
			preferences.Save(controller.preferencesPath);

			// The lists were trimmed above, so the rebuilt recent menus already follow the new
			// limits.
			controller.ApplySettings();
			controller.RefreshRecentMenus();
			// With no project open, showing the viewer again lets the changed startup screen
			// setting appear at once.
			if (controller.projectManager.GetCurrentProject() == null)
			{
				controller.MainView.autoCenter = preferences.ShowStartupScreen;
				controller.MainView.ShowWindow();
			}
			else if (depth != controller.GetColorDepth())
			{
				// Only a changed bit depth makes the open project's view refresh.
				controller.MainView.RefreshView();
			}
		}
	}
}
