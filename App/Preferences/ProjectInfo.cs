/*
 * A dialog that lists facts about the open project, read through the controller's project manager.
 * ShowInfo rebuilds the text from GetFacts on every call and then shows the form modally over the
 * main view, so the facts are those at the moment of the call. GetFacts dereferences the current
 * project directly, so a project must be open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Mapping.Documents;
using Spots;

namespace App.Preferences
{
	/// <summary>
	/// Shows the facts of the open project.
	/// </summary>
	public class ProjectInfo : Form
	{
		private AppController controller;
		private Label factsLabel;
		private Button closeButton;

		internal ProjectInfo(AppController controller)
		{
			this.controller = controller;
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.factsLabel = new Label();
			this.closeButton = new Button();
			this.SuspendLayout();
			this.factsLabel.Location = new Point(12, 12);
			this.factsLabel.Size = new Size(296, 144);
			this.closeButton.DialogResult = DialogResult.OK;
			this.closeButton.Location = new Point(122, 164);
			this.closeButton.Size = new Size(75, 24);
			this.closeButton.Text = "Close";
			this.AcceptButton = this.closeButton;
			this.CancelButton = this.closeButton;
			this.ClientSize = new Size(320, 196);
			this.Controls.Add(this.factsLabel);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.Name = "ProjectInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Project Info";
			this.ResumeLayout(false);
		}

		internal string GetFacts()
		{
			ProjectDocument project = controller.projectManager.GetCurrentProject();
			// When the controller finds a node for the default name, the startup point is shown by
			// its shape's name; otherwise the default name itself is printed.
			ProjectRecord start = controller.FindNode(project.GetDefaultName());
			// The aspect ratio is formatted with the invariant culture, so 1.5 prints as "1.5" on
			// every locale rather than "1,5".
			return "Name: " + project.GetName() + "\n"
				+ "Points: " + project.GetRecordCount() + "\n"
				+ "File version: " + project.GetFileVersion() + "\n"
				+ "Aspect ratio: " + project.GetAspectRatio().ToCode().ToString(System.Globalization.CultureInfo.InvariantCulture) + "\n"
				+ "Image size: " + project.GetImageSize() + "\n"
				+ "Map size: " + project.GetMapSize() + "\n"
				+ "Startup point: " + (start == null ? project.GetDefaultName() : start.Shape.GetName()) + "\n"
				+ "Background: " + (project.GetBackgroundFile() == null ? "none" : project.GetBackgroundFile()) + "\n"
				+ "GPS: " + (project.GetGpsEnabled() ? "on" : "off");
		}

		internal void ShowInfo()
		{
			factsLabel.Text = GetFacts();
			ShowDialog(controller.MainView);
		}
	}
}
