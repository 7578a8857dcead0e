namespace Controls
{
	using System;
	using System.Windows.Forms;

	public delegate void ActionHandler(object sender, GlMouseEventArgs e);

	public delegate void ClickHandler(object sender, ClickArgs e);

	public delegate void DisplayChangedEventHandler(object sender, DisplayChangedEventArgs e);

	/// <summary>
	/// A mouse event on a GlPanel, with the panel size and the view's pan and zoom, so the pixel
	/// can be mapped into the -1..1 space the view draws in.
	/// </summary>
	public class GlMouseEventArgs : MouseEventArgs
	{
		private int width;
		private int height;
		private float panX;
		private float panY;
		private float zoom;

		public GlMouseEventArgs(MouseEventArgs e, int width, int height, float panX, float panY, float zoom)
			: this(e.Button, e.Clicks, e.X, e.Y, e.Delta, width, height, panX, panY, zoom)
		{
		}

		public GlMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta, int width, int height, float panX, float panY, float zoom)
			: base(button, clicks, x, y, delta)
		{
			this.width = width;
			this.height = height;
			this.panX = panX;
			this.panY = panY;
			this.zoom = zoom;
		}

		/// <summary>-1 at the left edge, 1 at the right, before pan and zoom.</summary>
		public float GetGlX()
		{
			return (2f * X / width - 1f) / zoom - panX;
		}

		/// <summary>-1 at the top edge, 1 at the bottom: the view flips y, so y grows downwards.</summary>
		public float GetGlY()
		{
			return (2f * Y / height - 1f) / zoom - panY;
		}
	}

	/// <summary>Raised after a frame is shown, with the mouse buttons held at that moment.</summary>
	public class ClickArgs : EventArgs
	{
		public MouseButtons Button;

		public ClickArgs(MouseButtons button)
		{
			Button = button;
		}
	}

	public class DisplayChangedEventArgs : EventArgs
	{
		public ScreenInfo OldDisplay;
		public ScreenInfo NewDisplay;

		public DisplayChangedEventArgs(ScreenInfo oldDisplay, ScreenInfo newDisplay)
		{
			OldDisplay = oldDisplay;
			NewDisplay = newDisplay;
		}
	}
}
