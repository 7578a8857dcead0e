using System;
using System.IO;
using System.Windows.Forms;

using Configuration;
using Controls;
using Mapping.Documents;
using Spots;

namespace App.Preferences
{
	/// <summary>
	/// Holds the open project and the archive it came from, opens and closes projects, downloads them
	/// into the cache folder, and keeps the image decoder the views are read with.
	/// </summary>
	public class ProjectManager
	{
		internal AppController controller;
		private ProjectDocument currentProject;
		private ResourceArchive archive;

		internal DecodedImage imageDecoder = new ImageDecoder();
		internal string cacheDirectory = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Belvatia Viewer"), "cache");

		internal ProjectManager(AppController controller)
		{
			this.controller = controller;
		}

		internal ProjectDocument GetCurrentProject()
		{
			return currentProject;
		}

		internal void OpenProjectFile(MainForm form)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = "Open Project";
			dialog.Filter = "All Files (*.*)|*.*";
			if (dialog.ShowDialog(form) == DialogResult.OK)
			{
				controller.OpenDocument(dialog.FileName, true);
			}
		}

		internal void CloseProject(MainForm form)
		{
			ProjectDocument closed = currentProject;
			currentProject = null;
			archive = null;
			controller.CloseDocument(closed);
			if (controller.preferences.SmartCache && EnumBase.Equal(controller.preferences.ClearCache, AutoSaveMode.OnProjectClose))
			{
				ClearCache();
			}
		}

		/// <summary>
		/// Deletes the downloaded projects.
		/// </summary>
		internal void ClearCache()
		{
			if (Directory.Exists(cacheDirectory))
			{
				foreach (string file in Directory.GetFiles(cacheDirectory))
				{
					File.Delete(file);
				}
			}
		}

		/// <summary>
		/// Reads a project archive: its project document (the entry ending in ".flys"), then each
		/// point's file (the entry named as the point). Returns null once the project is open, or
		/// why the file was refused; a refused file leaves the open project as it was.
		/// </summary>
		internal string Load(string path)
		{
			ResourceArchive opened = new ResourceArchive(path);
			ProjectDocument project = new ProjectDocument();
			string name = Path.GetFileName(path);
			try
			{
				opened.LoadArchive();
			}
			catch (Exception)
			{
				return name + " could not be read.";
			}
			try
			{
				int length;
				byte[] data = opened.FindFlyData(out length);
				if (data == null || !project.Load(null, data, ref length))
				{
					return name + " is not a Belvatia project.";
				}
				if (!project.IsVersionSupported())
				{
					return name + " was made for a newer version of Belvatia Viewer (file version " + project.GetFileVersion() + ").";
				}
				if (project.IndexOfRecord(project.GetDefaultName()) < 0)
				{
					return name + " has no startup point.";
				}
				for (int i = 0; i < project.GetRecordCount(); i++)
				{
					ProjectRecord record = project.GetRecordAt(i);
					data = opened.FindEntry(record.GetName(), out length);
					if (data == null)
					{
						return name + " lacks the file of point " + record.GetName() + ".";
					}
					record.EnsureShape();
					if (!record.Shape.Load(null, data, ref length) || record.Shape.IsNotCurrentVersion())
					{
						return name + " holds a point file of another version or kind: " + record.GetName() + ".";
					}
				}
			}
			catch (Exception)
			{
				return name + " is not a Belvatia project.";
			}
			currentProject = project;
			archive = opened;
			return null;
		}

		/// <summary>
		/// An entry of the open project's archive, or null.
		/// </summary>
		internal byte[] ReadEntry(string name)
		{
			int length;
			return archive == null ? null : archive.FindEntry(name, out length);
		}

		/// <summary>
		/// Downloads a project into the cache folder, with the viewer's progress bar, and opens it when
		/// it has arrived. One download runs at a time.
		/// </summary>
		internal void Download(string url)
		{
			if (controller.MainView.IsProgressVisible())
			{
				return;
			}
			controller.MainView.SetProgressVisible(true);
			controller.MainView.SetProgress(0);
			Downloader downloader = new Downloader();
			downloader.Completed += new DownloadCompletedHandler(DownloadCompleted);
			downloader.Start(url, cacheDirectory, this);
		}

		private void DownloadCompleted(object sender, DownloadEventArgs e)
		{
			if (controller.MainView.InvokeRequired)
			{
				controller.MainView.BeginInvoke(new DownloadCompletedHandler(DownloadCompleted), new object[] { sender, e });
				return;
			}
			controller.MainView.SetProgressVisible(false);
			if (!e.isCompleted || e.isCancelled)
			{
				MessageBox.Show(controller.MainView, "Could not download " + e.webPath + ":\n\n" + ((Downloader)sender).Error, "Belvatia Viewer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (controller.OpenDocument(e.localPath, false))
			{
				controller.preferences.AddRecentUrl(e.webPath);
				controller.preferences.Save(controller.preferencesPath);
			}
		}
	}
}
