/*
 * A GlPanel subclass that draws one triangle textured with a decoded image on a black background.
 * The base CreateContext calls InitializeGl while the rendering context is current, so the texture
 * is created there. Each Render then binds textures[0] and applies the base pan, zoom and scale.
 * Render swaps buffers itself instead of calling Present, so no frame-rendered event is raised.
 */
namespace DocViewer {
	using Controls;

	using Tao.OpenGl;
	using Tao.Platform.Windows;

	public class DummyGlPanel : GlPanel
	{

		private App.Preferences.FileOpenOptions owner;	// reference to form
		/// <summary>
		/// Only textures[0] is used; glGenTextures fills it in InitializeGl.
		/// </summary>
		protected uint[] textures = new uint[2];
		
		private System.ComponentModel.IContainer components = null;

		internal DummyGlPanel(App.Preferences.FileOpenOptions options)
		{
			owner = options;
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DummyGlPanel));
			this.SuspendLayout();
			// 
			// Canvas
			// 
			this.Canvas.Name = "panel1";
			// 
			// NoGlLabel
			// 
			this.NoGlLabel.Name = "label1";
			// 
			// DummyGL
			// 
			this.Name = "DummyGL";
			this.Controls.SetChildIndex(this.NoGlLabel, 0);
			this.Controls.SetChildIndex(this.Canvas, 0);
			this.ResumeLayout(false);

		}

		protected override void InitializeGl()
		{
			if (ColorDepth == 0)
			{
				/* Bits Per Pixel wasn't initialized to anything, so it wasn't associated with */
				/* an OpenGL object.  In this case, set some defaults for the best compatibility. */
				InternalFormat = Gl.GL_RGB;
				PixelFormat = Gl.GL_UNSIGNED_SHORT_1_5_5_5_REV;
				ColorDepth = 16;
			}

			TextureTarget = Gl.GL_TEXTURE_2D;

			TexCoords = new float[] {0.0f, 1.0f, 1.0f};

			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

			Gl.glClearColor(0f, 0f, 0f, 1f);
			Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);

			// Turn off Depth Buffer
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			// Turn off blending.
			Gl.glDisable(Gl.GL_BLEND);

			// Texturing stays on for every later draw because nothing here turns it off.
			Gl.glEnable(Gl.GL_TEXTURE_2D);

			int xtextureWidth = 64;
			
			byte [] thing;
			DecodedImage decoder = new ImageDecoder();
			decoder.DecodeFile("C:\\out.jpg", out thing, 64, 16);
				
			Gl.glGenTextures(1, out textures[0]);
			Gl.glBindTexture(Gl.GL_TEXTURE_2D, textures[0]);
			// The decoded bytes are uploaded as a 64 by 64 image of packed 16-bit pixels.
			Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGB, xtextureWidth, 64, 0, Gl.GL_BGRA, Gl.GL_UNSIGNED_SHORT_1_5_5_5_REV, thing);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
			Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
		}

		protected override void Render()
		{
			//Select OpenGL RC
			MakeCurrent();
			
			// Clear The Screen
			Gl.glClear(Gl.GL_COLOR_BUFFER_BIT );
			// Reset The Modelview Matrix
			Gl.glLoadIdentity();

			// These match the base Render, so mouse event positions built from PanX, PanY and Zoom
			// line up with the drawing.
			Gl.glScalef(ScaleX * Zoom, ScaleY * Zoom, 0);
			Gl.glTranslatef(PanX, PanY, 0);

			Gl.glBindTexture(Gl.GL_TEXTURE_2D, textures[0]);

			Gl.glBegin(Gl.GL_TRIANGLES);
			// The tip samples the middle of the first texture row, and the base corners sample the
			// ends of the last row.
			Gl.glTexCoord2f(.5f, 0);
			Gl.glVertex3f(0.0f, 1.0f, 0.0f);
			Gl.glTexCoord2f(0, 1);
			Gl.glVertex3f(-1.0f, -1.0f, 0);
			Gl.glTexCoord2f(1, 1);
			Gl.glVertex3f(1.0f, -1.0f, 0);
			Gl.glEnd();

			Gdi.SwapBuffers(DeviceContext);

			//Release the rendering context
			ReleaseCurrent();
		}
	}
}
