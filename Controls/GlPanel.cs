namespace Controls
{
	using System;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Threading;
	using System.Windows.Forms;

	using Tao.OpenGl;
	using Tao.Platform.Windows;

	/// <summary>
	/// This class specifies a GLPanel - i.e. a System.Windows.Forms.UserControl that uses OpenGL.
	/// <para>It is designed to be extended to make more specific viewers/drawpanels.</para>
	/// </summary>
	/// 
	public class GlPanel : System.Windows.Forms.UserControl
	{
		private const int CS_VREDRAW = 0x1;
		private const int CS_HREDRAW = 0x2;

		/// <summary>
		/// Whether the panel has been attached to its parent form.
		/// </summary>
		protected bool IsAttached = false;
		
		/// <summary>
		/// The current display number for OpenGL displays.  This is the display number of the 
		/// display where the top left corner of the main application window is located.
		/// </summary>
		protected int DisplayIndex;

		internal float PanX = 0, PanY = 0;
		protected float Zoom = 1;
		protected float ScaleX = 1f, ScaleY = 1; // These scales control the actual size of the objects in view.

		protected System.DateTime HoverStartTime;

		/// <summary>
		/// Indicates whether the mouse is currently down.
		/// </summary>
		protected bool IsMouseDown = false;

		/// <summary>
		/// Indicates whether a hover event is still to be reported.
		/// </summary>
		protected bool HoverPending = false;

		/// <summary>
		/// Indicates whether the mouse is inside the panel.
		/// </summary>
		protected bool MouseInside = false;

		protected System.Threading.Thread HoverThread;

		/// <summary>
		/// Position of the mouse when it was last clicked.
		/// </summary>
		protected System.Drawing.Point LastMousePoint;
		protected System.Windows.Forms.Panel Canvas;
		protected System.Windows.Forms.LinkLabel NoGlLabel;

		/// <summary>
		/// Whether or not OpenGL is used for rendering.
		/// </summary>
		protected bool RenderGl = true;

		// General OpenGL-related variables.
		//------------------------------------

		/// <summary>
		/// A pointer to the GLPanel's device context.
		/// </summary> 
		protected IntPtr DeviceContext = System.IntPtr.Zero;

		/// <summary>
		/// A pointer to our GLPanel.
		/// </summary>
		protected IntPtr CanvasHandle = System.IntPtr.Zero;

		/// <summary>
		/// A pointer to the OpenGL window rendering context.
		/// </summary>
		protected IntPtr RenderContext = System.IntPtr.Zero;

		/// <summary>
		/// Current GL video card driver vendor.
		/// </summary>
		protected string Vendor;

		/// <summary>
		/// Current bits per pixel for OpenGL.
		/// </summary>
		protected int ColorDepth = 16;

		/// <summary>
		/// Internal color format as specified by glTexImage2D.
		/// </summary>
		protected int InternalFormat = Gl.GL_RGB;

		/// <summary>
		/// External 16-bit or 32-bit pixel data format as specified by glTexImage2D.
		/// </summary>
		protected int PixelFormat = Gl.GL_UNSIGNED_SHORT_1_5_5_5_REV;

		/// <summary>
		/// Texture minification filter, nearest or linear.
		/// </summary>
		protected int TextureMinFilter = Gl.GL_LINEAR;

		/// <summary>
		/// GL texture width used in rotation.
		/// </summary>
		protected uint TextureWidth = 1024;

		/// <summary>
		/// GL texture height used in rotation.
		/// </summary>
		protected uint TextureHeight = 1024;

		/// <summary>
		/// GL_Texture_1D or GL_Texture_2D.
		/// </summary>
		protected int TextureTarget = Gl.GL_TEXTURE_2D;

		/// <summary>
		/// GL Draw color table.
		/// </summary>
		protected float[] TexCoords = {0.0f, 1.0f, 1.0f};

		// Event handling.
		private ActionHandler glMouseDown;
		private ActionHandler glMouseUp;
		private ActionHandler glMouseMove;
		private ClickHandler glFrameRendered;
		private ActionHandler glHovering;
		private ActionHandler glClick;
		private ActionHandler glDoubleClick;
		private DisplayChangedEventHandler displayChanged;

		// Component Designer generated code
		protected System.ComponentModel.Container Components = null;

		/// <summary>
		/// The displays known to the application.
		/// </summary>
		protected static DisplayRegistry Displays = new DisplayRegistry();

		public GlPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The link area below starts after this text, so the link covers only the last
			// sentence.
			NoGlLabel.Text = "Belvatia Viewer is not supported on this display." + Environment.NewLine +
				Environment.NewLine + Environment.NewLine + Environment.NewLine + Environment.NewLine +
				"Please verify that your video card supports OpenGL and that the latest video card driver from the card manufacturer is installed.";
			// Everything from this offset to the end of the text becomes the clickable link.
			int linkStart = NoGlLabel.Text.Length;
			NoGlLabel.Text = NoGlLabel.Text + Environment.NewLine + Environment.NewLine +
				"Click here to find out more information.";
			NoGlLabel.LinkArea = new LinkArea(linkStart, NoGlLabel.Text.Length);
			NoGlLabel.Links[0].LinkData = "www.viewer-support.example/faq/2005_001.html";

			// Set up FlickerFree style.
			this.CreateParams.ClassStyle |= CS_HREDRAW | CS_VREDRAW;

			// The designer size is 300x300 at this point, so both scales start at 1; they are not
			// updated on resize.
			ScaleX = 300f / base.Bounds.Width;
			ScaleY = 300f / base.Bounds.Height;
		}

		/// <summary>
		/// Add the viewer to the appropriate objects and do all the OpenGL setup.
		/// </summary>
		public virtual void Attach()
		{
			if(IsAttached)
				return;

			// Set before any setup work, so a second call through the Load event or a caller
			// returns at once even if setup below throws.
			IsAttached = true;

			// Set the current display number for OpenGL displays.
			DisplayIndex = DisplayRegistry.NumberOf(System.Windows.Forms.Screen.FromPoint(((System.Windows.Forms.Form) this.Parent).Location));

			// The context must exist before the parent Move handler can fire, since that handler
			// renders.
			CreateContext();

			// Add event handlers.
			this.Parent.Move += new System.EventHandler(this.OnParentMove);

			// Add a hover thread.
			HoverThread = new System.Threading.Thread(new ThreadStart(this.WatchHover));
			// The hover thread only polls and sleeps, so it runs below normal priority to leave
			// the UI thread responsive.
			HoverThread.Priority = System.Threading.ThreadPriority.BelowNormal;
			HoverThread.Name = "GLPanel HoverChecker";
			HoverThread.Start();
		}

		/// <summary>
		/// Do all the necessary initialization to allow OpenGL rendering to work.
		/// </summary>
		/// 
		public virtual void CreateContext()
		{
			// A depth of zero means no format was chosen; fall back to 16-bit 1-5-5-5 textures and
			// linear filtering.
			if(ColorDepth == 0)
			{
				// Bits Per Pixel was not initialized to anything.  So it wasn't associated with
				// an OpenGL object.  In this case, set some defaults for the best compatibility.
				InternalFormat = Gl.GL_RGB;
				PixelFormat = Gl.GL_UNSIGNED_SHORT_1_5_5_5_REV;
				ColorDepth = 16;
				TextureMinFilter = Gl.GL_LINEAR;
			}

			Gdi.PIXELFORMATDESCRIPTOR pfd = new Gdi.PIXELFORMATDESCRIPTOR();

			// Set the size of the structure.
			pfd.nSize = (short)Marshal.SizeOf(pfd);
			// The descriptor is filled before the old contexts are dropped, so a subclass override
			// sees the current ColorDepth.
			ConfigurePixelFormat(ref pfd);
			// Makes the old context current on this thread so it can be deleted below.
			MakeCurrent();

			// Reset if we're changing windows.
			if(RenderContext != System.IntPtr.Zero)
			{
				// Get rid of GL Rendering context.
				Wgl.wglDeleteContext(RenderContext);
				// Cleared so a failure below never leaves a handle to a deleted context.
				RenderContext = System.IntPtr.Zero;
			}

			if(DeviceContext != System.IntPtr.Zero)
			{
				// Get rid of Device context.
				User.ReleaseDC(CanvasHandle, DeviceContext);
				DeviceContext = System.IntPtr.Zero;
			}

			// Assign our panel handles.
			CanvasHandle = Canvas.Handle;
			// The canvas may be a new panel after a display change, so its handle is read fresh
			// every time.
			DeviceContext = User.GetDC(CanvasHandle);

			// Choose the OpenGL pixel format.
			int formatIndex = Gdi.ChoosePixelFormat(DeviceContext, ref pfd);
			// A window's pixel format can be set only once, which is why a display change builds a
			// new canvas instead of reusing the old one.
			Gdi.SetPixelFormat(DeviceContext, formatIndex, ref pfd);

			RenderContext = Wgl.wglCreateContext(DeviceContext);

			MakeCurrent();

			// Reading the vendor string needs a current context, so this must stay after
			// MakeCurrent.
			Vendor = Marshal.PtrToStringAnsi(Gl.glGetString(Gl.GL_VENDOR));

			// The Microsoft software renderer is not supported.
			if(Vendor == "Microsoft Corporation")
			{
				// With the canvas hidden, the label underneath shows the unsupported-display
				// message.
				Canvas.Visible = false;
				RenderGl = false;
			}
			else
			{
				Canvas.Visible = true;
				RenderGl = true;
			}

			// GL state belongs to the new context, so it is reinitialised every time the context
			// is recreated.
			InitializeGl();
			ReleaseCurrent();

			// The viewport is set after releasing because ResetViewport makes the context current
			// itself.
			ResetViewport();
		}

		/// <summary>
		/// Set the flags for the PixelFormatDescriptor that gets used when setting up our GL Display.
		/// </summary>
		/// 
		protected virtual void ConfigurePixelFormat(ref Gdi.PIXELFORMATDESCRIPTOR pfd)
		{
			// Flags.
			pfd.nVersion = 1;
			pfd.dwFlags = Gdi.PFD_SUPPORT_OPENGL | Gdi.PFD_DRAW_TO_WINDOW |
				Gdi.PFD_DOUBLEBUFFER;
			pfd.iPixelType = Gdi.PFD_TYPE_RGBA;
			// Convert.ToByte throws for depths above 255, while the cast on the next line would
			// wrap.
			pfd.cColorBits = Convert.ToByte(this.ColorDepth);
			// The depth buffer is given the same bit count as the color buffer.
			pfd.cDepthBits = (byte)ColorDepth;
			pfd.iLayerType = Gdi.PFD_MAIN_PLANE;
		}

		/// <summary>
		/// Set some variables and initial values for OpenGL.
		/// </summary>
		/// 
		protected virtual void InitializeGl()
		{
			TextureTarget = Gl.GL_TEXTURE_2D;

			TexCoords = new float[] {0.0f, 1.0f, 1.0f};

			// Tightly packed rows, so texture data whose row size is not a multiple of four
			// uploads correctly.
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT, 1);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

			Gl.glClearColor(1.0f, 1.0f, 1.0f, 1.0f);
			Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);

			// Turn off Depth Buffer
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			// Turn off blending.
			Gl.glDisable(Gl.GL_BLEND);
		}

		/// <summary>
		/// Draw something on the panel.  Should be overridden to draw whatever stuff we want to view.
		/// </summary>
		protected virtual void Render()
		{
			// Select the OpenGL rendering context
			MakeCurrent();

			Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);     // Clear The Screen

			Gl.glLoadIdentity();

			// Z scale is zero, so all geometry is flattened onto the view plane.
			Gl.glScalef(ScaleX * Zoom, ScaleY * Zoom, 0);
			Gl.glTranslatef(PanX, PanY, 0);

			Gl.glBegin(Gl.GL_TRIANGLES);
			Gl.glColor3f(1.0f, 0.0f, 0.0f);
			Gl.glVertex3f(0.0f, 1.0f, 0.0f);
			Gl.glColor3f(0.0f, 1.0f, 0.0f);
			Gl.glVertex3f(-1.0f, -1.0f, 0);
			Gl.glColor3f(0.0f, 0.0f, 1.0f);
			Gl.glVertex3f(1.0f, -1.0f, 0);
			
			
			float rot = 0.751f;

			float tempxPixelPos = 0;
			float tempyPixelPos = 0;
			float xPixelPos = 0, yPixelPos = 0;
			float tempc = 0, tempFade = 0;

			// About 6380 steps cover a little over one full turn, 0 to 6.38 radians, so the fan
			// closes on itself.
			for(float i = 0; i < 6.38; i += .001f)
			{
				tempxPixelPos = xPixelPos;
				tempyPixelPos = yPixelPos;
				tempc = tempFade;

				xPixelPos = rot * (float)System.Math.Cos(i);
				yPixelPos = rot * (float)System.Math.Sin(i);
				tempFade = (float)System.Math.Sin(i);

				// Skips the first step, where the previous point is still the zeroed start and not
				// on the circle.
				if(tempxPixelPos != 0)
				{
					Gl.glColor3f(0.5f, 0, 0);
					Gl.glVertex2f(tempxPixelPos, tempyPixelPos);
					Gl.glVertex2f(xPixelPos, yPixelPos);
					Gl.glVertex2f(0, 0);
				}
			}

			rot = 0.72f;
			tempxPixelPos = 0;
			tempyPixelPos = 0;
			xPixelPos = 0; yPixelPos = 0;
			tempc = 0; tempFade = 0;

			for(float i = 0; i < 6.38; i += .001f)
			{
				tempxPixelPos = xPixelPos;
				tempyPixelPos = yPixelPos;
				tempc = tempFade;

				xPixelPos = rot * (float)System.Math.Cos(i);
				yPixelPos = rot * (float)System.Math.Sin(i);

				tempFade = -1 * (float)System.Math.Sin(i);
				
				// Caps the green and blue fade at 0.8 so the edge never reaches white.
				if(tempFade > .8f)
					tempFade = .8f;

				if(tempxPixelPos != 0)
				{
					Gl.glColor3f(1.0f, tempc, tempc);
					Gl.glVertex2f(tempxPixelPos, tempyPixelPos);
					Gl.glColor3f(1.0f, tempFade, tempFade);
					Gl.glVertex2f(xPixelPos, yPixelPos);
					Gl.glColor3f(1.0f, 0f, 0f);
					Gl.glVertex2f(0, 0);
				}
			}

			Gl.glEnd();

			// Blending is turned on only for this last fan, whose vertex alpha follows the sine.
			Gl.glEnable(Gl.GL_BLEND);
			Gl.glBegin(Gl.GL_TRIANGLES);

			rot = .7f;
			tempxPixelPos = 0;
			tempyPixelPos = 0;
			xPixelPos = 0; yPixelPos = 0;
			tempc = 0; tempFade = 0;

			for(float i = 0; i < 6.38; i += .001f)
			{
				tempxPixelPos = xPixelPos;
				tempyPixelPos = yPixelPos;
				tempc = tempFade;

				xPixelPos = rot * (float)System.Math.Cos(i);
				yPixelPos = rot * (float)System.Math.Sin(i);
				tempFade = (float)System.Math.Sin(i);

				if(tempxPixelPos != 0)
				{
					// Alpha is the sine of the angle, so the fan fades from opaque to transparent
					// around the circle.
					Gl.glColor4f(1.0f, tempc + .25f, tempc + .25f, tempc);
					Gl.glVertex2f(tempxPixelPos, tempyPixelPos);
					Gl.glColor4f(1.0f, tempFade + .25f, tempFade + .25f, tempFade);
					Gl.glVertex2f(xPixelPos, yPixelPos);
					Gl.glColor4f(1.0f, 0, 0, 0);
					Gl.glVertex2f(0, 0);
				}
			}
			
			Gl.glEnd();

			// Swap before release; SwapBuffers uses the device context, not the current context.
			Present();
			ReleaseCurrent();
		}

		/// <summary>
		/// Make this panel's OpenGL rendering context current.
		/// </summary>
		/// 
		internal virtual void MakeCurrent()
		{
			Wgl.wglMakeCurrent(DeviceContext, RenderContext);
		}

		/// <summary>
		/// Releases the GL RC from this thread.
		/// </summary>
		/// 
		internal virtual void ReleaseCurrent()
		{
			Wgl.wglMakeCurrent(System.IntPtr.Zero, System.IntPtr.Zero);
		}

		/// <summary>
		/// Display the drawing on the GLPanel.
		/// </summary>
		/// 
		internal virtual void Present()
		{			
			Gdi.SwapBuffers(DeviceContext);
			OnGlFrameRendered(new ClickArgs(Control.MouseButtons));
		}

		/// <summary>
		/// Dispose of unmanaged OpenGL resources.
		/// </summary>
		/// <param name="disposing">True or False.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The hover thread exists once Attach has run. If it is suspended, wake it up to
				// allow it to finish.
				if(HoverThread != null && HoverThread.ThreadState == ThreadState.Suspended)
					HoverThread.Resume();

				// Tell the hover thread to stop.
				if(HoverThread != null)
					HoverThread.Abort();

				// Close this windows resources only if created
				if(Components != null)
					Components.Dispose();

				// The context is made current so subclasses can delete their GL objects in
				// ReleaseResources.
				MakeCurrent();

				// Release resources of extended classes.
				ReleaseResources();

				ReleaseCurrent();

				// Release the rendering context.
				Wgl.wglDeleteContext(RenderContext);

				// Release the device context.
				User.ReleaseDC(CanvasHandle, DeviceContext);
			}
			base.Dispose(disposing);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Without GL the base paints normally so the label shows.
			if(!RenderGl)
			{
				base.OnPaintBackground(e);
				return;
			}
			// Rendering here as well as in OnPaint skips the default background fill that would
			// flicker over the GL frame.
			Render();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(!RenderGl)
			{
				base.OnPaint(e);
				return;
			}
			Render();
		}

		private void Canvas_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			this.OnPaint(e);
		}

		#region Component Designer and Window Handle generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Canvas = new System.Windows.Forms.Panel();
			this.NoGlLabel = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// Canvas
			// 
			this.Canvas.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Canvas.Location = new System.Drawing.Point(0, 0);
			this.Canvas.Name = "panel1";
			this.Canvas.Size = new System.Drawing.Size(300, 300);
			this.Canvas.TabIndex = 0;
			this.Canvas.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Canvas_MouseUp);
			this.Canvas.Paint += new System.Windows.Forms.PaintEventHandler(this.Canvas_Paint);
			this.Canvas.MouseEnter += new System.EventHandler(this.Canvas_MouseEnter);
			this.Canvas.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Canvas_MouseMove);
			this.Canvas.MouseLeave += new System.EventHandler(this.Canvas_MouseLeave);
			this.Canvas.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Canvas_MouseDown);
			this.Canvas.Click += new System.EventHandler(this.Canvas_Click);
			this.Canvas.DoubleClick += new System.EventHandler(this.Canvas_DoubleClick);
			// 
			// NoGlLabel
			// 
			this.NoGlLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.NoGlLabel.Location = new System.Drawing.Point(0, 0);
			this.NoGlLabel.Name = "lblNoGL";
			this.NoGlLabel.Size = new System.Drawing.Size(300, 300);
			this.NoGlLabel.TabIndex = 1;
			this.NoGlLabel.TabStop = true;
			this.NoGlLabel.Text = "lblNoGL";
			this.NoGlLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.NoGlLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.NoGlLabel_LinkClicked);
			// 
			// GLPanel
			// 
			this.Controls.Add(this.Canvas);
			this.Controls.Add(this.NoGlLabel);
			this.Name = "GLPanel";
			this.Size = new System.Drawing.Size(300, 300);
			this.Resize += new System.EventHandler(this.HandleResize);
			this.Load += new System.EventHandler(this.GlPanel_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Recreate the OpenGL context when the parent form moves to another display.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		///
		protected virtual void OnParentMove(object sender, System.EventArgs e)
		{
			// Reinitialize the display number in case it's changed.
			int newNum = DisplayRegistry.NumberOf(System.Windows.Forms.Screen.FromPoint(((System.Windows.Forms.Form) sender).Location));

			// Check if our main window doesn't span multiple monitors.
			int checkNum = DisplayRegistry.NumberOf(System.Windows.Forms.Screen.FromPoint(((System.Windows.Forms.Form) sender).Location + ((System.Windows.Forms.Form) sender).Size));

			// Acts only when both window corners are on the same display and that display differs
			// from the current one.
			if(newNum == checkNum && newNum != -1 && newNum != DisplayIndex)
			{
				// Display Number has changed.
				DisplayChangedEventArgs args = new DisplayChangedEventArgs(Displays.GetDisplay(DisplayIndex), Displays.GetDisplay(newNum));
				DisplayIndex = newNum;

				// Reset rendering context for new monitor.
				this.SuspendLayout();

				//make a new GLPanel.
				this.NoGlLabel.Size = this.Canvas.Size;
				// The old panel is dropped because its pixel format cannot be changed; a fresh
				// panel gets one for the new monitor.
				this.Controls.Remove(this.Canvas);
				System.Windows.Forms.Panel oldCanvas = this.Canvas;

				this.Canvas = new System.Windows.Forms.Panel();

				this.Canvas.SuspendLayout();

				this.Canvas.Dock = System.Windows.Forms.DockStyle.Fill;
				this.Canvas.Location = new System.Drawing.Point(0,0);
				this.Canvas.Name = "panel1";
				// Dock is Fill, so this size only holds until the next layout.
				this.Canvas.Size = this.Size;
				this.Canvas.TabIndex = 0;
				// The same mouse and paint handlers as in InitializeComponent must be wired, or
				// the new canvas would stop reporting input.
				this.Canvas.MouseUp +=new MouseEventHandler(this.Canvas_MouseUp);
				this.Canvas.Paint +=new PaintEventHandler(this.Canvas_Paint);
				this.Canvas.MouseEnter += new EventHandler(Canvas_MouseEnter);
				this.Canvas.MouseMove +=new MouseEventHandler(this.Canvas_MouseMove);
				this.Canvas.MouseLeave +=new EventHandler(this.Canvas_MouseLeave);
				this.Canvas.MouseDown +=new MouseEventHandler(this.Canvas_MouseDown);
				this.Canvas.Click += new EventHandler(this.Canvas_Click);
				this.Canvas.DoubleClick += new EventHandler(this.Canvas_DoubleClick);

				this.Controls.Add(this.Canvas);


				// Puts the new canvas above the label so the label stays hidden while GL is
				// supported.
				this.Canvas.BringToFront();

				this.Canvas.ResumeLayout(false);
				this.ResumeLayout(false);

				// Must follow adding the canvas so its handle exists for GetDC. The old canvas is
				// disposed once its device context has been released there.
				CreateContext();
				oldCanvas.Dispose();
				OnDisplayChanged(args);
			}

			// Redraws on every move, whether or not the display changed.
			Render();
		}


		/// <summary>
		/// The GLPanel has a new size.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void HandleResize(object sender, System.EventArgs e)
		{
			ResetViewport();
		}

		/// <summary>
		/// Release resources of extended classes while the OpenGL rendering context is current.
		/// </summary>
		protected virtual void ReleaseResources()
		{
		}

		/// <summary>
		/// Reset the OpenGL viewport to the size of the canvas and redraw.
		/// </summary>
		protected virtual void ResetViewport()
		{
			MakeCurrent();

			// The viewport follows the canvas size, but ScaleX and ScaleY keep their constructor
			// values.
			Gl.glViewport(0,0, Canvas.Bounds.Width, Canvas.Bounds.Height);
			Gl.glMatrixMode(Gl.GL_PROJECTION);
			Gl.glLoadIdentity();

			Gl.glMatrixMode(Gl.GL_MODELVIEW);
			Gl.glLoadIdentity();
			
			ReleaseCurrent();
			Render();
		}

		/// <summary>
		/// Turn vertical synching on or off.
		/// </summary>
		/// <param name="enable">True or False.</param>
		/// 
		protected virtual void SetVSync(bool enable)
		{
			// Here's an extension implementation to toggle vertical syncing.
			int syncMode;

			// A swap interval of 1 waits for vertical sync, 0 swaps at once.
			if(enable)
				syncMode = 1;
			else
				syncMode = 0;
	
			MakeCurrent();

			// Turn on vertical syncing to prevent flickering and green bar artifacts!
			GlExtensionLoader.LoadExtension("WGL_EXT_swap_control");
			IntPtr setSyncMode = GlExtensionLoader.GetProcAddress("wglSwapIntervalEXT");

			// Drivers without the extension return no address, and the call is skipped.
			if(setSyncMode != IntPtr.Zero)
				Wgl.wglSwapIntervalEXT(setSyncMode, syncMode);

			ReleaseCurrent();
		}

		/// <summary>
		/// Set the pixels for our OpenGL GLPanel.
		/// </summary>
		/// <param name="bitsPerPixel">16 or 32.</param>
		/// 
		protected virtual void SetColorBits(int bitsPerPixel)
		{
			// Only 16 maps to the 1-5-5-5 format; any other value uses 8-8-8-8 with alpha.
			if(bitsPerPixel != this.ColorDepth)
			{
				this.ColorDepth = bitsPerPixel;
				if(this.ColorDepth == 16)
				{
					PixelFormat = Gl.GL_UNSIGNED_SHORT_1_5_5_5_REV;
					InternalFormat = Gl.GL_RGB;
				}
				else
				{
					PixelFormat = Gl.GL_UNSIGNED_INT_8_8_8_8;
					InternalFormat = Gl.GL_RGBA;
				}

				// Recall the draw.
				Render();
			}
		}

		/// <summary>
		/// Check whether the driver is the Microsoft software renderer.
		/// </summary>
		/// 
		protected virtual bool IsSoftwareRenderer()
		{
			return (Vendor == "Microsoft Corporation");
		}

		/// <summary>
		/// Set the interpolation method for textures.
		/// </summary>
		/// <param name="useNearest">True or False.</param>
		/// 
		protected virtual void SetLinearFilter(bool useNearest)
		{
			int currentTextureType;

			if(useNearest)
				currentTextureType = Gl.GL_NEAREST;
			else
				currentTextureType = Gl.GL_LINEAR;

			// Only the stored value changes; textures already uploaded keep their filter.
			if(currentTextureType != TextureMinFilter)
			{
				TextureMinFilter = currentTextureType;
			}
		}

		/// <summary>
		/// Set the zoom factor for the drawing.
		/// </summary>
		/// <param name="value">The zoom factor.</param>
		/// 
		public virtual void SetZoom(float value)
		{
			Zoom = value;
			Render();
		}

		/// <summary>
		/// Get the X amount something is shifted by.
		/// </summary>
		/// 
		public virtual float GetPanX()
		{
			return PanX;
		}

		/// <summary>
		/// Get the Y amount something is shifted by.
		/// </summary>
		/// 
		public virtual float GetPanY()
		{
			return PanY;
		}


		#region Events

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddGlMouseDown(ActionHandler handler)
		{
			glMouseDown += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveGlMouseDown(ActionHandler handler)
		{
			glMouseDown -= handler;
		}

		private void Canvas_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			IsMouseDown = true;
			LastMousePoint = new Point(e.X, e.Y);
			OnGlMouseDown(new GlMouseEventArgs(e, base.Bounds.Width, base.Bounds.Height, PanX, PanY, Zoom));
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Tell anybody who's interested that the mouse button was pressed.
		/// </summary>
		/// <param name="eventArgs">The translated mouse event.</param>
		protected virtual void OnGlMouseDown(GlMouseEventArgs eventArgs)
		{
			if(glMouseDown != null)
				this.glMouseDown(this, eventArgs);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddGlMouseUp(ActionHandler handler)
		{
			glMouseUp += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveGlMouseUp(ActionHandler handler)
		{
			glMouseUp -= handler;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			IsMouseDown = false;
			// Reports the panel size and the current pan and zoom so listeners can map to drawing
			// coordinates.
			GlMouseEventArgs args = new GlMouseEventArgs(e, base.Bounds.Width, base.Bounds.Height, PanX, PanY, Zoom);
			OnGlMouseUp(args);
			base.OnMouseUp(e);
		}

		private void Canvas_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		/// <summary>
		/// Tell those who want to know that the mouse button has been released.
		/// </summary>
		/// <param name="eventArgs">The mouse button event.</param>
		protected virtual void OnGlMouseUp(GlMouseEventArgs eventArgs)
		{
			if(glMouseUp != null)
				this.glMouseUp(this, eventArgs);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddGlMouseMove(ActionHandler handler)
		{
			glMouseMove += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveGlMouseMove(ActionHandler handler)
		{
			glMouseMove -= handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddGlFrameRendered(ClickHandler handler)
		{
			glFrameRendered += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveGlFrameRendered(ClickHandler handler)
		{
			glFrameRendered -= handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddGlHovering(ActionHandler handler)
		{
			glHovering += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveGlHovering(ActionHandler handler)
		{
			glHovering -= handler;
		}

		private void Canvas_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		/// <summary>
		/// The arrow keys move about the view, so they are not taken for moving the focus to another
		/// control: they reach the key handlers.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch(keyData)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					return false;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Each move restarts the wait for a hover and is reported as a Gl mouse move.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			lock(this)
			{
				HoverPending = true;
				HoverStartTime = DateTime.Now;
			}
			OnGlMouseMove(new GlMouseEventArgs(e, base.Bounds.Width, base.Bounds.Height, PanX, PanY, Zoom));
			base.OnMouseMove(e);
		}

		/// <summary>
		/// Tell anybody who's interested that the mouse has changed positions.
		/// </summary>
		/// <param name="eventArgs">The mouse movement event.</param>
		protected virtual void OnGlMouseMove(GlMouseEventArgs eventArgs)
		{
			// Fire an event for anybody who wants to listen.
			if(glMouseMove != null)
				this.glMouseMove(this, eventArgs);
		}

		/// <summary>
		/// Tell anybody who's interested that a frame has been rendered.
		/// </summary>
		protected virtual void OnGlFrameRendered(ClickArgs eventArgs)
		{
			if(glFrameRendered != null)
				this.glFrameRendered(this, eventArgs);
		}

		/// <summary>
		/// Watch for the mouse resting over the panel and report a hover after 700 milliseconds.
		/// </summary>
		protected virtual void WatchHover()
		{
			try
			{
				while(true)
				{
					// Skips the check entirely while nobody listens for hover.
					if(glHovering != null)
					{
						// Locks on the panel so the check and clearing of HoverPending happen as
						// one step.
						lock(this)
						{
							// Reports once per pending hover, only after the mouse has stayed
							// inside for more than 700 milliseconds.
							if(MouseInside && HoverPending && HoverStartTime + TimeSpan.FromMilliseconds(700) < DateTime.Now)
							{
								HoverPending = false;
								// The panel's window and the listeners belong to the UI thread, so
								// the hover is reported there. The mouse position is in screen
								// coordinates and is converted to panel coordinates.
								BeginInvoke(new MethodInvoker(delegate
								{
									Point location = PointToClient(new Point(Control.MousePosition.X, Control.MousePosition.Y));
									GlMouseEventArgs args = new GlMouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, location.X, location.Y, 0, base.Bounds.Width, base.Bounds.Height, PanX, PanY, Zoom);
									OnGlHovering(args);
								}));
							}
						}
					}
					// Polls every 50 milliseconds, so a hover fires up to 50 milliseconds after
					// the 700 have passed.
					Thread.Sleep(50);
				}
			}
			catch(ThreadAbortException)
			{
			}
		}

		public virtual void PauseHover()
		{
			HoverThread.Suspend();
		}

		public virtual void ResumeHover()
		{
			HoverThread.Resume();
		}

		protected virtual void OnGlHovering(GlMouseEventArgs eventArgs)
		{
			if(glHovering != null)
				this.glHovering(this, eventArgs);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			MouseInside = true;
			base.OnMouseEnter(e);
		}

		private void Canvas_MouseEnter(object sender, System.EventArgs e)
		{
			OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			MouseInside = false;
			base.OnMouseLeave(e);
		}

		private void Canvas_MouseLeave(object sender, System.EventArgs e)
		{
			OnMouseLeave(e);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddGlClick(ActionHandler handler)
		{
			glClick += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveGlClick(ActionHandler handler)
		{
			glClick -= handler;
		}

		protected override void OnClick(EventArgs e)
		{
			// As for hover, the screen position of the mouse is converted to the panel.
			Point location = PointToClient(Control.MousePosition);
			GlMouseEventArgs args = new GlMouseEventArgs(Control.MouseButtons, 1, location.X, location.Y, 0, base.Bounds.Width, base.Bounds.Height, PanX, PanY, Zoom);
			OnGlClick(args);
			base.OnClick(e);
		}

		private void Canvas_Click(object sender, System.EventArgs e)
		{
			OnClick(e);
		}

		private void Canvas_DoubleClick(object sender, System.EventArgs e)
		{
			OnDoubleClick(e);
		}

		protected virtual void OnGlClick(GlMouseEventArgs eventArgs)
		{
			if(glClick != null)
				this.glClick(this, eventArgs);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddGlDoubleClick(ActionHandler handler)
		{
			glDoubleClick += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveGlDoubleClick(ActionHandler handler)
		{
			glDoubleClick -= handler;
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			Point location = PointToClient(Control.MousePosition);
			GlMouseEventArgs args = new GlMouseEventArgs(Control.MouseButtons, 2, location.X, location.Y, 0, base.Bounds.Width, base.Bounds.Height, PanX, PanY, Zoom);
			OnGlDoubleClick(args);
			base.OnDoubleClick(e);
		}

		protected virtual void OnGlDoubleClick(GlMouseEventArgs eventArgs)
		{
			if(glDoubleClick != null)
				this.glDoubleClick(this, eventArgs);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddDisplayChanged(DisplayChangedEventHandler handler)
		{
			displayChanged += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveDisplayChanged(DisplayChangedEventHandler handler)
		{
			displayChanged -= handler;
		}

		/// <summary>
		/// Tell anybody who's interested that the display number has changed.
		/// </summary>
		protected virtual void OnDisplayChanged(DisplayChangedEventArgs eventArgs)
		{
			if(displayChanged != null)
				this.displayChanged(this, eventArgs);
		}

		#endregion Events

		private void GlPanel_Load(object sender, System.EventArgs e)
		{
			// A canvas window made before the panel's own (Attach from the parent's constructor) is
			// moved into the panel's window, in front of the label as InitializeComponent put it.
			Canvas.Parent = null;
			Canvas.Parent = this;
			Canvas.BringToFront();
			Attach();
		}

		#region Draw Methods

		/// <summary>
		/// Draw a filled quad between two corners.
		/// </summary>
		public void DrawQuad(float left, float top, float right, float bottom)
		{
			Gl.glBegin(Gl.GL_QUADS);
			Gl.glVertex2f(left, top);
			Gl.glVertex2f(left, bottom);
			Gl.glVertex2f(right, bottom);
			Gl.glVertex2f(right, top);
			Gl.glEnd();
		}

		/// <summary>
		/// Draw a textured quad between two corners using the given texture coordinates.
		/// </summary>
		public void DrawTexturedQuad(float left, float top, float right, float bottom, float[] texCoords)
		{
			Gl.glBegin(Gl.GL_QUADS);
			Gl.glTexCoord2f(texCoords[0], texCoords[1]);
			Gl.glVertex2f(left, top);
			// Expects four entries: left u, top v, right u, bottom v.
			Gl.glTexCoord2f(texCoords[0], texCoords[3]);
			Gl.glVertex2f(left, bottom);
			Gl.glTexCoord2f(texCoords[2], texCoords[3]);
			Gl.glVertex2f(right, bottom);
			Gl.glTexCoord2f(texCoords[2], texCoords[1]);
			Gl.glVertex2f(right, top);
			Gl.glEnd();
		}

		/// <summary>
		/// Draw the outline of a rectangle between two corners.
		/// </summary>
		public void DrawOutline(float left, float top, float right, float bottom)
		{
			Gl.glBegin(Gl.GL_LINES);
			// GL_LINES takes vertex pairs, so each corner is sent twice to close the four sides.
			Gl.glVertex2f(left, top);
			Gl.glVertex2f(left, bottom);
			Gl.glVertex2f(left, bottom);
			Gl.glVertex2f(right, bottom);
			Gl.glVertex2f(right, bottom);
			Gl.glVertex2f(right, top);
			Gl.glVertex2f(right, top);
			Gl.glVertex2f(left, top);
			Gl.glEnd();
		}

		#endregion

		private void NoGlLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			string url = (string)e.Link.LinkData;
			System.Diagnostics.Process process = new System.Diagnostics.Process();
			process.StartInfo.FileName = "rundll32.exe";
			process.StartInfo.Arguments = "url.dll,FileProtocolHandler " + url;
			process.StartInfo.UseShellExecute = false;
			process.Start();
		}

		/// <summary>
		/// Get a copy of the information about the display the panel is on.
		/// </summary>
		public ScreenInfo GetDisplayProfile()
		{
			// A copy is returned so callers cannot change the shared registry entry.
			return Displays.GetDisplay(DisplayIndex).Clone();
		}
	}
}
