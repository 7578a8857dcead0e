namespace Controls
{
	using System.Collections;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;

	/// <summary>
	/// The displays known to the application, by display number: the number that ends a screen's
	/// device name ("\\.\DISPLAY1" on Windows, "Display 0" under Mono).
	/// </summary>
	public class DisplayRegistry
	{
		private Hashtable displays = new Hashtable();

		public static int NumberOf(Screen screen)
		{
			return System.Int32.Parse(Regex.Match(screen.DeviceName, "[0-9]+$").Value);
		}

		/// <summary>
		/// The entry for a display number, read from its screen the first time; a number no screen
		/// has gives an entry with the unknown defaults.
		/// </summary>
		public ScreenInfo GetDisplay(int number)
		{
			ScreenInfo info = (ScreenInfo)displays[number];
			if(info != null)
				return info;

			info = new ScreenInfo();
			foreach(Screen screen in Screen.AllScreens)
			{
				if(NumberOf(screen) == number)
				{
					info.Name = screen.DeviceName;
					info.DisplayId = number;
					info.X = screen.Bounds.X;
					info.Y = screen.Bounds.Y;
					info.Width = screen.Bounds.Width;
					info.Height = screen.Bounds.Height;
					info.BitDepth = screen.BitsPerPixel;
				}
			}
			displays[number] = info;
			return info;
		}
	}
}
