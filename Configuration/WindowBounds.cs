namespace Configuration
{
    /// <summary>
    /// Location and size of one window, as the prefs file keeps them.
    /// </summary>
    public class WindowBounds
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;
    }
}
