using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Controls;
using Layout;
using Mapping.Documents;
using Navigation;
using Spots;

namespace App.Preferences
{
	/// <summary>
	/// The map window: the open project's points, placed by the positions their ids hold
	/// ("37774900N122419400W" is latitude 37774900 north, longitude 122419400 west), over the
	/// project's background image and with the links between points as lines when the prefs ask for
	/// them; the current point with its facing, the highlighted point and the trail of points
	/// visited.
	/// </summary>
	public class MapForm : Form
	{
		private static readonly Regex PointId = new Regex("^([0-9]+)([NS])([0-9]+)([EW])$");

		private AppController controller;
		private ProjectDocument project;
		private Image background;
		private Hashtable positions = new Hashtable();
		internal ArrayList history = new ArrayList();
		internal string current;
		internal string highlight = "";
		private Direction facing = Direction.NoDirection;
		private bool following = true;

		internal MapForm(AppController controller)
		{
			this.controller = controller;
			this.BackColor = Color.White;
			this.ClientSize = new Size(294, 276);
			this.DoubleBuffered = true;
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.KeyPreview = true;
			this.MinimumSize = new Size(150, 150);
			this.Name = "MapController";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "  Map";
			this.KeyDown += new KeyEventHandler(this.MapForm_KeyDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MapForm_Closing);
			this.Activated += new EventHandler(this.MapForm_Activated);
			this.Resize += new EventHandler(this.MapForm_Resize);
		}

		/// <summary>
		/// The map of a newly opened project, or of none.
		/// </summary>
		internal void SetProject(ProjectDocument value)
		{
			project = value;
			positions.Clear();
			history.Clear();
			current = null;
			highlight = "";
			background = null;
			if (project != null)
			{
				for (int i = 0; i < project.GetRecordCount(); i++)
				{
					string id = project.GetRecordAt(i).GetName();
					Match match = PointId.Match(id);
					if (match.Success)
					{
						float latitude = float.Parse(match.Groups[1].Value) * (match.Groups[2].Value == "N" ? 1 : -1);
						float longitude = float.Parse(match.Groups[3].Value) * (match.Groups[4].Value == "E" ? 1 : -1);
						positions[id] = new PointF(longitude, -latitude);
					}
				}
				byte[] data = project.GetBackgroundFile() == null ? null : controller.ReadResource(project.GetBackgroundFile());
				if (data != null)
				{
					try
					{
						background = Image.FromStream(new MemoryStream(data));
					}
					catch (ArgumentException)
					{
					}
				}
			}
			Invalidate();
		}

