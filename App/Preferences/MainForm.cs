/*
 * Hosts the main viewer window. An OpenGL view (GlBrowserView) sits under a welcome panel, above a
 * bottom strip that holds a path label and a download progress bar, with menus on top. Mouse moves
 * over the GL view are hit-tested in GL coordinates against the current record's hotspots and
 * against fixed left, right and forward areas, to choose the cursor, the label text and the map
 * highlight. Mouse-up runs the same tests to follow a link, turn to the previous or next
 * direction, or move forward. Every move goes through Navigate, which records a pending action and
 * asks the controller to load the node. LoadPages later hands the page bytes and hotspots to the
 * view with that action. Most commands are gated by IsInteractive, while inputLocked blocks
 * navigation until SetInputLocked(false) resyncs the map, the comment window and the title.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Security;

using Skybound.VisualStyles;

using Configuration;
using Controls;
using Navigation;
using Spots;
using Layout;

namespace App.Preferences
{
	public class MainForm : Form
	{
		/// <summary>
		/// Transition action that LoadPages passes to UploadPage. Navigate sets it to None while it
		/// decides and to the real action once a node is known.
		/// </summary>
		private NavigationAction pendingAction = NavigationAction.Load;
		/// <summary>
		/// Windows message and system-command identifiers read in WndProc. Each value matches the
		/// Win32 constant of the same name.
		/// </summary>
		private const int WM_WINDOWPOSCHANGING = 70;
		private const int WM_SYSCOMMAND = 274;
		private const int SC_MINIMIZE = 61472;
		private const int SC_MAXIMIZE = 61488;
		private const int SC_RESTORE = 61728;
		private const int SC_SCREENSAVE = 61760;
		private const int WM_POWERBROADCAST = 536;

		private const int PBT_APMQUERYSUSPEND = 0;
		private const int PBT_APMQUERYSTANDBY = 1;
		private const int PBT_APMQUERYSUSPENDFAILED = 2;
		private const int PBT_APMQUERYSTANDBYFAILED = 3;
		private const int PBT_APMSUSPEND = 4;
		private const int PBT_APMSTANDBY = 5;
		private const int PBT_APMRESUMECRITICAL = 6;
		private const int PBT_APMRESUMESUSPEND = 7;
		private const int PBT_APMRESUMESTANDBY = 8;
		private const int PBT_APMRESUMEAUTOMATIC = 18;

		/// <summary>
		/// Every cursor starts as Arrow. LoadCursors replaces all but clickCursor's siblings
		/// defaultCursor, which stays Arrow.
		/// </summary>
		private Cursor forwardCursor = Cursors.Arrow;
		private Cursor leftCursor = Cursors.Arrow;
		private Cursor rightCursor = Cursors.Arrow;
		private Cursor addCursor = Cursors.Arrow;
		private Cursor exitCursor = Cursors.Arrow;
		private Cursor clickCursor = Cursors.Arrow;
		private Cursor defaultCursor = Cursors.Arrow;

		private AppController controller;
		internal GlBrowserView glViewport;

		/// <summary>
		/// True between mouse-down and mouse-up on the resize corner. The offsets hold the distance
		/// from the pointer to the window's bottom-right corner, so the corner keeps that distance
		/// while dragging.
		/// </summary>
		private bool resizing;
		private int resizeOffsetX;
		private int resizeOffsetY;
		/// <summary>
		/// Taken from the window bounds in the constructor and later overwritten by SetZoom.
		/// </summary>
		private float aspectRatio;

		/// <summary>
		/// Index of the hotspot under the pointer, or -1. HitTestHotspots uses it to push a cleared
		/// selection to the view only when the hover actually ends.
		/// </summary>
		private int hoveredHotspot;
		private ProjectRecord currentNode;

		/// <summary>
		/// One of the four directions. PreviousLayer and NextLayer rotate it, and it selects which
		/// hotspots, comment and neighbour of currentNode apply.
		/// </summary>
		private Direction currentDirection;
		private int layerIndex;
		/// <summary>
		/// While true, mouse navigation, layer turns and forward moves are ignored and the cursor
		/// is forced to the default. Clearing it through SetInputLocked refreshes the map, comments
		/// and title.
		/// </summary>
		internal bool inputLocked;
		private bool previewFlag;
		private bool suspended;
		private float transitionTime;
		
		/// <summary>
		/// Sized to HotSpot.MaxBoxes. CopyHotspots fills only the first hotspotCount slots.
		/// </summary>
		private HotSpot[] hotspotCopies = new HotSpot[HotSpot.MaxBoxes];
		
		/// <summary>
		/// Rectangles in GL coordinates, where the view spans -1 to 1 on both axes. CreateHitAreas
		/// sets them.
		/// </summary>
		private HitBox viewArea;
		private HitBox leftArea;
		private HitBox rightArea;
		private HitBox forwardArea;
		/// <summary>
		/// True shows the fixed-size welcome layout and keeps the window centred. False shows the
		/// GL view, and CenterWindow lifts the maximum size instead.
		/// </summary>
		internal bool autoCenter = true;
		/// <summary>
		/// False when the current direction has no neighbour (the fixed marker value), which
		/// disables the forward area for both hover and click.
		/// </summary>
		private bool canMoveForward;
		private int hotspotCount;
		private int selectedIndex;
		private bool previewMode;
		
		private VisualStyleProvider visualStyleProvider;
		private MainMenu mainMenu;
		internal Panel bottomPanel;
		private Panel welcomePanel;
		private Panel bottomRightPanel;
		private Panel resizeCornerPanel;
		private OpenFileDialog openFileDialog;
		private System.Windows.Forms.MenuItem fileMenu;
		private System.Windows.Forms.MenuItem openFileMenuItem;
		private System.Windows.Forms.MenuItem openLocationMenuItem;
		private System.Windows.Forms.MenuItem openRecentMenuItem;
		private System.Windows.Forms.MenuItem clearRecentMenuItem;
		private System.Windows.Forms.MenuItem recentSeparatorMenuItem;
		private System.Windows.Forms.MenuItem fileSeparator1;
		private System.Windows.Forms.MenuItem closeMenuItem;
		private System.Windows.Forms.MenuItem fileSeparator2;
		private System.Windows.Forms.MenuItem startupPointMenuItem;
		private System.Windows.Forms.MenuItem projectInfoMenuItem;
		private System.Windows.Forms.MenuItem fileSeparator3;
		private System.Windows.Forms.MenuItem exitMenuItem;
		private System.Windows.Forms.MenuItem editMenu;
		private System.Windows.Forms.MenuItem clearCacheMenuItem;
		private System.Windows.Forms.MenuItem clearHistoryMenuItem;
		private System.Windows.Forms.MenuItem editSeparator;
		private System.Windows.Forms.MenuItem optionsMenuItem;
		private System.Windows.Forms.MenuItem viewMenu;
		private System.Windows.Forms.MenuItem arrangeMenuItem;
		private System.Windows.Forms.MenuItem defaultArrangeMenuItem;
		private System.Windows.Forms.MenuItem viewSeparator1;
		internal System.Windows.Forms.MenuItem mapWindowMenu;
		internal System.Windows.Forms.MenuItem commentWindowMenu;
		private System.Windows.Forms.MenuItem helpMenu;
		private System.Windows.Forms.MenuItem contentsMenuItem;
		private System.Windows.Forms.MenuItem feedbackMenuItem;
		private System.Windows.Forms.MenuItem aboutMenuItem;
		private System.Windows.Forms.Button supportButton;
		private System.Windows.Forms.Button learnButton;
		private System.Windows.Forms.Button openLocationButton;
		private System.Windows.Forms.Button openFileButton;
		private System.Windows.Forms.MenuItem helpSeparator2;
		private System.Windows.Forms.MenuItem helpSeparator1;
		private System.Windows.Forms.MenuItem websiteMenuItem;
		private System.Windows.Forms.MenuItem onlineSupportMenuItem;
		private System.Windows.Forms.Label pathBoxLabel;
		private System.Windows.Forms.Panel downloadingPanel;
		private System.Windows.Forms.Panel pathBoxPanel;
		private System.Windows.Forms.MenuItem viewSeparator2;
		private System.Windows.Forms.MenuItem windowsHeaderMenuItem;
		private System.Windows.Forms.MenuItem mapFocusMenuItem;
		private System.Windows.Forms.MenuItem commentsFocusMenuItem;
		private System.Windows.Forms.MenuItem viewerFocusMenuItem;
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Label welcomeLabel;
		private LineControl pathBoxTopLine;
		private LineControl pathBoxBottomLine;
		private LineControl pathBoxLeftLine;
		private LineControl pathBoxRightLine;
		private LineControl downloadingLeftLine;
		private LineControl downloadingTopLine;
		
		private System.Windows.Forms.ProgressBar downloadProgressBar;
		private System.Windows.Forms.Label downloadingLabel;
		
		private LineControl downloadingBottomLine;
		private LineControl downloadingRightLine;
		private LineControl separatorLine;
		
		/// <summary>
		/// Gate for nearly every user command and for closing. When false, WndProc also freezes the
		/// window's position and size.
		/// </summary>
		private bool interactive;
		private bool menusEnabled;
		private bool progressVisible = false;

        /// <summary>
        /// Loads a cursor file and returns a native handle. LoadCursors wraps that handle in a
        /// Cursor.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LoadCursorFromFileW", CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadCursorFromFile(string lpFileName);

        [DllImport("user32.dll", EntryPoint = "LoadCursorFromFileW", CharSet = CharSet.Unicode)]
        public static extern IntPtr LoadCursorFromFile(IntPtr hinst, string lpszCursor);

		/// <summary>
		/// Order matters here. The controller is stored first because LoadCursors reads its install
		/// directory. InitializeComponent must run before pathBoxLabel is touched. The hit areas
		/// must exist before any mouse event reaches the GL view.
		/// </summary>
		internal MainForm(AppController controller)
		{
			this.controller = controller;
			this.InitializeComponent();

			pathBoxLabel.Text = "";
			this.CreateHitAreas();
			this.LoadCursors();
			this.Height -= 21;

			// Computed after the height adjustment, so it reflects the final bounds, not the
			// designer size.
			aspectRatio = ((float)(Bounds.Width - 6) / (Bounds.Height - 56));

			// Starts with the document-dependent menu items disabled.
			this.SetMenusEnabled(false);
			// Layout is suspended while the GL view is configured and added, so docking is
			// computed once at ResumeLayout.
			this.SuspendLayout();

			glViewport = new GlBrowserView(this, controller);
			glViewport.Dock = DockStyle.Fill;
			glViewport.Location = new System.Drawing.Point(0, 0);
			glViewport.Name = "opengl";
			glViewport.Size = new System.Drawing.Size(10, 10);
			glViewport.TabIndex = 1;
			glViewport.Visible = true;

			glViewport.MouseLeave += new EventHandler(this.GlViewport_MouseLeave);			
			// These are the view's own GL events, carrying GL-space coordinates. The
			// frame-rendered event is routed to GlViewport_Click, which replays hover logic for
			// the current pointer position.
			glViewport.AddGlMouseMove(new ActionHandler(this.GlViewport_MouseMove));
			glViewport.AddGlFrameRendered(new ClickHandler(this.GlViewport_Click));
			glViewport.AddGlMouseDown(new ActionHandler(this.GlViewport_MouseDown));
			glViewport.AddGlMouseUp(new ActionHandler(this.GlViewport_MouseUp));
			glViewport.AddDisplayChanged(new DisplayChangedEventHandler(this.GlViewport_DisplayChanged));

			// Z-order: the GL view goes in front, then the welcome panel is raised above it. The
			// welcome panel therefore covers the view until ShowWindow switches visibility.
			this.Controls.Add(glViewport);
			glViewport.BringToFront();
			welcomePanel.BringToFront();

			this.ResumeLayout(false);
			// Attached only after layout resumes, so the view already has its docked size.
			glViewport.Attach();
		}
		
		/// <summary>
		/// Disposes designer components when disposing is true, then defers to the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The client area is fixed at 451x384, and MinimumSize equals
		/// MaximumSize, so the border cannot resize the window; only the resize-corner panel can.
		/// KeyPreview routes keys to the form before child controls.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.visualStyleProvider = new Skybound.VisualStyles.VisualStyleProvider();
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.bottomRightPanel = new System.Windows.Forms.Panel();
			this.resizeCornerPanel = new System.Windows.Forms.Panel();
			this.downloadingPanel = new System.Windows.Forms.Panel();
			this.downloadingBottomLine = new LineControl();
			this.downloadingRightLine = new LineControl();
			this.downloadingTopLine = new LineControl();
			this.downloadingLeftLine = new LineControl();
			this.downloadProgressBar = new System.Windows.Forms.ProgressBar();
			this.downloadingLabel = new System.Windows.Forms.Label();
			this.pathBoxPanel = new System.Windows.Forms.Panel();
			this.pathBoxRightLine = new LineControl();
			this.pathBoxLeftLine = new LineControl();
			this.pathBoxBottomLine = new LineControl();
			this.pathBoxTopLine = new LineControl();
			this.pathBoxLabel = new System.Windows.Forms.Label();
			this.separatorLine = new LineControl();
			this.supportButton = new System.Windows.Forms.Button();
			this.learnButton = new System.Windows.Forms.Button();
			this.openLocationButton = new System.Windows.Forms.Button();
			this.openFileButton = new System.Windows.Forms.Button();
			this.welcomePanel = new System.Windows.Forms.Panel();
			this.welcomeLabel = new System.Windows.Forms.Label();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.fileMenu = new System.Windows.Forms.MenuItem();
			this.openFileMenuItem = new System.Windows.Forms.MenuItem();
			this.openLocationMenuItem = new System.Windows.Forms.MenuItem();
			this.openRecentMenuItem = new System.Windows.Forms.MenuItem();
			this.clearRecentMenuItem = new System.Windows.Forms.MenuItem();
			this.recentSeparatorMenuItem = new System.Windows.Forms.MenuItem();
			this.fileSeparator1 = new System.Windows.Forms.MenuItem();
			this.closeMenuItem = new System.Windows.Forms.MenuItem();
			this.fileSeparator2 = new System.Windows.Forms.MenuItem();
			this.startupPointMenuItem = new System.Windows.Forms.MenuItem();
			this.projectInfoMenuItem = new System.Windows.Forms.MenuItem();
			this.fileSeparator3 = new System.Windows.Forms.MenuItem();
			this.exitMenuItem = new System.Windows.Forms.MenuItem();
			this.editMenu = new System.Windows.Forms.MenuItem();
			this.clearCacheMenuItem = new System.Windows.Forms.MenuItem();
			this.clearHistoryMenuItem = new System.Windows.Forms.MenuItem();
			this.editSeparator = new System.Windows.Forms.MenuItem();
			this.optionsMenuItem = new System.Windows.Forms.MenuItem();
			this.viewMenu = new System.Windows.Forms.MenuItem();
			this.arrangeMenuItem = new System.Windows.Forms.MenuItem();
			this.defaultArrangeMenuItem = new System.Windows.Forms.MenuItem();
			this.viewSeparator1 = new System.Windows.Forms.MenuItem();
			this.mapWindowMenu = new System.Windows.Forms.MenuItem();
			this.commentWindowMenu = new System.Windows.Forms.MenuItem();
			this.viewSeparator2 = new System.Windows.Forms.MenuItem();
			this.windowsHeaderMenuItem = new System.Windows.Forms.MenuItem();
			this.viewerFocusMenuItem = new System.Windows.Forms.MenuItem();
			this.mapFocusMenuItem = new System.Windows.Forms.MenuItem();
			this.commentsFocusMenuItem = new System.Windows.Forms.MenuItem();
			this.helpMenu = new System.Windows.Forms.MenuItem();
			this.contentsMenuItem = new System.Windows.Forms.MenuItem();
			this.feedbackMenuItem = new System.Windows.Forms.MenuItem();
			this.helpSeparator1 = new System.Windows.Forms.MenuItem();
			this.websiteMenuItem = new System.Windows.Forms.MenuItem();
			this.onlineSupportMenuItem = new System.Windows.Forms.MenuItem();
			this.helpSeparator2 = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.bottomPanel.SuspendLayout();
			this.bottomRightPanel.SuspendLayout();
			this.downloadingPanel.SuspendLayout();
			this.pathBoxPanel.SuspendLayout();
			this.welcomePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelBottom
			// 
			this.bottomPanel.Controls.Add(this.bottomRightPanel);
			this.bottomPanel.Controls.Add(this.downloadingPanel);
			this.bottomPanel.Controls.Add(this.pathBoxPanel);
			this.bottomPanel.Controls.Add(this.separatorLine);
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.Location = new System.Drawing.Point(0, 360);
			this.bottomPanel.Name = "panelBottom";
			this.bottomPanel.Size = new System.Drawing.Size(451, 24);
			this.bottomPanel.TabIndex = 0;
			this.visualStyleProvider.SetVisualStyleSupport(this.bottomPanel, true);
			// 
			// panelBottomRight
			// 
			this.bottomRightPanel.Controls.Add(this.resizeCornerPanel);
			this.bottomRightPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.bottomRightPanel.Location = new System.Drawing.Point(434, 1);
			this.bottomRightPanel.Name = "panelBottomRight";
			this.bottomRightPanel.Size = new System.Drawing.Size(17, 23);
			this.bottomRightPanel.TabIndex = 3;
			this.visualStyleProvider.SetVisualStyleSupport(this.bottomRightPanel, true);
			// 
			// panelResizeCorner
			// 
			this.resizeCornerPanel.BackColor = System.Drawing.Color.Transparent;
			this.resizeCornerPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelResizeCorner.BackgroundImage")));
			this.resizeCornerPanel.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
			this.resizeCornerPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.resizeCornerPanel.Location = new System.Drawing.Point(0, 6);
			this.resizeCornerPanel.Name = "panelResizeCorner";
			this.resizeCornerPanel.Size = new System.Drawing.Size(17, 17);
			this.resizeCornerPanel.TabIndex = 0;
			this.visualStyleProvider.SetVisualStyleSupport(this.resizeCornerPanel, true);
			this.resizeCornerPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ResizeCorner_MouseUp);
			this.resizeCornerPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ResizeCorner_MouseMove);
			this.resizeCornerPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ResizeCorner_MouseDown);
			// 
			// panelDownloading
			// 
			this.downloadingPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.downloadingPanel.Controls.Add(this.downloadingBottomLine);
			this.downloadingPanel.Controls.Add(this.downloadingRightLine);
			this.downloadingPanel.Controls.Add(this.downloadingTopLine);
			this.downloadingPanel.Controls.Add(this.downloadingLeftLine);
			this.downloadingPanel.Controls.Add(this.downloadProgressBar);
			this.downloadingPanel.Controls.Add(this.downloadingLabel);
			this.downloadingPanel.Location = new System.Drawing.Point(256, 2);
			this.downloadingPanel.Name = "panelDownloading";
			this.downloadingPanel.Size = new System.Drawing.Size(178, 22);
			this.downloadingPanel.TabIndex = 3;
			this.visualStyleProvider.SetVisualStyleSupport(this.downloadingPanel, true);
			// 
			// lineDownloadingBottom
			// 
			this.downloadingBottomLine.BackColor = System.Drawing.SystemColors.Control;
			this.downloadingBottomLine.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.downloadingBottomLine.Location = new System.Drawing.Point(0, 21);
			this.downloadingBottomLine.Name = "lineDownloadingBottom";
			this.downloadingBottomLine.Size = new System.Drawing.Size(168, 1);
			this.downloadingBottomLine.TabIndex = 5;
			this.downloadingBottomLine.Visible = false;
			this.visualStyleProvider.SetVisualStyleSupport(this.downloadingBottomLine, true);
			// 
			// lineDownloadingRight
			// 
			this.downloadingRightLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.downloadingRightLine.BackColor = System.Drawing.SystemColors.Control;
			this.downloadingRightLine.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.downloadingRightLine.Location = new System.Drawing.Point(177, 0);
			this.downloadingRightLine.Name = "lineDownloadingRight";
			this.downloadingRightLine.Size = new System.Drawing.Size(1, 22);
			this.downloadingRightLine.TabIndex = 4;
			this.downloadingRightLine.Visible = false;
			this.visualStyleProvider.SetVisualStyleSupport(this.downloadingRightLine, true);
			// 
			// lineDownloadingTop
			// 
			this.downloadingTopLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.downloadingTopLine.BackColor = System.Drawing.SystemColors.Control;
			this.downloadingTopLine.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.downloadingTopLine.Location = new System.Drawing.Point(0, 0);
			this.downloadingTopLine.Name = "lineDownloadingTop";
			this.downloadingTopLine.Size = new System.Drawing.Size(178, 1);
			this.downloadingTopLine.TabIndex = 3;
			this.downloadingTopLine.Visible = false;
			this.visualStyleProvider.SetVisualStyleSupport(this.downloadingTopLine, true);
			// 
			// lineDownloadingLeft
			// 
			this.downloadingLeftLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.downloadingLeftLine.BackColor = System.Drawing.SystemColors.Control;
			this.downloadingLeftLine.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.downloadingLeftLine.Location = new System.Drawing.Point(0, 0);
			this.downloadingLeftLine.Name = "lineDownloadingLeft";
			this.downloadingLeftLine.Size = new System.Drawing.Size(1, 22);
			this.downloadingLeftLine.TabIndex = 2;
			this.downloadingLeftLine.Visible = false;
			this.visualStyleProvider.SetVisualStyleSupport(this.downloadingLeftLine, true);
			// 
			// prgDownloading
			// 
			this.downloadProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.downloadProgressBar.Location = new System.Drawing.Point(84, 4);
			this.downloadProgressBar.Name = "prgDownloading";
			this.downloadProgressBar.Size = new System.Drawing.Size(90, 14);
			this.downloadProgressBar.TabIndex = 0;
			this.downloadProgressBar.Visible = false;
			// 
			// lblDownloading
			// 
			this.downloadingLabel.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.downloadingLabel.Location = new System.Drawing.Point(2, 3);
			this.downloadingLabel.Name = "lblDownloading";
			this.downloadingLabel.Size = new System.Drawing.Size(88, 16);
			this.downloadingLabel.TabIndex = 1;
			this.downloadingLabel.Text = "Downloading...";
			this.downloadingLabel.Visible = false;
			this.visualStyleProvider.SetVisualStyleSupport(this.downloadingLabel, true);
			// 
			// panelPathBox
			// 
			this.pathBoxPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pathBoxPanel.Controls.Add(this.pathBoxRightLine);
			this.pathBoxPanel.Controls.Add(this.pathBoxLeftLine);
			this.pathBoxPanel.Controls.Add(this.pathBoxBottomLine);
			this.pathBoxPanel.Controls.Add(this.pathBoxTopLine);
			this.pathBoxPanel.Controls.Add(this.pathBoxLabel);
			this.pathBoxPanel.Location = new System.Drawing.Point(0, 2);
			this.pathBoxPanel.Name = "panelPathBox";
			this.pathBoxPanel.Size = new System.Drawing.Size(254, 22);
			this.pathBoxPanel.TabIndex = 5;
			this.visualStyleProvider.SetVisualStyleSupport(this.pathBoxPanel, true);
			// 
			// linePathBoxRight
			// 
			this.pathBoxRightLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pathBoxRightLine.BackColor = System.Drawing.SystemColors.Control;
			this.pathBoxRightLine.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.pathBoxRightLine.Location = new System.Drawing.Point(253, 0);
			this.pathBoxRightLine.Name = "linePathBoxRight";
			this.pathBoxRightLine.Size = new System.Drawing.Size(1, 22);
			this.pathBoxRightLine.TabIndex = 10;
			this.pathBoxRightLine.Visible = false;
			this.visualStyleProvider.SetVisualStyleSupport(this.pathBoxRightLine, true);
			// 
			// linePathBoxLeft
			// 
			this.pathBoxLeftLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pathBoxLeftLine.BackColor = System.Drawing.SystemColors.Control;
			this.pathBoxLeftLine.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.pathBoxLeftLine.Location = new System.Drawing.Point(0, 0);
			this.pathBoxLeftLine.Name = "linePathBoxLeft";
			this.pathBoxLeftLine.Size = new System.Drawing.Size(1, 22);
			this.pathBoxLeftLine.TabIndex = 9;
			this.pathBoxLeftLine.Visible = false;
			this.visualStyleProvider.SetVisualStyleSupport(this.pathBoxLeftLine, true);
			// 
			// linePathBoxBottom
			// 
			this.pathBoxBottomLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pathBoxBottomLine.BackColor = System.Drawing.SystemColors.Control;
			this.pathBoxBottomLine.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.pathBoxBottomLine.Location = new System.Drawing.Point(1, 21);
			this.pathBoxBottomLine.Name = "linePathBoxBottom";
			this.pathBoxBottomLine.Size = new System.Drawing.Size(255, 1);
			this.pathBoxBottomLine.TabIndex = 8;
			this.pathBoxBottomLine.Visible = false;
			this.visualStyleProvider.SetVisualStyleSupport(this.pathBoxBottomLine, true);
			// 
			// linePathBoxTop
			// 
			this.pathBoxTopLine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pathBoxTopLine.BackColor = System.Drawing.SystemColors.Control;
			this.pathBoxTopLine.ForeColor = System.Drawing.SystemColors.ControlDark;
			this.pathBoxTopLine.Location = new System.Drawing.Point(0, 0);
			this.pathBoxTopLine.Name = "linePathBoxTop";
			this.pathBoxTopLine.Size = new System.Drawing.Size(255, 1);
			this.pathBoxTopLine.TabIndex = 6;
			this.pathBoxTopLine.Visible = false;
			this.visualStyleProvider.SetVisualStyleSupport(this.pathBoxTopLine, true);
			// 
			// lblPathBox
			// 
			this.pathBoxLabel.BackColor = System.Drawing.Color.Transparent;
			this.pathBoxLabel.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.pathBoxLabel.Location = new System.Drawing.Point(2, 3);
			this.pathBoxLabel.Name = "lblPathBox";
			this.pathBoxLabel.Size = new System.Drawing.Size(259, 17);
			this.pathBoxLabel.TabIndex = 4;
			this.pathBoxLabel.Text = "[Various Displayed Text Goes Here]";
			this.visualStyleProvider.SetVisualStyleSupport(this.pathBoxLabel, true);
			// 
			// uiLine1
			// 
			this.separatorLine.BackColor = System.Drawing.SystemColors.Control;
			this.separatorLine.Dock = DockStyle.Top;
			this.separatorLine.ForeColor = System.Drawing.SystemColors.Menu;
			this.separatorLine.Location = new System.Drawing.Point(0, 0);
			this.separatorLine.Name = "uiLine1";
			this.separatorLine.Size = new System.Drawing.Size(451, 1);
			this.separatorLine.TabIndex = 6;
			this.visualStyleProvider.SetVisualStyleSupport(this.separatorLine, true);
			// 
			// cmdSupport
			// 
			this.supportButton.BackColor = System.Drawing.Color.WhiteSmoke;
			this.supportButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.supportButton.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.supportButton.Image = ((System.Drawing.Image)(resources.GetObject("cmdSupport.Image")));
			this.supportButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.supportButton.Location = new System.Drawing.Point(208, 240);
			this.supportButton.Name = "cmdSupport";
			this.supportButton.Size = new System.Drawing.Size(162, 32);
			this.supportButton.TabIndex = 3;
			this.supportButton.Text = "        Get support online...";
			this.supportButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.visualStyleProvider.SetVisualStyleSupport(this.supportButton, true);
			this.supportButton.Click += new System.EventHandler(this.SupportButton_Click);
			// 
			// cmdLearn
			// 
			this.learnButton.BackColor = System.Drawing.Color.WhiteSmoke;
			this.learnButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.learnButton.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.learnButton.Image = ((System.Drawing.Image)(resources.GetObject("cmdLearn.Image")));
			this.learnButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.learnButton.Location = new System.Drawing.Point(208, 200);
			this.learnButton.Name = "cmdLearn";
			this.learnButton.Size = new System.Drawing.Size(162, 32);
			this.learnButton.TabIndex = 2;
			this.learnButton.Text = "        Learn about Belvatia...";
			this.learnButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.visualStyleProvider.SetVisualStyleSupport(this.learnButton, true);
			this.learnButton.Click += new System.EventHandler(this.LearnButton_Click);
			// 
			// cmdOpenLocation
			// 
			this.openLocationButton.BackColor = System.Drawing.Color.WhiteSmoke;
			this.openLocationButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.openLocationButton.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.openLocationButton.Image = ((System.Drawing.Image)(resources.GetObject("cmdOpenLocation.Image")));
			this.openLocationButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.openLocationButton.Location = new System.Drawing.Point(208, 160);
			this.openLocationButton.Name = "cmdOpenLocation";
			this.openLocationButton.Size = new System.Drawing.Size(162, 32);
			this.openLocationButton.TabIndex = 1;
			this.openLocationButton.Text = "        Open Location...";
			this.openLocationButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.visualStyleProvider.SetVisualStyleSupport(this.openLocationButton, true);
			this.openLocationButton.Click += new System.EventHandler(this.OpenLocationButton_Click);
			// 
			// cmdOpenFile
			// 
			this.openFileButton.BackColor = System.Drawing.Color.WhiteSmoke;
			this.openFileButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.openFileButton.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.openFileButton.Image = ((System.Drawing.Image)(resources.GetObject("cmdOpenFile.Image")));
			this.openFileButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.openFileButton.Location = new System.Drawing.Point(208, 120);
			this.openFileButton.Name = "cmdOpenFile";
			this.openFileButton.Size = new System.Drawing.Size(162, 32);
			this.openFileButton.TabIndex = 0;
			this.openFileButton.Text = "        Open File...";
			this.openFileButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.visualStyleProvider.SetVisualStyleSupport(this.openFileButton, true);
			this.openFileButton.Click += new System.EventHandler(this.OpenFileButton_Click);
			// 
			// panelWelcome
			// 
			this.welcomePanel.BackColor = System.Drawing.Color.White;
			this.welcomePanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelWelcome.BackgroundImage")));
			this.welcomePanel.Controls.Add(this.welcomeLabel);
			this.welcomePanel.Controls.Add(this.supportButton);
			this.welcomePanel.Controls.Add(this.openFileButton);
			this.welcomePanel.Controls.Add(this.openLocationButton);
			this.welcomePanel.Controls.Add(this.learnButton);
			this.welcomePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.welcomePanel.Location = new System.Drawing.Point(0, 0);
			this.welcomePanel.Name = "panelWelcome";
			this.welcomePanel.Size = new System.Drawing.Size(451, 360);
			this.welcomePanel.TabIndex = 2;
			this.visualStyleProvider.SetVisualStyleSupport(this.welcomePanel, true);
			// 
			// lblWelcome
			// 
			this.welcomeLabel.BackColor = System.Drawing.Color.Transparent;
			this.welcomeLabel.Font = new System.Drawing.Font("Trebuchet MS", 22F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.welcomeLabel.Location = new System.Drawing.Point(208, 40);
			this.welcomeLabel.Name = "label1";
			this.welcomeLabel.Size = new System.Drawing.Size(160, 48);
			this.welcomeLabel.TabIndex = 4;
			this.welcomeLabel.Text = "Welcome";
			this.welcomeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.visualStyleProvider.SetVisualStyleSupport(this.welcomeLabel, true);
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																			   this.fileMenu,
																			   this.editMenu,
																			   this.viewMenu,
																			   this.helpMenu});
			// 
			// fileMenu
			// 
			this.fileMenu.Index = 0;
			this.fileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																			   this.openFileMenuItem,
																			   this.openLocationMenuItem,
																			   this.openRecentMenuItem,
																			   this.fileSeparator1,
																			   this.closeMenuItem,
																			   this.fileSeparator2,
																			   this.startupPointMenuItem,
																			   this.projectInfoMenuItem,
																			   this.fileSeparator3,
																			   this.exitMenuItem});
			this.fileMenu.Text = "&File";
			// 
			// openFileMenuItem
			// 
			this.openFileMenuItem.Index = 0;
			this.openFileMenuItem.Text = "&Open File...";
			this.openFileMenuItem.Click += new System.EventHandler(this.OpenFile);
			// 
			// openLocationMenuItem
			// 
			this.openLocationMenuItem.Index = 1;
			this.openLocationMenuItem.Text = "Open &Location...";
			this.openLocationMenuItem.Click += new System.EventHandler(this.OpenLocation);
			// 
			// openRecentMenuItem
			// 
			this.openRecentMenuItem.Index = 2;
			this.openRecentMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																			   this.clearRecentMenuItem,
																			   this.recentSeparatorMenuItem});
			this.openRecentMenuItem.Text = "Open &Recent";
			// 
			// clearRecentMenuItem
			// 
			this.clearRecentMenuItem.Index = 0;
			this.clearRecentMenuItem.Text = "&Clear Recent";
			this.clearRecentMenuItem.Click += new System.EventHandler(this.ClearRecent_Click);
			// 
			// recentSeparatorMenuItem
			// 
			this.recentSeparatorMenuItem.Index = 1;
			this.recentSeparatorMenuItem.Text = "-";
			// 
			// fileSeparator1
			// 
			this.fileSeparator1.Index = 3;
			this.fileSeparator1.Text = "-";
			// 
			// closeMenuItem
			// 
			this.closeMenuItem.Index = 4;
			this.closeMenuItem.Text = "&Close";
			this.closeMenuItem.Click += new System.EventHandler(this.CloseDocument);
			// 
			// fileSeparator2
			// 
			this.fileSeparator2.Index = 5;
			this.fileSeparator2.Text = "-";
			// 
			// startupPointMenuItem
			// 
			this.startupPointMenuItem.Index = 6;
			this.startupPointMenuItem.Text = "Go to Startup &Point";
			this.startupPointMenuItem.Click += new System.EventHandler(this.StartupPoint_Click);
			// 
			// projectInfoMenuItem
			// 
			this.projectInfoMenuItem.Index = 7;
			this.projectInfoMenuItem.Text = "Project &Info...";
			this.projectInfoMenuItem.Click += new System.EventHandler(this.ShowProjectInfo);
			// 
			// fileSeparator3
			// 
			this.fileSeparator3.Index = 8;
			this.fileSeparator3.Text = "-";
			// 
			// exitMenuItem
			// 
			this.exitMenuItem.Index = 9;
			this.exitMenuItem.Text = "E&xit";
			this.exitMenuItem.Click += new System.EventHandler(this.CloseWindow);
			// 
			// editMenu
			// 
			this.editMenu.Index = 1;
			this.editMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																			   this.clearCacheMenuItem,
																			   this.clearHistoryMenuItem,
																			   this.editSeparator,
																			   this.optionsMenuItem});
			this.editMenu.Text = "&Edit";
			// 
			// clearCacheMenuItem
			// 
			this.clearCacheMenuItem.Index = 0;
			this.clearCacheMenuItem.Text = "Clear &Cache";
			this.clearCacheMenuItem.Click += new System.EventHandler(this.ClearCache_Click);
			// 
			// clearHistoryMenuItem
			// 
			this.clearHistoryMenuItem.Index = 1;
			this.clearHistoryMenuItem.Text = "Clear &History";
			this.clearHistoryMenuItem.Click += new System.EventHandler(this.ClearHistory_Click);
			// 
			// editSeparator
			// 
			this.editSeparator.Index = 2;
			this.editSeparator.Text = "-";
			// 
			// optionsMenuItem
			// 
			this.optionsMenuItem.Index = 3;
			this.optionsMenuItem.Text = "&Options...";
			this.optionsMenuItem.Click += new System.EventHandler(this.ShowOptionsDialog);
			// 
			// viewMenu
			// 
			this.viewMenu.Index = 2;
			this.viewMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																			   this.arrangeMenuItem,
																			   this.viewSeparator1,
																			   this.mapWindowMenu,
																			   this.commentWindowMenu,
																			   this.viewSeparator2,
																			   this.windowsHeaderMenuItem,
																			   this.viewerFocusMenuItem,
																			   this.mapFocusMenuItem,
																			   this.commentsFocusMenuItem});
			this.viewMenu.Text = "&View";
			// 
			// arrangeMenuItem
			// 
			this.arrangeMenuItem.Index = 0;
			this.arrangeMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																			   this.defaultArrangeMenuItem});
			this.arrangeMenuItem.Text = "&Arrange";
			// 
			// defaultArrangeMenuItem
			// 
			this.defaultArrangeMenuItem.Index = 0;
			this.defaultArrangeMenuItem.Text = "&Default";
			this.defaultArrangeMenuItem.Click += new System.EventHandler(this.DefaultArrange_Click);
			// 
			// viewSeparator1
			// 
			this.viewSeparator1.Index = 1;
			this.viewSeparator1.Text = "-";
			// 
			// mapWindowMenu
			// 
			this.mapWindowMenu.Index = 2;
			this.mapWindowMenu.Text = "&Map Window";
			this.mapWindowMenu.Click += new System.EventHandler(this.ToggleMapWindow);
			// 
			// commentWindowMenu
			// 
			this.commentWindowMenu.Index = 3;
			this.commentWindowMenu.Text = "&Comment Window";
			this.commentWindowMenu.Click += new System.EventHandler(this.ToggleCommentWindow);
			// 
			// viewSeparator2
			// 
			this.viewSeparator2.Index = 4;
			this.viewSeparator2.Text = "-";
			this.viewSeparator2.Visible = false;
			// 
			// windowsHeaderMenuItem
			// 
			this.windowsHeaderMenuItem.Index = 5;
			this.windowsHeaderMenuItem.Text = " - Windows -";
			this.windowsHeaderMenuItem.Visible = false;
			// 
			// viewerFocusMenuItem
			// 
			this.viewerFocusMenuItem.Index = 6;
			this.viewerFocusMenuItem.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.viewerFocusMenuItem.Text = "Viewer";
			this.viewerFocusMenuItem.Visible = false;
			this.viewerFocusMenuItem.Click += new System.EventHandler(this.FocusViewer);
			// 
			// mapFocusMenuItem
			// 
			this.mapFocusMenuItem.Index = 7;
			this.mapFocusMenuItem.Shortcut = System.Windows.Forms.Shortcut.F3;
			this.mapFocusMenuItem.Text = "Map";
			this.mapFocusMenuItem.Visible = false;
			this.mapFocusMenuItem.Click += new System.EventHandler(this.FocusMap);
			// 
			// commentsFocusMenuItem
			// 
			this.commentsFocusMenuItem.Index = 8;
			this.commentsFocusMenuItem.Shortcut = System.Windows.Forms.Shortcut.F4;
			this.commentsFocusMenuItem.Text = "Comments";
			this.commentsFocusMenuItem.Visible = false;
			this.commentsFocusMenuItem.Click += new System.EventHandler(this.FocusComments);
			// 
			// helpMenu
			// 
			this.helpMenu.Index = 3;
			this.helpMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																			   this.contentsMenuItem,
																			   this.feedbackMenuItem,
																			   this.helpSeparator1,
																			   this.websiteMenuItem,
																			   this.onlineSupportMenuItem,
																			   this.helpSeparator2,
																			   this.aboutMenuItem});
			this.helpMenu.Text = "&Help";
			// 
			// contentsMenuItem
			// 
			this.contentsMenuItem.Index = 0;
			this.contentsMenuItem.Text = "&Contents...";
			this.contentsMenuItem.Click += new System.EventHandler(this.OpenHelp);
			// 
			// feedbackMenuItem
			// 
			this.feedbackMenuItem.Index = 1;
			this.feedbackMenuItem.Text = "&Submit Feedback...";
			this.feedbackMenuItem.Click += new System.EventHandler(this.OpenFeedback);
			// 
			// helpSeparator1
			// 
			this.helpSeparator1.Index = 2;
			this.helpSeparator1.Text = "-";
			// 
			// websiteMenuItem
			// 
			this.websiteMenuItem.Index = 3;
			this.websiteMenuItem.Text = "Belvatia &Website...";
			this.websiteMenuItem.Click += new System.EventHandler(this.OpenWebsite);
			// 
			// onlineSupportMenuItem
			// 
			this.onlineSupportMenuItem.Index = 4;
			this.onlineSupportMenuItem.Text = "&Online Support";
			this.onlineSupportMenuItem.Click += new System.EventHandler(this.OpenSupport);
			// 
			// helpSeparator2
			// 
			this.helpSeparator2.Index = 5;
			this.helpSeparator2.Text = "-";
			// 
			// aboutMenuItem
			// 
			this.aboutMenuItem.Index = 6;
			this.aboutMenuItem.Text = "&About Belvatia Viewer...";
			this.aboutMenuItem.Click += new System.EventHandler(this.ShowAboutDialog);
			// 
			// BrowserController
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(451, 384);
			this.Controls.Add(this.welcomePanel);
			this.Controls.Add(this.bottomPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximumSize = new System.Drawing.Size(457, 416);
			this.Menu = this.mainMenu;
			this.MinimumSize = new System.Drawing.Size(457, 416);
			this.Name = "BrowserController";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Belvatia Viewer";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.CenterWindow);
			this.Move += new System.EventHandler(this.MainForm_Move);
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.MenuComplete += new System.EventHandler(this.MainForm_MenuComplete);
			this.bottomPanel.ResumeLayout(false);
			this.bottomRightPanel.ResumeLayout(false);
			this.downloadingPanel.ResumeLayout(false);
			this.pathBoxPanel.ResumeLayout(false);
			this.welcomePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		/// <summary>
		/// Filters window messages before the base form handles them.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message msg)
		{
			switch (msg.Msg)
			{
				case WM_WINDOWPOSCHANGING:                   
                    // When not interactive and visible, the proposed position and size are
                    // overwritten with the current ones and written back into lParam, so any move
                    // or resize is cancelled. The early return skips base processing.
                    if (!this.IsInteractive() && Visible)
					{
                        WindowPosition windowPos = (WindowPosition)Marshal.PtrToStructure(msg.LParam, typeof(WindowPosition));
                        
						windowPos.x = Left;
						windowPos.y = Top;
						windowPos.cx = Width;
						windowPos.cy = Height;

                        Marshal.StructureToPtr(windowPos, msg.LParam, false);

						return;
					}
					break;
				case WM_SYSCOMMAND:
					// The low four bits of the command are used by the system, so they are masked off.
					int command = (int)msg.WParam & 0xFFF0;
					switch (command)
					{
						// Minimize is turned away from this window. It stays Normal, and unless
						// input is locked the toolbar form is minimized instead. The message is
						// consumed either way.
						case SC_MINIMIZE:
							this.WindowState = FormWindowState.Normal;
							if (this.inputLocked == false)
							{
								controller.toolbarForm.WindowState = FormWindowState.Minimized;
							}
							return;
						// Maximize runs only when input is not locked. The resize corner is hidden
						// because ResizeCorner_MouseMove acts only in the Normal state.
						case SC_MAXIMIZE:
							if (this.inputLocked == false)
							{
								base.WndProc(ref msg);
	  							this.resizeCornerPanel.Visible = false;
							}
							return;
						// Restore always runs and shows the resize corner again.
						case SC_RESTORE:
							base.WndProc(ref msg);
							this.resizeCornerPanel.Visible = true;
							return;
					}
					break;
			}
			base.WndProc(ref msg);
		}
		
		internal bool IsInteractive()
		{
			return this.interactive;
		}
		
		internal void SetInteractive(bool value)
		{
			this.interactive = value;
		}
		
		internal bool AreMenusEnabled()
		{
			return this.menusEnabled;
		}
		
		/// <summary>
		/// Only the document-dependent items are toggled. Open, recent, exit, options and help stay
		/// as they are.
		/// </summary>
		internal void SetMenusEnabled(bool value)
		{
			this.menusEnabled = value;
			this.closeMenuItem.Enabled = this.menusEnabled;
			this.startupPointMenuItem.Enabled = this.menusEnabled;
			this.projectInfoMenuItem.Enabled = this.menusEnabled;
			this.defaultArrangeMenuItem.Enabled = this.menusEnabled;
			this.mapWindowMenu.Enabled = this.menusEnabled;
			this.commentWindowMenu.Enabled = this.menusEnabled;
		}
		
		internal bool IsProgressVisible()
		{
			return this.progressVisible;
		}
		
		/// <summary>
		/// Only the bar and the label are shown or hidden. The frame lines around the panel stay
		/// hidden.
		/// </summary>
		internal void SetProgressVisible(bool value)
		{
			this.progressVisible = value;
			this.downloadProgressBar.Visible = this.progressVisible;
			this.downloadingLabel.Visible = this.progressVisible;
		}
		
		internal void RaiseCenterRequest()
		{
			this.CenterWindow(this, new EventArgs());
		}
		
		/// <summary>
		/// Centres on the working area of the screen holding the window's location. For example, a
		/// 1280x1024 working area and a 457x416 window give (640-228, 512-208) = (412, 304), with
		/// integer division.
		/// </summary>
		private void CenterWindow(object sender, EventArgs e)
		{
			if (this.autoCenter)
			{
				Screen screen = Screen.FromPoint(this.Location);
				this.Location = new Point(screen.WorkingArea.Width / 2 - this.Width / 2, screen.WorkingArea.Height / 2 - this.Height / 2);
			}
			else
			{
				// A (0,0) maximum size removes the limit, so the viewer layout can grow.
				this.MaximumSize = new Size(0, 0);
			}
		}
		
		/// <summary>
		/// Records the pointer offset to the bottom-right corner. With Left 100, Width 457 and
		/// pointer X 550, resizeOffsetX is 7.
		/// </summary>
		private void ResizeCorner_MouseDown(object sender, MouseEventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.resizing = true;
			this.resizeOffsetX = this.Left + this.Width - MousePosition.X;
			this.resizeOffsetY = this.Top + this.Height - MousePosition.Y;
		}
		
		private void ResizeCorner_MouseUp(object sender, MouseEventArgs e)
		{
			this.resizing = false;
		}
		
		private void ResizeCorner_MouseMove(object sender, MouseEventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			if (this.resizing && this.WindowState == FormWindowState.Normal)
			{
				// Width follows the pointer. Height is derived so the client area keeps the
				// project's ratio.
				int width = MousePosition.X + this.resizeOffsetX - this.Left;
				float ratio = this.controller.projectManager.GetCurrentProject().GetAspectRatio().ToCode();
				// Height is client width without the side borders, divided by the ratio, plus the
				// bottom panel, caption, menu and top and bottom borders. With ratio 1.5, width
				// 608, border 4, caption 20, menu 20 and panel 24, that gives 600/1.5 + 24 + 20 +
				// 20 + 8 = 472.
				int height = (int)System.Math.Round((width - 2 * LayoutMetrics.GetBorderSize().Width) / ratio + this.bottomPanel.Height + LayoutMetrics.GetCaptionHeight() + LayoutMetrics.GetMenuHeight() + 2 * LayoutMetrics.GetBorderSize().Height);
				// If the height exceeds the virtual screen, it is clamped and the width is
				// recomputed from the clamped height by the inverse formula, keeping the ratio.
				if (height > SystemInformation.VirtualScreen.Height)
				{
					height = SystemInformation.VirtualScreen.Height;
					width = (int)System.Math.Round((height - LayoutMetrics.GetCaptionHeight() - LayoutMetrics.GetMenuHeight() - this.bottomPanel.Height - 2 * LayoutMetrics.GetBorderSize().Height) * ratio) + 2 * LayoutMetrics.GetBorderSize().Width;
				}
				this.Size = new Size(width, height);
			}
		}
		
		/// <summary>
		/// Creates the preferences dialog once, caches it on the controller, and shows it modally.
		/// </summary>
		internal void ShowOptionsDialog(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			if (this.controller.preferencesForm == null)
			{
				this.controller.preferencesForm = new PreferencesForm(this.controller);
			}
			this.controller.preferencesForm.ShowDialog();
		}
		
		/// <summary>
		/// Cancels closing while not interactive. Otherwise it lets the controller shut down before
		/// the window closes.
		/// </summary>
		private void MainForm_Closing(object sender, CancelEventArgs e)
		{
			if (!this.IsInteractive())
			{
				e.Cancel = true;
				return;
			}
 
			this.controller.Shutdown();
		}
		
		internal void CloseWindow(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.Close();
		}

		/// <summary>
		/// Keeps the toolbar form at the same location as this window.
		/// </summary>
		private void MainForm_Move(object sender, EventArgs e)
		{
			this.controller.toolbarForm.Location = this.Location;
		}
		
		/// <summary>
		/// Same lazy, cached, modal pattern as the options dialog.
		/// </summary>
		internal void ShowAboutDialog(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			if (this.controller.aboutForm == null)
			{
				this.controller.aboutForm = new AboutDialog(this.controller);
			}
			this.controller.aboutForm.ShowDialog();
		}
		
		internal void OpenFile(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.projectManager.OpenProjectFile(this);
		}
		
		private void OpenFileButton_Click(object sender, EventArgs e)
		{
			this.OpenFile(sender, e);
		}
		
		internal void OpenLocation(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			// Clears the address before showing, so the dialog never opens with a previous entry.
			this.controller.locationDialog.SetAddress("");
			this.controller.locationDialog.ShowLocationDialog();
		}
		
		private void OpenLocationButton_Click(object sender, EventArgs e)
		{
			this.OpenLocation(sender, e);
		}
		
		internal void OpenWebsite(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.OpenUrl("http://www.viewer-vendor.example/product.html");
		}
		
		private void LearnButton_Click(object sender, EventArgs e)
		{
			this.OpenWebsite(sender, e);
		}

		internal void OpenSupport(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.OpenUrl("http://www.viewer-vendor.example/support.html");
		}
		
		private void SupportButton_Click(object sender,EventArgs e)
		{
			this.OpenSupport(sender, e);
		}
		
		/// <summary>
		/// Chooses between the welcome layout and the viewer layout from autoCenter, sizes the
		/// window, then shows it.
		/// </summary>
		public void ShowWindow()
		{
			Screen screen = Screen.FromPoint(this.Location);
			int width;
			int height;
			if (this.autoCenter)
			{
				this.welcomePanel.Visible = true;
				this.glViewport.Visible = false;
				this.resizeCornerPanel.Visible = false;
				// The window is sized to the welcome background image plus borders, caption and
				// menu. Setting minimum and maximum to the same size fixes it, and it is centred
				// manually.
				this.Size = new System.Drawing.Size(this.welcomePanel.BackgroundImage.Width + 2 * LayoutMetrics.GetBorderSize().Width, this.welcomePanel.BackgroundImage.Height + 2 * LayoutMetrics.GetBorderSize().Height + LayoutMetrics.GetCaptionHeight() + LayoutMetrics.GetMenuHeight());
				this.MinimumSize = this.Size;
				this.MaximumSize = this.Size;
				this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
				this.Location = new Point((screen.WorkingArea.Width - this.Width) / 2, (screen.WorkingArea.Height - this.Height) / 2);
			}
			else
			{
				this.glViewport.Visible = true;
				this.welcomePanel.Visible = false;
				this.resizeCornerPanel.Visible = true;
				if (this.controller.projectManager.GetCurrentProject() != null)
				{
					// The minimum width is 328 and height follows the ratio. With ratio 1.5,
					// (328-8)/1.5 = 213, plus 76, gives 289.
					width = 328;
					height = (int)((width - 8) / this.controller.projectManager.GetCurrentProject().GetAspectRatio().ToCode()) + 76;
					this.MinimumSize = new System.Drawing.Size(width, height);
					// The maximized size fills the working-area width unless the height overflows.
					// On a 1280x800 area with ratio 1.5, 1272/1.5 + 76 = 924 > 800, so height
					// becomes 800 and width becomes 724*1.5 + 8 = 1094.
					width = screen.WorkingArea.Width;
					height = (int)((width - 8) / this.controller.projectManager.GetCurrentProject().GetAspectRatio().ToCode()) + 76;
					if (height > screen.WorkingArea.Height)
					{
						height = screen.WorkingArea.Height;
						width = (int)((height - 76) * this.controller.projectManager.GetCurrentProject().GetAspectRatio().ToCode()) + 8;
					}
					this.MaximizedBounds = new System.Drawing.Rectangle(screen.WorkingArea.Left, screen.WorkingArea.Top, width, height);
				}
			}
			this.Show();
		}
		
		internal void SetZoom(AspectRatio value)
		{
			this.aspectRatio = value.ToCode();
		}
			
		internal void ShowProjectInfo(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.projectInfo.ShowInfo();
		}
		
		/// <summary>
		/// Leaving the view clears the highlight, the label and the hover index. The view's
		/// selection is cleared only when input is not locked.
		/// </summary>
		private void GlViewport_MouseLeave(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
			
			this.controller.SetMapHighlight("");
			this.pathBoxLabel.Text = "";
			this.hoveredHotspot = -1;
			if (this.inputLocked == false)
			{
				this.glViewport.SetSelectedHotspot(-1);
			}
		}
		
		/// <summary>
		/// Chooses the cursor, path label and map highlight for the pointer. Checks run in order:
		/// interactive, locked, loaded node, view area. Inside the view area the order is preview
		/// mode, hotspot, forward area, left strip, right strip. A hotspot therefore wins over the
		/// navigation areas.
		/// </summary>
		private void GlViewport_MouseMove(object sender, GlMouseEventArgs e)
		{
			if (!this.IsInteractive())
			{
				this.glViewport.Cursor = defaultCursor;
				return;
			}

			if (this.inputLocked == true)
			{
				if (this.glViewport.Cursor != defaultCursor)
				{
					this.glViewport.Cursor = this.defaultCursor;
				}
				return;
			}

			if (this.controller.projectManager.GetCurrentProject() == null || this.currentNode == null)
			{
				this.glViewport.Cursor = defaultCursor;
				return;
			}
 
			float x = e.GetGlX();
			float y = e.GetGlY();
			if (this.viewArea.Contains(x, y))
			{
				// Runs even in preview mode because it also updates the view's hover selection.
				int index = this.HitTestHotspots(e);
				if (this.previewMode == true)
				{
					// Preview mode shows the current node's name and the exit cursor, whatever the
					// pointer is over.
					this.controller.SetMapHighlight(this.currentNode.GetName());
					this.pathBoxLabel.Text = this.currentNode.Shape.GetName();
					// Any exception from assigning a cursor is swallowed, and the remaining hover
					// updates still run.
					try
					{
						this.glViewport.Cursor = exitCursor;
					}
					catch {}

				}
				else if (index >= 0)
				{
					string text = null;
					// ImageSpot shows the spot's text. The four point facings resolve the link to
					// a record and show its shape name. Every other facing shows the raw link.
					HotSpot hotSpot = this.currentNode.Shape.GetHotSpots(this.currentDirection)[index];
					SpotType spotType = hotSpot.Facing;
					text = hotSpot.Link;
					string spotText = hotSpot.Text;
					string link = hotSpot.Link;
					this.pathBoxLabel.Text = "";
					if (EnumBase.Equal(spotType, SpotType.ImageSpot))
					{
						text = spotText;
						try
						{
							this.glViewport.Cursor = clickCursor;
						}
						catch
						{}
						this.controller.SetMapHighlight("");
					}
					else if (EnumBase.Equal(spotType, SpotType.PointSpotNorth) || EnumBase.Equal(spotType, SpotType.PointSpotEast) || EnumBase.Equal(spotType, SpotType.PointSpotSouth) || EnumBase.Equal(spotType, SpotType.PointSpotWest))
					{
						try
						{
							this.glViewport.Cursor = forwardCursor;
						}
						catch (System.Exception)
						{}

						// A point spot with no link reports an error in the label and stops before
						// any record lookup.
						if (text == null)
						{
							this.pathBoxLabel.Text = "Error: No Point Selected.";
							return;
						}
						// The link is resolved by name to an index and then to the record. If the
						// record has no shape, the label shows an empty string.
						int nodeIndex = this.controller.projectManager.GetCurrentProject().IndexOfRecord(text);
						ProjectRecord node = this.controller.projectManager.GetCurrentProject().GetRecordAt(nodeIndex);
						FlyFile file = node.Shape;
						if (file != null)
						{
							text = file.GetName();
						}
						else
						{
							text = "";
						}
						if (link != null)
						{
							this.controller.SetMapHighlight(link);
						}
						else
						{
							this.controller.SetMapHighlight("");
						}
					}
					else
					{
						text = link;
						try
						{
							this.glViewport.Cursor = clickCursor;
						}
						catch
						{}
						this.controller.SetMapHighlight("");
					}
					// A null text leaves the label as cleared at the start of this branch.
					if (text != null)
					{
						this.pathBoxLabel.Text = text;
					}
				}
				else if (this.forwardArea.Contains(x, y) && this.canMoveForward)
				{
					try
					{
						this.glViewport.Cursor = forwardCursor;
					}
					catch (Exception)
					{
					}
					// The forward area highlights the neighbour in the current direction and shows
					// its shape name.
					this.controller.SetMapHighlight(this.currentNode.GetValue(this.currentDirection));
					int targetIndex = this.controller.projectManager.GetCurrentProject().IndexOfRecord(this.currentNode.GetValue(this.currentDirection));
					ProjectRecord request = this.controller.projectManager.GetCurrentProject().GetRecordAt(targetIndex);
					FlyFile response = request.Shape;
					if (response != null)
					{
						this.pathBoxLabel.Text = response.GetName();
					}
					else
					{
						this.pathBoxLabel.Text = "";
					}
				}
				else if (this.leftArea.Contains(x, y))
				{
					try
					{
						this.glViewport.Cursor = leftCursor;
					}
					catch
					{}
					this.controller.SetMapHighlight("");
					this.pathBoxLabel.Text = "";
				}
				else if (this.rightArea.Contains(x, y))
				{
					try
					{
						this.glViewport.Cursor = rightCursor;
					}
					catch
					{}
					this.controller.SetMapHighlight("");
					this.pathBoxLabel.Text = "";
				}
				else
				{
					this.glViewport.Cursor = this.defaultCursor;
					this.controller.SetMapHighlight("");
					this.pathBoxLabel.Text = "";
				}
			}
			else
			{
				// Outside the view area, the highlight and label are cleared.
				this.Cursor = this.defaultCursor;
				this.controller.SetMapHighlight("");
				this.pathBoxLabel.Text = "";
			}
		}
		
		private void GlViewport_MouseDown(object sender, GlMouseEventArgs e)
		{
		}
		
		private void GlViewport_MouseUp(object sender, GlMouseEventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			// Only the left button acts. Other buttons fall through to the hover refresh at the
			// end.
			if (e.Button == MouseButtons.Left)
			{
				if (this.currentNode == null)
				{
					return;
				}
				if (this.inputLocked == true)
				{
					return;
				}
				float x = e.GetGlX();
				float y = e.GetGlY();
				if (this.previewMode == true)
				{
					// In preview, a single click leaves preview and reloads the current view.
					// Double clicks (Clicks of 2 or more) are ignored.
					if (e.Clicks < 2)
					{
						this.SetPreviewMode(false);
						this.RefreshView();
					}
					return;
				}
				int index = this.HitTestHotspots(e);
				if (index >= 0)
				{
					HotSpot hotSpot = this.currentNode.Shape.GetHotSpots(this.currentDirection)[index];
					// Hotspots with no link are ignored unless they are ImageSpot or WebSpot,
					// which act without one.
					if (hotSpot.Link == null && EnumBase.NotEqual(hotSpot.Facing, SpotType.ImageSpot) && EnumBase.NotEqual(hotSpot.Facing, SpotType.WebSpot))
					{
						return;
					}
					if (EnumBase.Equal(hotSpot.Facing, SpotType.ImageSpot))
					{
						if (hotSpot.Comments != null)
						{
							this.controller.commentForm.ShowComment(hotSpot.Comments);
						}
						else
						{
							this.controller.commentForm.ShowComment("");
						}
					}
					if (EnumBase.Equal(hotSpot.Facing, SpotType.WebSpot))
					{
						// A WebSpot clears the selection and the label, and marks selectedIndex
						// with -2.
						this.selectedIndex = -2;
						this.glViewport.SetSelectedHotspot(-1);
						this.pathBoxLabel.Text = "";
					}
					string spotText = hotSpot.Text;
					if (spotText != null && EnumBase.Equal(hotSpot.Facing, SpotType.ImageSpot))
					{
						this.Text = "Belvatia Viewer - " + this.currentNode.Shape.GetName() + " - " + spotText;
					}
					// Every accepted hotspot is passed to the controller with its link and facing,
					// even a null link for image or web spots.
					this.controller.FollowLink(hotSpot.Link, hotSpot.Facing);
				}
				else if (this.forwardArea.Contains(x, y) && this.canMoveForward)
				{
					this.GoToStartupPoint();
				}
				else if (this.leftArea.Contains(x, y))
				{
					this.PreviousLayer();
				}
				else if (this.rightArea.Contains(x, y))
				{
					this.NextLayer();
				}
			}
			// Hover logic always reruns afterwards, so the cursor and label match the new state or
			// the other button.
			this.GlViewport_MouseMove(sender, e);
		}
		
		/// <summary>
		/// Returns the index of the first box in the current direction that contains the point and
		/// whose facing is not NotSet, or -1. Selection changes are pushed to the view only when
		/// the hover state changes, avoiding a redraw on every mouse move.
		/// </summary>
		private int HitTestHotspots(GlMouseEventArgs e)
		{
			if (this.currentNode.Shape == null)
			{
				this.hoveredHotspot = -1;
				this.glViewport.SetSelectedHotspot(-1);
				return -1;
			}

			float x = e.GetGlX();
			float y = e.GetGlY();
			// The first matching box wins, so overlapping boxes favour the lower index. Boxes with
			// a NotSet facing are skipped.
			for (int i = 0; i < this.currentNode.Shape.GetBoxCount(this.currentDirection); i++)
			{
				if (this.currentNode.Shape.GetHotSpots(this.currentDirection)[i].Contains(x, y) && EnumBase.NotEqual(this.currentNode.Shape.GetHotSpots(this.currentDirection)[i].Facing, SpotType.NotSet))
				{
					this.hoveredHotspot = i;
					this.glViewport.SetSelectedHotspot(i);
					return i;
				}
			}
			if (this.hoveredHotspot != -1)
			{
				this.hoveredHotspot = -1;
				this.glViewport.SetSelectedHotspot(-1);
			}
			// Both paths leave hoveredHotspot at -1 here, so this always returns -1.
			return this.hoveredHotspot;
		}
		
		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Marked handled before the gate, so keys never reach child controls, even when not
			// interactive.
			e.Handled = true;
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.HandleKeyDown(sender, e);
		}
		
		internal void ToggleMapWindow(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			// The menu check mark mirrors the map window's visibility. Hiding the window returns
			// focus to this form, and showing it focuses the map.
			if (this.mapWindowMenu.Checked)
			{
				this.mapWindowMenu.Checked = false;
				this.controller.mapForm.Hide();
				base.Focus();
			}
			else
			{
				this.mapWindowMenu.Checked = true;
				this.controller.mapForm.Show();
				this.controller.mapForm.Focus();
			}
		}
		
		internal void ToggleCommentWindow(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
			
			// Same toggle pattern as the map window, applied to the comment window.
			if (this.commentWindowMenu.Checked)
			{
				this.commentWindowMenu.Checked = false;
				this.controller.commentForm.Hide();
				base.Focus();
			}
			else
			{
				this.commentWindowMenu.Checked = true;
				this.controller.commentForm.Show();
				this.controller.commentForm.Focus();
			}
		}
		
		/// <summary>
		/// These focus handlers are not gated by IsInteractive.
		/// </summary>
		internal void FocusViewer(object sender, EventArgs e)
		{
			this.controller.MainView.Focus();
		}
		
		internal void FocusMap(object sender, EventArgs e)
		{
			this.controller.mapForm.Focus();
		}
		
		internal void FocusComments(object sender, EventArgs e)
		{
			this.controller.commentForm.Focus();
		}
		
		internal void CloseDocument(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.projectManager.CloseProject(this);
		}
		
		internal void OpenHelp(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.OpenUrl("http://www.viewer-vendor.example/support/help/mv_win/mv_win_help.html");
		}
		
		internal void OpenFeedback(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.OpenUrl("http://www.viewer-vendor.example/feedback.php");
		}
		
		/// <summary>
		/// Turns counter-clockwise: North→West→South→East→North. The direction changes before
		/// Navigate so the load uses the new one. An unmatched direction stays unchanged but still
		/// navigates.
		/// </summary>
		internal void PreviousLayer()
		{
			if (this.currentNode == null)
			{
				return;
			}

			if (this.inputLocked == true)
			{
				return;
			}

			if (EnumBase.Equal(this.currentDirection, Direction.North))
			{
				this.currentDirection = Direction.West;
			}
			else if (EnumBase.Equal(this.currentDirection, Direction.East))
			{
				this.currentDirection = Direction.North;
			}
			else if (EnumBase.Equal(this.currentDirection, Direction.South))
			{
				this.currentDirection = Direction.East;
			}
			else if (EnumBase.Equal(this.currentDirection, Direction.West))
			{
				this.currentDirection = Direction.South;
			}
			this.Navigate(NavigationAction.Left);
		}
		
		/// <summary>
		/// Turns clockwise: North→East→South→West→North, then loads with the Right transition.
		/// </summary>
		internal void NextLayer()
		{
			if (this.currentNode == null)
			{
				return;
			}

			if (this.inputLocked == true)
			{
				return;
			}

			if (EnumBase.Equal(this.currentDirection, Direction.North))
			{
				this.currentDirection = Direction.East;
			}
			else if (EnumBase.Equal(this.currentDirection, Direction.East))
			{
				this.currentDirection = Direction.South;
			}
			else if (EnumBase.Equal(this.currentDirection, Direction.South))
			{
				this.currentDirection = Direction.West;
			}
			else if (EnumBase.Equal(this.currentDirection, Direction.West))
			{
				this.currentDirection = Direction.North;
			}
			this.Navigate(NavigationAction.Right);
		}
		
		internal void GoToStartupPoint()
		{
			if (this.currentNode == null || this.inputLocked)
			{
				return;
			}

			// The fixed marker value means there is no neighbour in this direction, so nothing
			// happens.
			if (this.currentNode.GetValue(this.currentDirection) == "99999999N999999999W")
			{
				return;
			}

			// Aborts if the controller cannot resolve the neighbour. Map following is switched off
			// before the move.
			ProjectRecord node = this.controller.FindNode(this.currentNode.GetValue(this.currentDirection));
			if (node == null)
			{
				return;
			}
			this.controller.mapForm.SetFollowing(false);
			// The new direction is read from the old node before currentNode is replaced.
			// Reversing these two lines would query the destination instead.
			this.currentDirection = this.currentNode.GetDirection(this.currentDirection);
			this.currentNode = node;
			this.Navigate(NavigationAction.Forward);
		}
		
		internal void SetDocument(ProjectRecord node)
		{
			this.SetDocumentAndLayer(node, Direction.North);
		}
		
		/// <summary>
		/// Loads a record in a given direction with the Load transition.
		/// </summary>
		internal void SetDocumentAndLayer(ProjectRecord node, Direction direction)
		{
			// Reselecting the same non-null record: in preview it only leaves preview and
			// refreshes, keeping the current direction. Otherwise it syncs the map first and then
			// reloads with the requested direction. The test uses reference equality.
			if (this.currentNode == node && this.currentNode != null)
			{
				if (this.previewMode)
				{
					this.SetPreviewMode(false);
					this.RefreshView();
					return;
				}
				this.SetPreviewMode(false);
				this.controller.SyncMap(this.currentDirection, this.currentNode.GetValue(this.currentDirection));
			}
			this.SetPreviewMode(false);
			this.currentNode = node;
			this.currentDirection = direction;
			this.Navigate(NavigationAction.Load);
		}
		
		/// <summary>
		/// Unlike SetDocumentAndLayer, this keeps preview mode untouched and uses the Forward
		/// transition.
		/// </summary>
		internal void SetDocumentSilently(ProjectRecord node, Direction direction)
		{
			this.currentNode = node;
			this.currentDirection = direction;
			this.Navigate(NavigationAction.Forward);
		}
		
		/// <summary>
		/// Uploads raw page bytes with interaction off. It bypasses pendingAction and the hotspot
		/// setup done by LoadPages.
		/// </summary>
		internal void ShowImage(byte[] data)
		{
			this.glViewport.SetInteractive(false);
			this.glViewport.UploadPage(data, NavigationAction.Forward);
		}
		
		internal void RefreshView()
		{
			this.Navigate(NavigationAction.Forward);
		}
		
		internal byte[] ReadResource(string name)
		{
			return this.controller.ReadResource(name);
		}
		
		internal void SetSuspended(bool value)
		{
			this.suspended = value;
			this.glViewport.SetInteractive(!value);
		}
		
		/// <summary>
		/// Unlocking needs currentNode and its Shape to be non-null. It then syncs the map and,
		/// outside preview, snapshots the hotspots, shows the direction's comment (empty when null)
		/// and sets the title from the shape and view names.
		/// </summary>
		internal void SetInputLocked(bool value)
		{
			this.inputLocked = value;
			if (!this.inputLocked)
			{
				this.controller.SyncMap(this.currentDirection, this.currentNode.GetValue(this.currentDirection));
				if (!this.previewMode)
				{
					this.CopyHotspots();
					if (this.currentNode.Shape.GetComment(this.currentDirection) != null)
					{
						this.controller.commentForm.ShowComment(this.currentNode.Shape.GetComment(this.currentDirection));
					}
					else
					{
						this.controller.commentForm.ShowComment("");
					}
					string text = this.currentNode.Shape.GetViewName(this.currentDirection);
					this.Text = "Belvatia Viewer - " + this.currentNode.Shape.GetName() + " - " + text;
				}
			}
		}
		
		/// <summary>
		/// Only changes are forwarded to the view.
		/// </summary>
		internal void SetTransitionTime(float time)
		{
			if (time != this.transitionTime)
			{
				this.transitionTime = time;
				glViewport.SetTransitionTime(time);
			}	
		}

		internal void SetPreviewMode(bool value)
		{
			this.previewMode = value;
		}
		
		internal void SetSelectedIndex(int value)
		{
			this.glViewport.SetColorDepth(value);
		}
		
		internal void SetPreviewFlag(bool value)
		{
			this.previewFlag = value;
		}
		
		internal void SetRedrawFlag(bool value)
		{
			this.glViewport.SetSmoothing(value);
		}
		
		internal void SetTileVisible(bool value)
		{
			this.glViewport.SetVerticalSync(value);
		}
		
		/// <summary>
		/// Clears the highlight, the label and the selection. selectedIndex -1 means nothing is
		/// selected.
		/// </summary>
		internal void ClearSelection()
		{
			this.controller.SetMapHighlight("");
			this.pathBoxLabel.Text = "";
			this.selectedIndex = -1;
			glViewport.SetSelectedHotspot(-1);
		}
		
		/// <summary>
		/// Requires a current project. It returns the aspect ratio's code.
		/// </summary>
		internal int GetZoomLevel()
		{
			return ((EnumBase)this.controller.projectManager.GetCurrentProject().GetAspectRatio()).ToCode();
		}
		
		/// <summary>
		/// Every move goes through here. The pending action is first set to the None marker
		/// and is replaced by the real action only once a node is known. With no node, the view and
		/// the comment window are reset and nothing is loaded.
		/// </summary>
		private void Navigate(NavigationAction action)
		{
			this.pendingAction = NavigationAction.None;
			if (this.currentNode == null)
			{
				this.glViewport.MakeCurrent();
				this.Text = "Belvatia Viewer";
				this.controller.commentForm.ShowComment("");
				this.controller.ResetViews(true);
				return;
			}
			// The fixed marker value in the current direction disables moving forward.
			if (this.currentNode.GetValue(this.currentDirection) == "99999999N999999999W")
			{
				this.canMoveForward = false;
			}
			else
			{
				this.canMoveForward = true;
			}
			this.pendingAction = action;
			// The cursor resets to Arrow until the next mouse move picks the right one.
			this.glViewport.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.controller.LoadNode(this.currentNode, this.currentDirection);
		}
		
		/// <summary>
		/// Runs after Navigate has chosen an action.
		/// </summary>
		internal void LoadPages(byte[] page)
		{
			// Spins while pendingAction is still None, so the upload always carries the action
			// Navigate set.
			while (EnumBase.Equal(this.pendingAction, NavigationAction.None))
			{
			}
			// The view is interactive only when the direction has at least one hotspot.
			this.hotspotCount = this.currentNode.Shape.GetBoxCount(this.currentDirection);
			this.glViewport.SetHotspots(this.currentNode.Shape.GetHotSpots(this.currentDirection), this.hotspotCount);
			if (this.hotspotCount > 0)
			{
				this.glViewport.SetInteractive(true);
			}
			else
			{
				this.glViewport.SetInteractive(false);
			}
			this.glViewport.UploadPage(page, this.pendingAction);
		}
		
		/// <summary>
		/// Loads the custom cursors from the cursors folder under the install directory. addCursor
		/// is loaded here, and defaultCursor keeps its Arrow value.
		/// </summary>
		private void LoadCursors()
		{
			forwardCursor = new Cursor(LoadCursorFromFile(global::System.IO.Path.Combine(this.controller.installDirectory, "cursors\\forward.cur")));
			leftCursor = new Cursor(LoadCursorFromFile(global::System.IO.Path.Combine(this.controller.installDirectory, "cursors\\left.cur")));
			rightCursor = new Cursor(LoadCursorFromFile(global::System.IO.Path.Combine(this.controller.installDirectory, "cursors\\right.cur")));
			clickCursor = new Cursor(LoadCursorFromFile(global::System.IO.Path.Combine(this.controller.installDirectory, "cursors\\clickhotspot.cur")));
			addCursor = new Cursor(LoadCursorFromFile(global::System.IO.Path.Combine(this.controller.installDirectory, "cursors\\addcursor.cur")));
			exitCursor = new Cursor(LoadCursorFromFile(global::System.IO.Path.Combine(this.controller.installDirectory, "cursors\\exithotspot.cur")));
		}
		
		/// <summary>
		/// The whole view spans -1 to 1. Forward is the central square out to ±0.7, and left and
		/// right are 0.3-wide strips at the edges. MouseMove tests forward before the strips.
		/// </summary>
		private void CreateHitAreas()
		{
			this.viewArea = new HitBox(-1f, -1f, 1f, 1f);
			this.forwardArea = new HitBox(-0.7f, -0.7f, 0.7f, 0.7f);
			this.leftArea = new HitBox(-1f, -1f, -0.7f, 1f);
			this.rightArea = new HitBox(0.7f, -1f, 1f, 1f);
		}
		
		/// <summary>
		/// Copies only geometry, link and facing (not text or comments) for the first hotspotCount
		/// boxes. hotspotCount comes from the last LoadPages, and it must not exceed MaxBoxes.
		/// </summary>
		private void CopyHotspots()
		{
			if (this.currentNode == null)
			{
				return;
			}
 
			HotSpot[] array = this.currentNode.Shape.GetHotSpots(this.currentDirection);
			for (int i = 0; i < this.hotspotCount; i++)
			{
				this.hotspotCopies[i] = new HotSpot();
				this.hotspotCopies[i].Left = array[i].Left;
				this.hotspotCopies[i].Top = array[i].Top;
				this.hotspotCopies[i].Right = array[i].Right;
				this.hotspotCopies[i].Bottom = array[i].Bottom;
				this.hotspotCopies[i].Link = array[i].Link;
				this.hotspotCopies[i].Facing = array[i].Facing;
			}
		}
		
		/// <summary>
		/// Drops the current record, leaves preview and clears the selection. It resets the title
		/// and comment, then recentres or lifts the size limit depending on autoCenter.
		/// </summary>
		internal void ResetDocument()
		{
			this.canMoveForward = false;
			this.currentNode = null;
			this.previewMode = false;
			this.selectedIndex = -1;
			this.glViewport.MakeCurrent();

			this.Text = "Belvatia Viewer";
			this.controller.commentForm.ShowComment("");

			this.CenterWindow(this, new EventArgs());
		}
		
		private void DefaultArrange_Click(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			// After arranging, both side windows are shown through their toggles, so the check
			// marks stay in step. Focus then returns here.
			this.controller.ArrangeWindows(this);
			if (!this.commentWindowMenu.Checked)
			{
				this.ToggleCommentWindow(this, new EventArgs());
			}
			if (!this.mapWindowMenu.Checked)
			{
				this.ToggleMapWindow(this, new EventArgs());
			}
			base.Focus();
		}
		
		private void MainForm_Resize(object sender, EventArgs e)
		{
			// Keeps the toolbar form as wide as this window.
			this.controller.toolbarForm.Width = this.Width;
		}
		
		private void ClearHistory_Click(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.mapForm.ClearHistory();
		}
		
		private void StartupPoint_Click(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.GoToStartupPoint();
		}
		
		private void ClearCache_Click(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
 
			this.controller.projectManager.ClearCache();
		}
		
		internal void RebuildRecentMenu()
		{
			// With no recent files the submenu is disabled, and its existing items are left in
			// place.
			if (this.controller.preferences.RecentFiles.Count < 1)
			{
				this.openRecentMenuItem.Enabled = false;
				return;
			}
			int count = this.controller.preferences.RecentFiles.Count;
			// The first two slots keep the clear item and the separator, and files follow from
			// index 2. Three files give five items, labelled "&1 - path" through "&3 - path".
			System.Windows.Forms.MenuItem[] menuItems = new System.Windows.Forms.MenuItem[count + 2];
			menuItems[0] = this.clearRecentMenuItem;
			menuItems[1] = this.recentSeparatorMenuItem;
			for (int i = 0; i < count; i++)
			{
				System.Windows.Forms.MenuItem menuItem = new System.Windows.Forms.MenuItem();
				menuItem.Index = i + 2;
				menuItem.Text = "&" + (i + 1).ToString() + " - " + this.controller.preferences.RecentFiles[i];
				menuItem.Click += new System.EventHandler(this.RecentItem_Click);
				menuItems[i + 2] = menuItem;
			}
			this.openRecentMenuItem.MenuItems.Clear();
			this.openRecentMenuItem.MenuItems.AddRange(menuItems);
			this.openRecentMenuItem.Enabled = true;
		}
		
		private void RecentItem_Click(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}


			System.Windows.Forms.MenuItem menuItem = (System.Windows.Forms.MenuItem)sender;
			// The item index minus 2 maps back to the RecentFiles position. This relies on the
			// layout built by RebuildRecentMenu.
			int i = menuItem.Index - 2;
			this.controller.OpenDocument((string)this.controller.preferences.RecentFiles[i], true);
		}
		
		private void ClearRecent_Click(object sender, EventArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}

			// Clears the list, saves preferences to their path, and has the controller rebuild
			// every recent menu.
			this.controller.preferences.ClearRecentFiles();
			this.controller.preferences.Save(this.controller.preferencesPath);
			this.controller.RefreshRecentMenus();
		}
		
		private void GlViewport_Click(object sender, ClickArgs e)
		{
			if (!this.IsInteractive())
			{
				return;
			}
			
			// Converts the screen pointer position to view client coordinates and replays a
			// synthetic mouse move, so hover state updates after a frame without any pointer
			// movement.
			System.Drawing.Rectangle rectangle = this.glViewport.RectangleToClient(new System.Drawing.Rectangle(MousePosition.X, MousePosition.Y, 0, 0));
			this.GlViewport_MouseMove(this, new GlMouseEventArgs(e.Button, 0, rectangle.X, rectangle.Y, 0, this.glViewport.Width, this.glViewport.Height, 0f, 0f, 1f));
		}
		
		private void MainForm_Activated(object sender, EventArgs e)
		{
			this.controller.WindowActivated(this);
		}
		
		internal void SetProgress(short value)
		{
			// Calls from other threads are marshalled to the UI thread through Invoke and return
			// once it has run.
			if (this.downloadProgressBar.InvokeRequired)
			{
				this.Invoke(new SetProgressDelegate(this.SetProgress), new object[]
				{
					value
				});
				return;
			}
			// Clamped to 0..100 before assignment: -5 becomes 0, and 130 becomes 100.
			if (value < 0)
			{
				value = 0;
			}
			if (value > 100)
			{
				value = 100;
			}
			this.downloadProgressBar.Value = value;
			this.downloadProgressBar.Refresh();
			// DoEvents lets pending paint messages run, so the bar redraws during long work on the
			// UI thread.
			Application.DoEvents();
		}
		
		internal void AdvanceProgress(short value)
		{
			if (this.downloadProgressBar.InvokeRequired)
			{
				this.Invoke(new AdvanceProgressDelegate(this.AdvanceProgress), new object[]
				{
					value
				});
				return;
			}
			// Adds to the current value and relies on SetProgress to clamp, so 95 + 10 ends at
			// 100.
			this.SetProgress((short)(this.downloadProgressBar.Value + value));
		}

		private void MainForm_MenuComplete(object sender, EventArgs e)
		{
			// Forces a GL redraw after a menu closes.
			this.glViewport.Invalidate();
		}

        private void GlViewport_DisplayChanged(object sender, DisplayChangedEventArgs e)
        {	
		}

        /// <summary>
        /// Mirrors the Win32 WINDOWPOS layout so WndProc can read and rewrite the lParam of
        /// WM_WINDOWPOSCHANGING. Field order and types must match that layout.
        /// </summary>
        private struct WindowPosition
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public uint flags;
        }

        internal delegate void ContentChangedHandler(ProjectRecord node, Direction direction);
        internal delegate void ContentHandler(ProjectRecord node);
        /// <summary>
        /// Used by SetProgress and AdvanceProgress to re-invoke themselves on the UI thread.
        /// </summary>
        private delegate void SetProgressDelegate(short value);
        private delegate void AdvanceProgressDelegate(short value);
	}
}
