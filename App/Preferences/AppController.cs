using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Configuration;
using Controls;
using Layout;
using Navigation;
using Spots;
using Mapping.Documents;

namespace App.Preferences
{
	/// <summary>
	/// The program's controller. It owns the windows (the invisible host window in the taskbar, the
	/// viewer, the map and comment windows and the dialogs), the settings and the open project, and
	/// carries out what the windows ask for.
	/// </summary>
	internal class AppController
	{
		internal string Version = Application.ProductVersion;
		internal string installDirectory = Application.StartupPath;
		internal string preferencesPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Belvatia Viewer"), "prefs.xml");
		internal Preferences2 preferences = new Preferences2();

		internal HostForm toolbarForm;
		internal MainForm MainView;
		internal CommentForm commentForm;
		internal MapForm mapForm;
		internal AboutDialog aboutForm;
		internal PreferencesForm preferencesForm;
		internal LocationDialog locationDialog;
		internal ProjectInfo projectInfo;
		internal ProjectManager projectManager;

		// The point whose view was loaded last, for the map.
		private ProjectRecord currentNode;
		private bool activating;

		/// <summary>
		/// Reads the prefs file (written with defaults when missing or older than this version),
		/// creates the windows and shows the viewer.
		/// </summary>
		internal void Start()
		{
			preferences.CurrentVersion = Version;
			preferences.ColorDepth = Screen.PrimaryScreen.BitsPerPixel;
			preferences.Load(preferencesPath);

			projectManager = new ProjectManager(this);
			if (EnumBase.Equal(preferences.ClearCache, AutoSaveMode.FirstRun))
			{
				projectManager.ClearCache();
			}

			toolbarForm = new HostForm(this);
			commentForm = new CommentForm(this);
			mapForm = new MapForm(this);
			locationDialog = new LocationDialog(this);
			projectInfo = new ProjectInfo(this);
			MainView = new MainForm(this);
			MainView.Owner = toolbarForm;

			ApplySettings();
			MainView.autoCenter = preferences.ShowStartupScreen;
			toolbarForm.Show();
			MainView.ShowWindow();
			RefreshRecentMenus();
			SetWindowsInteractive(true);
		}

		/// <summary>
		/// Hands the settings to the viewer: transition time, bit depth, smoothing and vertical sync.
		/// </summary>
		internal void ApplySettings()
		{
			MainView.SetTransitionTime(preferences.TransTime);
			MainView.SetSelectedIndex(GetColorDepth());
			MainView.SetRedrawFlag(preferences.LowDithering);
			MainView.SetTileVisible(preferences.VSync);
			mapForm.Invalidate();
		}

		internal int GetColorDepth()
		{
			return preferences.LowBitDepth ? 16 : 32;
		}

		#region Documents

		/// <summary>
		/// A start file or a second launch's file, posted to the host window.
		/// </summary>
		internal void LoadDocument(object sender, DocViewer.DocLoaderEventArgs e)
		{
			if (e.Kind == DocViewer.DocLoaderEventArgs.FileOpenType.FOT_LocalFile)
			{
				OpenDocument(e.Path, true);
			}
			else if (e.Kind == DocViewer.DocLoaderEventArgs.FileOpenType.FOT_WebPath)
			{
				projectManager.Download(e.Path);
			}
		}

