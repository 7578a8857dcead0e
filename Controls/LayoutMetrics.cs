namespace Controls
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Sizes of the window chrome that the layout code adds around a client area.
	/// </summary>
	public class LayoutMetrics
	{
		public static Size GetBorderSize()
		{
			return SystemInformation.FixedFrameBorderSize;
		}

		public static int GetCaptionHeight()
		{
			return SystemInformation.CaptionHeight;
		}

		public static int GetMenuHeight()
		{
			return SystemInformation.MenuHeight;
		}
	}
}