		/// <summary>
		/// Marks the point shown in the viewer and its facing; a point that differs from the last one
		/// visited extends the trail. Null marks none.
		/// </summary>
		internal void SetCurrent(string id, Direction direction)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new CurrentHandler(SetCurrent), new object[] { id, direction });
				return;
			}
			current = id;
			facing = direction;
			if (id != null && (history.Count == 0 || (string)history[history.Count - 1] != id))
			{
				history.Add(id);
			}
			Invalidate();
		}

		/// <summary>
		/// Highlights a point of the project; any other id, "" among them, clears the highlight.
		/// </summary>
		internal void SetHighlight(string id)
		{
			string value = positions.ContainsKey(id) ? id : "";
			if (value != highlight)
			{
				highlight = value;
				Invalidate();
			}
		}

		internal void ClearHistory()
		{
			history.Clear();
			Invalidate();
		}

		/// <summary>
		/// Whether the map keeps following the point shown in the viewer; the viewer turns it off
		/// before it steps forward on its own.
		/// </summary>
		internal void SetFollowing(bool value)
		{
			following = value;
		}

		/// <summary>
		/// Where a map position falls in the window: the points, and the background where it is
		/// drawn, are fitted into the window with a margin.
		/// </summary>
		internal PointF ToWindow(PointF position)
		{
			RectangleF world = GetWorld();
			float margin = 16f;
			float scale = Math.Min((ClientSize.Width - 2 * margin) / world.Width, (ClientSize.Height - 2 * margin) / world.Height);
			float left = (ClientSize.Width - world.Width * scale) / 2f;
			float top = (ClientSize.Height - world.Height * scale) / 2f;
			return new PointF(left + (position.X - world.Left) * scale, top + (position.Y - world.Top) * scale);
		}

		private RectangleF GetWorld()
		{
			bool empty = true;
			RectangleF world = RectangleF.Empty;
			foreach (PointF position in positions.Values)
			{
				RectangleF spot = new RectangleF(position, SizeF.Empty);
				world = empty ? spot : RectangleF.Union(world, spot);
				empty = false;
			}
			if (DrawsBackground())
			{
				RectangleF box = GetBackgroundBox();
				world = empty ? box : RectangleF.Union(world, box);
			}
			// A single point, or points on one line, still get an area to be fitted in.
			world.Inflate(world.Width == 0 ? 1 : 0, world.Height == 0 ? 1 : 0);
			return world;
		}

		private RectangleF GetBackgroundBox()
		{
			HitBox box = project.GetBackground();
			return RectangleF.FromLTRB(Math.Min(box.Left, box.Right), Math.Min(box.Top, box.Bottom), Math.Max(box.Left, box.Right), Math.Max(box.Top, box.Bottom));
		}

		private bool DrawsBackground()
		{
			return background != null && controller.preferences.BackgroundOn;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (project == null)
			{
				return;
			}
			Graphics g = e.Graphics;
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			if (DrawsBackground())
			{
				RectangleF box = GetBackgroundBox();
				PointF topLeft = ToWindow(box.Location);
				PointF bottomRight = ToWindow(new PointF(box.Right, box.Bottom));
				g.DrawImage(background, RectangleF.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y));
			}
			if (controller.preferences.LinesOn)
			{
				for (int i = 0; i < project.GetRecordCount(); i++)
				{
					ProjectRecord record = project.GetRecordAt(i);
					for (int d = 1; d <= Direction.DirectionCount; d++)
					{
						DrawLink(g, Pens.Gray, record.GetName(), record.GetValue(Direction.FromOrdinal(d)));
					}
				}
			}
			using (Pen trail = new Pen(Color.RoyalBlue, 2f))
			{
				for (int i = 1; i < history.Count; i++)
				{
					DrawLink(g, trail, (string)history[i - 1], (string)history[i]);
				}
			}
			foreach (string id in positions.Keys)
			{
				PointF spot = ToWindow((PointF)positions[id]);
				g.FillEllipse(Brushes.Black, spot.X - 3, spot.Y - 3, 6, 6);
			}
			if (highlight != "")
			{
				PointF spot = ToWindow((PointF)positions[highlight]);
				using (Pen ring = new Pen(Color.Orange, 2f))
				{
					g.DrawEllipse(ring, spot.X - 7, spot.Y - 7, 14, 14);
				}
			}
			if (current != null && positions.ContainsKey(current))
			{
				PointF spot = ToWindow((PointF)positions[current]);
				g.FillEllipse(Brushes.Red, spot.X - 5, spot.Y - 5, 10, 10);
				// North is up: the facing is drawn as a short line from the point.
				int ordinal = Direction.OrdinalOf(facing);
				if (ordinal >= 1 && ordinal <= 4)
				{
					float[] dx = new float[] { 0, 12, 0, -12 };
					float[] dy = new float[] { -12, 0, 12, 0 };
					using (Pen pointer = new Pen(Color.Red, 3f))
					{
						g.DrawLine(pointer, spot.X, spot.Y, spot.X + dx[ordinal - 1], spot.Y + dy[ordinal - 1]);
					}
				}
			}
		}

		private void DrawLink(Graphics g, Pen pen, string from, string to)
		{
			if (from != null && to != null && positions.ContainsKey(from) && positions.ContainsKey(to))
			{
				g.DrawLine(pen, ToWindow((PointF)positions[from]), ToWindow((PointF)positions[to]));
			}
		}

		private void MapForm_Resize(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void MapForm_KeyDown(object sender, KeyEventArgs e)
		{
			controller.HandleKeyDown(sender, e);
		}

		/// <summary>
		/// Closing only hides the map, through the viewer's View menu, so the menu's check mark follows.
		/// </summary>
		private void MapForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = true;
			controller.MainView.ToggleMapWindow(this, new EventArgs());
		}

		private void MapForm_Activated(object sender, EventArgs e)
		{
			controller.WindowActivated(this);
		}

		private delegate void CurrentHandler(string id, Direction direction);
	}
}