		/// <summary>
		/// Opens a project archive. A local file joins the recent list; a downloaded one does not,
		/// its address joins the recent addresses instead. A file that is not a project is refused
		/// with a message and the open project, if any, stays.
		/// </summary>
		internal bool OpenDocument(string path, bool addToRecent)
		{
			SetWindowsInteractive(false);
			ProjectDocument previous = projectManager.GetCurrentProject();
			string error = projectManager.Load(path);
			if (error != null)
			{
				SetWindowsInteractive(true);
				MessageBox.Show(MainView, error, "Belvatia Viewer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			if (previous != null)
			{
				SaveLayout(previous.GetAspectRatio());
			}

			ProjectDocument project = projectManager.GetCurrentProject();
			MainView.autoCenter = false;
			MainView.ResetDocument();
			MainView.SetZoom(project.GetAspectRatio());
			MainView.SetMenusEnabled(true);
			MainView.ShowWindow();
			MainView.glViewport.Focus();
			// The default size: 648 wide, the height following the project's ratio, with the chrome
			// ShowWindow counts (8 across, 76 down).
			MainView.Size = new Size(648, (int)((648 - 8) / project.GetAspectRatio().ToCode()) + 76);
			if (GetBounds(preferences.BrowserWindow, project.GetAspectRatio()) == null)
			{
				ArrangeWindows(MainView);
			}
			ApplyLayout(project.GetAspectRatio());
			mapForm.SetProject(project);

			if (addToRecent)
			{
				preferences.AddRecentFile(Path.GetFullPath(path));
				preferences.Save(preferencesPath);
				RefreshRecentMenus();
			}
			GoToStartupPoint();
			return true;
		}

		/// <summary>
		/// Back to the state before any project was opened: the side windows are hidden and the
		/// document menus disabled.
		/// </summary>
		internal void CloseDocument(ProjectDocument closed)
		{
			SaveLayout(closed.GetAspectRatio());
			if (MainView.mapWindowMenu.Checked)
			{
				MainView.ToggleMapWindow(this, EventArgs.Empty);
			}
			if (MainView.commentWindowMenu.Checked)
			{
				MainView.ToggleCommentWindow(this, EventArgs.Empty);
			}
			currentNode = null;
			mapForm.SetProject(null);
			MainView.SetMenusEnabled(false);
			MainView.autoCenter = preferences.ShowStartupScreen;
			MainView.ResetDocument();
			MainView.ShowWindow();
		}

		internal void RefreshRecentMenus()
		{
			MainView.RebuildRecentMenu();
		}

		internal byte[] ReadResource(string name)
		{
			return projectManager.ReadEntry(name);
		}

		#endregion

		#region Walking

		internal ProjectRecord FindNode(string id)
		{
			ProjectDocument project = projectManager.GetCurrentProject();
			if (project == null)
			{
				return null;
			}
			return project.GetRecordAt(project.IndexOfRecord(id));
		}

		internal void GoToStartupPoint()
		{
			string name;
			Direction direction;
			projectManager.GetCurrentProject().GetDefault(out name, out direction);
			ProjectRecord node = FindNode(name);
			if (node != null)
			{
				MainView.SetDocumentAndLayer(node, direction);
			}
		}

		/// <summary>
		/// Reads the view's image from the archive, decodes it to the viewer's page and hands it on.
		/// The windows refuse input until the viewer has shown the page.
		/// </summary>
		internal void LoadNode(ProjectRecord node, Direction direction)
		{
			SetWindowsInteractive(false);
			currentNode = node;
			byte[] pixels;
			string image = node.Shape.GetImage(direction);
			projectManager.imageDecoder.Decode(image == null ? null : ReadResource(image), image, out pixels, 1024, GetColorDepth());
			MainView.LoadPages(pixels);
		}

		/// <summary>
		/// What a clicked hotspot leads to: a point spot to its point, facing the spot's direction, as
		/// a forward step; a web spot to its address. An image spot's comments and text are shown by
		/// the viewer itself.
		/// </summary>
		internal void FollowLink(string link, SpotType facing)
		{
			if (EnumBase.Equal(facing, SpotType.WebSpot))
			{
				OpenUrl(link);
			}
			else if (EnumBase.NotEqual(facing, SpotType.ImageSpot))
			{
				ProjectRecord node = FindNode(link);
				if (node != null)
				{
					MainView.SetDocumentSilently(node, Direction.FromOrdinal(SpotType.ValueOf(facing)));
				}
			}
		}

		internal void HandleKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Up:
					MainView.GoToStartupPoint();
					break;
				case Keys.Left:
					MainView.PreviousLayer();
					break;
				case Keys.Right:
					MainView.NextLayer();
					break;
				case Keys.F2:
					MainView.FocusViewer(sender, e);
					break;
				case Keys.F3:
					MainView.FocusMap(sender, e);
					break;
				case Keys.F4:
					MainView.FocusComments(sender, e);
					break;
			}
		}

		internal void OpenUrl(string url)
		{
			try
			{
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.FileName = "rundll32.exe";
				process.StartInfo.Arguments = "url.dll,FileProtocolHandler " + url;
				process.StartInfo.UseShellExecute = false;
				process.Start();
			}
			catch (Exception e)
			{
				MessageBox.Show(MainView, "Could not open " + url + ":\n\n" + e.Message, "Belvatia Viewer");
			}
		}

		#endregion

		#region Windows

		internal void SetMapHighlight(string id)
		{
			mapForm.SetHighlight(id);
		}

		/// <summary>
		/// Called once a view is shown: the map marks the point and its facing, and its trail grows.
		/// </summary>
		internal void SyncMap(Direction direction, string targetId)
		{
			if (currentNode != null)
			{
				mapForm.SetCurrent(currentNode.GetName(), direction);
			}
		}

