// Stand-in for Skybound.VisualStyles.VisualStyleProvider, a Windows XP theming add-on not served here.
// Mono draws its own styles, so both calls leave the controls as they are.
namespace Skybound.VisualStyles
{
	public class VisualStyleProvider
	{
		public static void EnableVisualStyles() { }
		public void SetVisualStyleSupport(System.Windows.Forms.Control control, bool value) { }
	}
}
