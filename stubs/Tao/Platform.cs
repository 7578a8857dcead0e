// Stand-in for Tao.Platform.Windows (Wgl, Gdi, User): the Windows GL context calls are a host this
// machine lacks. A device context is the window handle itself, a context is a token, and nothing is drawn.
namespace Tao.Platform.Windows
{
	using System;

	public static class Wgl
	{
		private static readonly IntPtr context = new IntPtr(1);

		public static IntPtr wglCreateContext(IntPtr deviceContext) { return context; }
		public static bool wglDeleteContext(IntPtr renderContext) { return true; }
		public static bool wglMakeCurrent(IntPtr deviceContext, IntPtr renderContext) { return true; }
		public static bool wglSwapIntervalEXT(IntPtr procedure, int interval) { return true; }
	}

	public static class Gdi
	{
		public const int PFD_DOUBLEBUFFER = 0x01;
		public const int PFD_DRAW_TO_WINDOW = 0x04;
		public const int PFD_SUPPORT_OPENGL = 0x20;
		public const byte PFD_TYPE_RGBA = 0;
		public const byte PFD_MAIN_PLANE = 0;

		public struct PIXELFORMATDESCRIPTOR
		{
			public short nSize;
			public short nVersion;
			public int dwFlags;
			public byte iPixelType;
			public byte cColorBits;
			public byte cDepthBits;
			public byte iLayerType;
		}

		public static int ChoosePixelFormat(IntPtr deviceContext, ref PIXELFORMATDESCRIPTOR descriptor) { return 1; }
		public static bool SetPixelFormat(IntPtr deviceContext, int format, ref PIXELFORMATDESCRIPTOR descriptor) { return true; }
		public static bool SwapBuffers(IntPtr deviceContext) { return true; }
	}

	public static class User
	{
		public static IntPtr GetDC(IntPtr window) { return window; }
		public static int ReleaseDC(IntPtr window, IntPtr deviceContext) { return 1; }
	}
}