		/// <summary>
		/// With no point shown, the map marks none; clearing also empties its trail.
		/// </summary>
		internal void ResetViews(bool clear)
		{
			currentNode = null;
			mapForm.SetCurrent(null, Direction.NoDirection);
			if (clear)
			{
				mapForm.ClearHistory();
			}
		}

		/// <summary>
		/// While a page loads, every window refuses input; the viewer calls this with true once the page
		/// is shown, possibly from its drawing thread, which waits until the windows take input again.
		/// </summary>
		internal void SetWindowsInteractive(bool value)
		{
			if (MainView.InvokeRequired)
			{
				MainView.Invoke(new InteractiveHandler(SetWindowsInteractive), new object[] { value });
				return;
			}
			MainView.SetInteractive(value);
			commentForm.SetInteractive(value);
		}

		/// <summary>
		/// The program's windows act as one: activating one brings the others that are shown forward
		/// with it.
		/// </summary>
		internal void WindowActivated(Form form)
		{
			if (activating)
			{
				return;
			}
			activating = true;
			Form[] windows = new Form[] { MainView, mapForm, commentForm };
			foreach (Form window in windows)
			{
				if (window != form && window.Visible)
				{
					window.BringToFront();
				}
			}
			form.BringToFront();
			activating = false;
		}

		/// <summary>
		/// Places the viewer at the top left of its screen with the map and comment windows beside it,
		/// the map above, and keeps that layout for the project's aspect ratio.
		/// </summary>
		internal void ArrangeWindows(MainForm form)
		{
			Rectangle area = Screen.FromControl(form).WorkingArea;
			form.Location = area.Location;
			int commentHeight = Math.Min(150, form.Height / 2);
			mapForm.Bounds = new Rectangle(form.Right, area.Top, 300, form.Height - commentHeight);
			commentForm.Bounds = new Rectangle(form.Right, area.Top + form.Height - commentHeight, 300, commentHeight);
			SaveLayout(projectManager.GetCurrentProject().GetAspectRatio());
		}

		/// <summary>
		/// Keeps the bounds of the three windows in the prefs, in the slot of the aspect ratio, and
		/// saves the prefs file.
		/// </summary>
		internal void SaveLayout(AspectRatio ratio)
		{
			SetBounds(preferences.BrowserWindow, ratio, MainView.Bounds);
			SetBounds(preferences.MapWindow, ratio, mapForm.Bounds);
			SetBounds(preferences.CommentWindow, ratio, commentForm.Bounds);
			preferences.Save(preferencesPath);
		}

		/// <summary>
		/// Gives the three windows the bounds kept for the aspect ratio, where there are any.
		/// </summary>
		internal void ApplyLayout(AspectRatio ratio)
		{
			ApplyBounds(MainView, GetBounds(preferences.BrowserWindow, ratio));
			ApplyBounds(mapForm, GetBounds(preferences.MapWindow, ratio));
			ApplyBounds(commentForm, GetBounds(preferences.CommentWindow, ratio));
		}

		private static WindowBounds GetBounds(WindowLayout layout, AspectRatio ratio)
		{
			return AspectRatio.SlotOf(ratio) == 0 ? layout.Primary : layout.Secondary;
		}

		private static void SetBounds(WindowLayout layout, AspectRatio ratio, Rectangle bounds)
		{
			WindowBounds kept = new WindowBounds();
			kept.X = bounds.X;
			kept.Y = bounds.Y;
			kept.Width = bounds.Width;
			kept.Height = bounds.Height;
			if (AspectRatio.SlotOf(ratio) == 0)
			{
				layout.Primary = kept;
			}
			else
			{
				layout.Secondary = kept;
			}
		}

		private static void ApplyBounds(Form form, WindowBounds kept)
		{
			if (kept != null)
			{
				form.Bounds = new Rectangle(kept.X, kept.Y, kept.Width, kept.Height);
			}
		}

		#endregion

		#region Lifetime

		/// <summary>
		/// The host window's close: closing the viewer ends the program.
		/// </summary>
		internal void Exit()
		{
			MainView.Close();
		}

		/// <summary>
		/// The viewer is closing: the layout and the prefs file are saved, the cache is cleared when the
		/// prefs ask for it on quit, and the controller thread's message loop ends.
		/// </summary>
		internal void Shutdown()
		{
			ProjectDocument project = projectManager.GetCurrentProject();
			if (project != null)
			{
				SaveLayout(project.GetAspectRatio());
			}
			preferences.Save(preferencesPath);
			if (EnumBase.Equal(preferences.ClearCache, AutoSaveMode.OnQuit))
			{
				projectManager.ClearCache();
			}
			Application.ExitThread();
		}

		#endregion

		private delegate void InteractiveHandler(bool value);
	}
}
