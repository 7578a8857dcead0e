// Stand-in for Tao.OpenGl (Gl, GlExtensionLoader): the OpenGL renderer is a host this machine lacks.
// It holds only the constants and calls the viewer uses; nothing is drawn. Texture names are handed
// out in order, and the vendor string names this stand-in.
namespace Tao.OpenGl
{
	using System;
	using System.Runtime.InteropServices;

	public static class Gl
	{
		public const int GL_LINES = 0x0001;
		public const int GL_TRIANGLES = 0x0004;
		public const int GL_QUADS = 0x0007;
		public const int GL_COMPILE = 0x1300;
		public const int GL_SRC_ALPHA = 0x0302;
		public const int GL_ONE_MINUS_SRC_ALPHA = 0x0303;
		public const int GL_DEPTH_TEST = 0x0B71;
		public const int GL_BLEND = 0x0BE2;
		public const int GL_PERSPECTIVE_CORRECTION_HINT = 0x0C50;
		public const int GL_UNPACK_ROW_LENGTH = 0x0CF2;
		public const int GL_UNPACK_ALIGNMENT = 0x0CF5;
		public const int GL_TEXTURE_2D = 0x0DE1;
		public const int GL_FASTEST = 0x1101;
		public const int GL_MODELVIEW = 0x1700;
		public const int GL_PROJECTION = 0x1701;
		public const int GL_RGB = 0x1907;
		public const int GL_RGBA = 0x1908;
		public const int GL_VENDOR = 0x1F00;
		public const int GL_NEAREST = 0x2600;
		public const int GL_LINEAR = 0x2601;
		public const int GL_TEXTURE_MAG_FILTER = 0x2800;
		public const int GL_TEXTURE_MIN_FILTER = 0x2801;
		public const int GL_TEXTURE_WRAP_S = 0x2802;
		public const int GL_TEXTURE_WRAP_T = 0x2803;
		public const int GL_COLOR_BUFFER_BIT = 0x4000;
		public const int GL_BGRA = 0x80E1;
		public const int GL_BGRA_EXT = 0x80E1;
		public const int GL_CLAMP_TO_EDGE = 0x812F;
		public const int GL_UNSIGNED_INT_8_8_8_8 = 0x8035;
		public const int GL_UNSIGNED_SHORT_1_5_5_5_REV = 0x8366;

		private static readonly IntPtr vendor = Marshal.StringToHGlobalAnsi("Stand-in renderer (draws nothing)");
		private static uint lastTexture = 4;

		/// <summary>
		/// Returns the same vendor string whatever name is asked for, whereas OpenGL returns a
		/// different string for each name, such as the renderer or the version.
		/// </summary>
		public static IntPtr glGetString(int name) { return vendor; }
		/// <summary>
		/// The count is ignored and a counter hands out 5, then 6, and so on; OpenGL picks unused
		/// names itself.
		/// </summary>
		public static void glGenTextures(int count, out uint texture) { texture = ++lastTexture; }

		/// <summary>
		/// This and every drawing, state and matrix call below have empty bodies, whereas OpenGL
		/// would draw or change its state.
		/// </summary>
		public static void glBegin(int mode) { }
		public static void glEnd() { }
		public static void glVertex2f(float x, float y) { }
		public static void glVertex3f(float x, float y, float z) { }
		public static void glColor3f(float r, float g, float b) { }
		public static void glColor4f(float r, float g, float b, float a) { }
		public static void glTexCoord2f(float s, float t) { }
		public static void glBindTexture(int target, int texture) { }
		public static void glBindTexture(int target, uint texture) { }
		public static void glTexImage2D(int target, int level, int internalFormat, int width, int height, int border, int format, int type, ref byte pixels) { }
		public static void glTexImage2D(int target, int level, int internalFormat, int width, int height, int border, int format, int type, byte[] pixels) { }
		public static void glTexParameteri(int target, int name, int value) { }
		public static void glPixelStorei(int name, int value) { }
		public static void glHint(int target, int mode) { }
		public static void glNewList(int list, int mode) { }
		public static void glEndList() { }
		public static void glCallList(int list) { }
		public static void glClear(int mask) { }
		public static void glClearColor(float r, float g, float b, float a) { }
		public static void glBlendFunc(int source, int destination) { }
		public static void glEnable(int capability) { }
		public static void glDisable(int capability) { }
		public static void glLoadIdentity() { }
		public static void glScalef(float x, float y, float z) { }
		public static void glTranslatef(float x, float y, float z) { }
		public static void glMatrixMode(int mode) { }
		public static void glViewport(int x, int y, int width, int height) { }
	}

	public static class GlExtensionLoader
	{
		public static bool LoadExtension(string name) { return false; }
		/// <summary>No extension is present, so no address is found.</summary>
		public static IntPtr GetProcAddress(string name) { return IntPtr.Zero; }
	}
}
