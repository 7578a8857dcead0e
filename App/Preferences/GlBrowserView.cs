/*
 * GlBrowserView is an OpenGL panel that shows one page texture and animates the change to the next
 * one. UploadPage copies the page pixels into the second half of SingleTexture and uploads them to
 * texture TexNew. For None or Load it swaps the texture ids and redraws at once. Otherwise it
 * starts a thread running AnimateTransition, which reads a timer, calls Animate to advance
 * TexTrans and calls Render until the transition ends. Render picks its drawing by texturestate,
 * using display lists 1 to 4 and textures 3 and 4 for hotspot buttons. InitializeGl depends on the
 * sizes and texture coordinates that CreateContext sets.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Threading;
using Tao.OpenGl;
using Controls;
using Navigation;
using Spots;

namespace App.Preferences
{
public class GlBrowserView : GlPanel
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		System.ComponentModel.Container components = null;
		MainForm mainForm;	
		AppController controller;

		/// <summary>
		/// Set in CreateContext: 85 when the display's refresh rate is zero, otherwise that value.
		/// </summary>
		float refreshRate;
		/// <summary>
		/// Set to 1024 by 1024 in CreateContext. Every page texture and page buffer is sized from
		/// these two values.
		/// </summary>
		int bitmapWidth; 
		int bitmapHeight;
		float scrollOffset;
		/// <summary>
		/// These are GL texture names, starting at 1 and 2. TexOld is drawn as the current page and
		/// TexNew receives each upload, and the two are swapped once a page is shown. They must not
		/// be 3 or 4, which hold the hotspot buttons.
		/// </summary>
		int TexOld;
		int TexNew;
		NavigationAction texturestate;
		/// <summary>
		/// Transition progress from 0 to 1. It drives both the slide offset and the crossfade alpha
		/// in Render.
		/// </summary>
		float TexTrans;
		int frameCount;

		/// <summary>
		/// The performance counter gives high-resolution timing for AnimateTransition. timeGetTime,
		/// in milliseconds, is the fallback when no frequency is reported.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		[System.Security.SuppressUnmanagedCodeSecurity]
		private static extern bool QueryPerformanceFrequency(ref long PerformanceFrequency); 
		[System.Runtime.InteropServices.DllImport("kernel32.dll")]
		[System.Security.SuppressUnmanagedCodeSecurity]
		private static extern bool QueryPerformanceCounter(ref long PerformanceCount); 
		[System.Runtime.InteropServices.DllImport("winmm.dll")]
		[System.Security.SuppressUnmanagedCodeSecurity]
		private static extern long timeGetTime(); 

		//Holds two pages: the new page is copied behind the first one
		byte[] SingleTexture;
		int SingleTexture_base;

		/// <summary>
		/// 65536 bytes is 128 × 128 pixels × 4 bytes, the size of one decoded 32-bit button image.
		/// </summary>
		byte[] hotspotimage;
		byte[] hotspotimagepicture;
		byte[] hotspotimagewww;

		/// <summary>
		/// Byte offset of the second page inside SingleTexture. At 32-bit colour this is 1024 ×
		/// 1024 × 4 = 4,194,304.
		/// </summary>
		int uiSingleTexture;

		HotSpot[] hotspots;
		/// <summary>
		/// DrawHotspots reads only the first hotspotNumber entries. selectedHotspot is -1 when no
		/// hotspot is shaded.
		/// </summary>
		int hotspotNumber;
		int selectedHotspot;

		/// <summary>
		/// True from the start of an upload until its transition ends. While it is set, UploadPage
		/// returns at once, so a page sent during an animation is dropped.
		/// </summary>
		bool isActivated;
		float animationtime;
		bool isAnimating;
		/// <summary>
		/// Length of a transition in seconds, used as the divisor in Animate.
		/// </summary>
		float transitionTime = 1.0f;
		bool showHotspots = true;

		internal GlBrowserView(MainForm mainForm, AppController controller)
		{
			this.mainForm = mainForm;
			this.controller = controller;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Every list spans the view from -1 to 1. Lists 3 and 4 place the quad one full view width
		/// (2 units) to the left or right, so translating by 2 × TexTrans slides it into the
		/// centre. top supplies the texture coordinates.
		/// </summary>
		public void BuildDisplayLists(float[] top)
		{
			//Image 1 - plain quad
				Gl.glNewList(1,Gl.GL_COMPILE);
			DrawQuad(-1.0f,-1.0f, 1.0f, 1.0f);
				Gl.glEndList();
			
			//Image 2 - centered
				Gl.glNewList(2,Gl.GL_COMPILE);
			DrawTexturedQuad(-1.0f,-1.0f, 1.0f, 1.0f,top);
				Gl.glEndList();
		
			//Image 3 - translate left
				Gl.glNewList(3,Gl.GL_COMPILE);
			DrawTexturedQuad(-3.0f,-1.0f, -1.0f, 1.0f,top);
				Gl.glEndList();
			
			//Image 4 - translate right
				Gl.glNewList(4,Gl.GL_COMPILE);
			DrawTexturedQuad(1.0f,-1.0f, 3.0f, 1.0f,top);
				Gl.glEndList();		
		}

		public override void CreateContext() 
		{
			if(Displays.GetDisplay(DisplayIndex).Refresh==0)
			{
				refreshRate = 85.0f;
			}else
			{
				refreshRate = Displays.GetDisplay(DisplayIndex).Refresh;
			}

			bitmapWidth = 1024;
			bitmapHeight = 1024;
			TextureTarget=Gl.GL_TEXTURE_2D;

			// The coordinates {0, 0, 1, 1} map the whole texture onto each quad.
			float[] coords = new float[4];
			coords[2] = 1.0f;
			coords[3] = 1.0f;
			TexCoords = coords;
			
			SetVerticalSync(true);
			base.CreateContext();
		}

		protected override void InitializeGl()
		{
			// An alignment of 1 lets rows of any byte width upload without padding.
			Gl.glPixelStorei(Gl.GL_UNPACK_ALIGNMENT,1);
			Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
			Gl.glClearColor(1.0f,1.0f,1.0f,1.0f); 
			Gl.glColor4f(1.0f,1.0f,1.0f,1.0f);
			Gl.glDisable(Gl.GL_DEPTH_TEST);
			Gl.glEnable(TextureTarget);

			// Room for two pages. ColorDepth >> 3 turns bits into bytes, so at 32 bits this is
			// 1024 × 1024 × 2 × 4 bytes.
			SingleTexture = new byte[bitmapWidth*bitmapHeight*2*(ColorDepth>>3)];
			hotspotimage=new byte[65536];
			hotspotimagewww=new byte[65536];
			hotspotimagepicture=new byte[65536];

			SingleTexture_base=0*(ColorDepth>>3);
			uiSingleTexture=bitmapWidth*bitmapHeight*(ColorDepth>>3);
			TexOld=1;
			TexNew=2;
			selectedHotspot = -1;

			texturestate = NavigationAction.None;

			// The display lists and hotspot textures are created after the GL state above is set,
			// while the context is current.
			BuildDisplayLists(TexCoords);

			LoadHotspots();
			Invalidate();
		}

		protected override void Render()
		{					
			// When RenderGl is false nothing is drawn, and the context is not made current.
			if(!RenderGl) return;
			base.MakeCurrent();

			Gl.glLoadIdentity();

			// Mirrors the y axis, so everything drawn after this, including hotspot rectangles,
			// has y increasing downwards.
			Gl.glScalef(1.0f,-1.0f,1.0f);

			if(EnumBase.Equal(texturestate, NavigationAction.None))
			{
					Gl.glColor4f(0.0f,0.0f,0.0f,1.0f);
					Gl.glCallList(1);
			}
			else if(EnumBase.Equal(texturestate, NavigationAction.Load))
			{
					Gl.glColor4f(1.0f,1.0f,1.0f,1.0f);
					Gl.glBindTexture(TextureTarget,TexOld);
					Gl.glCallList(2);
					DrawHotspots();
			}
			else if(EnumBase.Equal(texturestate, NavigationAction.Left))
			{
					// The shift moves both quads to the right. At TexTrans 1 the new page moves
					// from -3..-1 to -1..1, the centre, and the old page leaves on the right.
					Gl.glTranslatef(2.0f*TexTrans,0.0f,0.0f);
					Gl.glColor4f(1.0f,1.0f,1.0f,1.0f);
					Gl.glBindTexture(TextureTarget,TexOld);
					Gl.glCallList(2);

					Gl.glBindTexture(TextureTarget,TexNew);
					Gl.glCallList(3);
			}
			else if(EnumBase.Equal(texturestate, NavigationAction.Right))
			{
					Gl.glTranslatef(-2.0f*TexTrans,0.0f,0.0f);

					Gl.glColor4f(1.0f,1.0f,1.0f,1.0f);
					Gl.glBindTexture(TextureTarget,TexOld);
					Gl.glCallList(2);

					Gl.glBindTexture(TextureTarget,TexNew);
					Gl.glCallList(4);
			}
			else if(EnumBase.Equal(texturestate, NavigationAction.Forward))
			{
					// A crossfade: at TexTrans 0.25 the old page is drawn with alpha 0.75 and the
					// new page with 0.25.
					Gl.glEnable(Gl.GL_BLEND);

					Gl.glColor4f(1.0f,1.0f,1.0f,1.0f-TexTrans);
					Gl.glBindTexture(TextureTarget,TexOld);
					Gl.glCallList(2);

					Gl.glColor4f(1.0f,1.0f,1.0f,TexTrans);
					Gl.glBindTexture(TextureTarget,TexNew);
					Gl.glCallList(2);

					Gl.glDisable(Gl.GL_BLEND);
			}

			Present();

			ReleaseCurrent();
		}

		internal void UploadPage(byte[] UITexture, NavigationAction ts)
		{
			if(isActivated) return;
			// A null page becomes an all-zero buffer one page long.
			if(UITexture == null) UITexture = new byte[bitmapWidth*bitmapHeight*(ColorDepth>>3)];
			// Input stays locked until either the immediate branch below or the end of
			// AnimateTransition unlocks it.
			mainForm.SetInputLocked(true);

			isActivated=true;
					
			texturestate = ts;

			// UITexture must be no longer than one page, because the second half of SingleTexture
			// holds exactly one page.
			System.Buffer.BlockCopy(UITexture,0,SingleTexture,uiSingleTexture,UITexture.Length);

			base.MakeCurrent();

			Gl.glBindTexture(TextureTarget,TexNew);
			Gl.glTexParameteri(TextureTarget, Gl.GL_TEXTURE_MIN_FILTER, TextureMinFilter);
			Gl.glTexParameteri(TextureTarget, Gl.GL_TEXTURE_MAG_FILTER, TextureMinFilter);
			Gl.glTexParameteri(TextureTarget, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP_TO_EDGE);
			Gl.glTexParameteri(TextureTarget, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP_TO_EDGE);

			Gl.glHint(Gl.GL_PERSPECTIVE_CORRECTION_HINT,Gl.GL_FASTEST);
			Gl.glPixelStorei(Gl.GL_UNPACK_ROW_LENGTH,0);

			// Passing the element by reference hands GL the second half of the buffer as the pixel
			// source.
			Gl.glTexImage2D(TextureTarget, 0, InternalFormat, bitmapWidth, bitmapHeight, 0, Gl.GL_BGRA_EXT, PixelFormat, ref SingleTexture[uiSingleTexture]);
					
			ReleaseCurrent();

			// With no animation the ids are swapped straight away, so the new texture becomes
			// TexOld, which Render draws.
			if(EnumBase.Equal(texturestate, NavigationAction.None) || EnumBase.Equal(texturestate, NavigationAction.Load))
			{
				int swapper=TexOld;
				TexOld=TexNew;
				TexNew=swapper;

				this.isActivated=false;
				Render();

				mainForm.SetInputLocked(false);
				controller.SetWindowsInteractive(true);

				return;
			}

			// Progress is reset before the thread starts. The animation loop then runs off the
			// calling thread.
			this.TexTrans=0.0f;
			this.frameCount=0;
			System.Threading.Thread drawingThread = new System.Threading.Thread(new System.Threading.ThreadStart(this.AnimateTransition));
			drawingThread.Name = "Drawing Thread - Browser";
			drawingThread.Priority = ThreadPriority.Highest;
			drawingThread.Start();
		}

		internal void SetInteractive(bool interactive)
		{
			showHotspots = interactive;
		}

		/// <summary>
		/// This hides the base MakeCurrent and does not make the context current. It only shows the
		/// black state on the next paint. Render and LoadHotspots call base.MakeCurrent explicitly.
		/// </summary>
		internal new void MakeCurrent()
		{
			texturestate = NavigationAction.None;
			Invalidate();
		}

		internal void SetHotspots(HotSpot[] spots, int count)
		{
			hotspots = spots;
			hotspotNumber = count;
		}

		internal void SetSelectedHotspot(int index)
		{
			selectedHotspot = index;
			Invalidate();
		}

		internal void SetScrollOffset(float offset)
		{
			this.scrollOffset = offset;
		}

		internal void SetTransitionTime(float seconds)
		{
			this.transitionTime = seconds;
		}

		/// <summary>
		/// A change of depth reallocates SingleTexture, so earlier page pixels are gone. Depths
		/// below 32 upload as 16-bit 1-5-5-5 pixels, and 32 uploads as 8-8-8-8.
		/// </summary>
		internal void SetColorDepth(int depth)
		{
			if(depth != ColorDepth)
			{
				ColorDepth = depth;
				SingleTexture = new byte[bitmapWidth*bitmapHeight*2*(ColorDepth>>3)];
				SingleTexture_base=0*(ColorDepth>>3);
				uiSingleTexture=bitmapWidth*bitmapHeight*(ColorDepth>>3);

				if(ColorDepth<32)
				{
					PixelFormat=Gl.GL_UNSIGNED_SHORT_1_5_5_5_REV;
					InternalFormat=Gl.GL_RGB;
				}else
				{
					PixelFormat=Gl.GL_UNSIGNED_INT_8_8_8_8;
					InternalFormat=Gl.GL_RGBA;
				}
			}
		}

		/// <summary>
		/// When the filter changes, only the hotspot textures are uploaded again here. Page
		/// textures take the new filter on their next UploadPage.
		/// </summary>
		internal void SetSmoothing(bool useNearest)
		{
			int filteringmode;
			if(useNearest)
			{
				filteringmode=Gl.GL_NEAREST;
			}else
			{
				filteringmode=Gl.GL_LINEAR;
			}

			if(filteringmode != TextureMinFilter)
			{
				TextureMinFilter = filteringmode;
				LoadHotspots();
			}
		}

		[Obsolete("BrowserOpenGL.setvsync() deprecated", false)]
		internal void SetVerticalSync(bool isVSynced)
		{
			SetVSync(isVSynced);
		}

		[Obsolete("BrowserOpenGL.isgoodcard() deprecated", false)]
		internal bool HasHardwareSupport()
		{
			return !base.IsSoftwareRenderer();
		}

		internal void SetFrameRate(int frameRate)
		{
		}

		internal void SetDoubleBuffering(bool doubleBuffered)
		{
		}

		private void AnimateTransition()
		{
			// The selection is cleared so that no shading carries over to the new page.
			selectedHotspot = -1;
			isAnimating = true;
			this.animationtime = 0.0f;
			long elapsedticks = 0;
			long lastTime = 0;
			long currenttime = 0;
			long animationstarttime = 0;

			// On success elapsedticks holds counts per second. For example, 1,500,000 counts at
			// 3,000,000 per second give 0.5 s.
			bool HPBool = QueryPerformanceFrequency(ref elapsedticks);
			
			if(HPBool)
			{
				QueryPerformanceCounter(ref lastTime);
			}
			else
			{
				animationstarttime=timeGetTime();
			}
				
			while(isAnimating)
			{
				if(HPBool)
				{
					QueryPerformanceCounter(ref currenttime);
					animationtime = (float)(currenttime-lastTime)/elapsedticks;
				}else
				{
					animationtime=(timeGetTime()-animationstarttime)/1000.0f;
				}

				frameCount++;
				isAnimating=Animate(animationtime);
				Render();
				// Messages are pumped between frames, so the window keeps responding during the
				// loop.
				System.Windows.Forms.Application.DoEvents();
			}
			
			// Animate has already set the Load state and swapped the ids, so this frame shows the
			// new page with its hotspots.
			Render();

			this.isActivated=false;

			mainForm.SetInputLocked(false);
			controller.SetWindowsInteractive(true);

			// A synthetic mouse move at the current cursor position refreshes the hover state
			// without waiting for the user to move the mouse.
			System.Drawing.Point clientMouse = PointToClient(new System.Drawing.Point(Control.MousePosition.X,Control.MousePosition.Y));
			OnGlMouseMove(new GlMouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, clientMouse.X, clientMouse.Y, 0,
							this.Bounds.Width,
							this.Bounds.Height,
							PanX,
							PanY,
							Zoom)); 
		}

		private bool Animate(float time)
		{
			// transitionTime is the animation length in seconds. For example, at 0.5 s an elapsed time
			// of 0.25 gives progress 0.5.
			float progress = time/transitionTime;
			if(TexTrans<1.0f && progress<1.0f)
			{
				// The cubic eases in and out. For example, progress 0.25 gives -0.03125 + 0.1875 =
				// 0.15625, and progress 0.5 gives 0.5.
				TexTrans=-2.0f*(progress*progress*progress)+3.0f*(progress*progress);
				if(TexTrans>1.0f) TexTrans=1.0f;
				return true;
			}

			// Once the transition finishes, the new page becomes TexOld and the loop stops because
			// this returns false.
			texturestate = NavigationAction.Load;
			int swapper=TexOld;
			TexOld=TexNew;
			TexNew=swapper;
			return false;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );

		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		private void DrawHotspots()
		{
			if(!showHotspots) return; 

			// Hotspot rectangles are in the same -1..1 space as the page quad, after the y flip in
			// Render.
			for(int i=0; i<hotspotNumber; i++)
			{
				EnumBase facing = hotspots[i].Facing;
				// Point-spot facings and NotSet get no marker. Only area hotspots are drawn.
				if(!EnumBase.Equal(facing, SpotType.NotSet) && !EnumBase.Equal(facing, SpotType.PointSpotNorth) && !EnumBase.Equal(facing, SpotType.PointSpotEast) && !EnumBase.Equal(facing, SpotType.PointSpotSouth) && !EnumBase.Equal(facing, SpotType.PointSpotWest))
				{
					//Shade the selected hotspot
					if(i == selectedHotspot)
					{
						Gl.glEnable(Gl.GL_BLEND);
						Gl.glColor4f(0.0f,0.0f,0.0f,0.15f);
						DrawQuad(hotspots[i].Left, hotspots[i].Top, hotspots[i].Right, hotspots[i].Bottom);
						Gl.glDisable(Gl.GL_BLEND);
						DrawOutline(hotspots[i].Left, hotspots[i].Top, hotspots[i].Right, hotspots[i].Bottom);
					}

					// This is the midpoint of the rectangle. For example, Left -0.5 and Right 0.1
					// give 0.3 - 0.5 = -0.2.
					float centerX = (hotspots[i].Right-hotspots[i].Left)/2.0f+hotspots[i].Left;
					float centerY = (hotspots[i].Bottom-hotspots[i].Top)/2.0f+hotspots[i].Top;

					//Then a button
					Gl.glEnable(Gl.GL_BLEND);
					Gl.glColor4f(1.0f, 1.0f, 1.0f, 1.0f);
				
					if(EnumBase.Equal(facing, SpotType.ImageSpot))
					{
						Gl.glBindTexture(TextureTarget,3); //Photo Button
					}
					else if(EnumBase.Equal(facing, SpotType.WebSpot))
					{
						Gl.glBindTexture(TextureTarget,4); //WWW Button
					}

					// The height is in view units. If the aspect ratio code were 2, the width
					// would be 0.07.
					float buttonHeight = 0.14f;
					// Dividing by the project's aspect ratio keeps the button's shape independent of the
					// viewport's proportions.
					float buttonWidth = buttonHeight/controller.projectManager.GetCurrentProject().GetAspectRatio().ToCode();
					DrawTexturedQuad(centerX-buttonWidth/2.0f, centerY-buttonHeight/2.0f, centerX+buttonWidth/2.0f, centerY+buttonHeight/2.0f, TexCoords);
					// Unbinding afterwards keeps a button texture from staying bound for the next
					// draw.
					Gl.glBindTexture(TextureTarget,0);
					Gl.glDisable(Gl.GL_BLEND);
				}
			}
		}

		private void LoadHotspots()
		{
			// ConvertHotspot issues GL calls, so the context must be current for both uploads.
			base.MakeCurrent();
			ConvertHotspot("picturehotspot.tif", hotspotimagepicture,3);
			ConvertHotspot("wwwhotspot.tif", hotspotimagewww,4);

			ReleaseCurrent();
		}

		/// <summary>
		/// Reads an embedded image, converts it to 128x128 BGRA through the image decoder and uploads it under
		/// the fixed texture id numBind (3 = photo, 4 = web), which DrawHotspots binds by number.
		/// </summary>
		private void ConvertHotspot(String hotspotName, byte[] hotspotHotspot, int numBind)
		{
			Assembly thisExe;
			thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			thisExe.GetManifestResourceNames();

			System.IO.Stream file;
			// The resource is looked up by its full manifest name, so the prefix and the file name
			// must match the embedded name exactly.
			file = thisExe.GetManifestResourceStream("BelvatiaViewer.Graphics." + hotspotName);

			byte[] buffer = new byte[file.Length];
			file.Read(buffer, 0, (int)file.Length);
			file.Close();

			controller.projectManager.imageDecoder.Decode(buffer,hotspotName, out hotspotHotspot, 128, 32);

			Gl.glBindTexture(TextureTarget, numBind);
			Gl.glTexParameteri(TextureTarget, Gl.GL_TEXTURE_MIN_FILTER, TextureMinFilter);
			Gl.glTexParameteri(TextureTarget, Gl.GL_TEXTURE_MAG_FILTER, TextureMinFilter);
			Gl.glTexParameteri(TextureTarget, Gl.GL_TEXTURE_WRAP_S, Gl.GL_CLAMP_TO_EDGE);
			Gl.glTexParameteri(TextureTarget, Gl.GL_TEXTURE_WRAP_T, Gl.GL_CLAMP_TO_EDGE);
			Gl.glHint(Gl.GL_PERSPECTIVE_CORRECTION_HINT,Gl.GL_FASTEST);
			Gl.glPixelStorei(Gl.GL_UNPACK_ROW_LENGTH,0);

			// The decoded 128 × 128 image is uploaded as 32-bit RGBA, whatever the page colour
			// depth.
			Gl.glTexImage2D(TextureTarget, 0, Gl.GL_RGBA, 128, 128, 0, Gl.GL_BGRA_EXT, Gl.GL_UNSIGNED_INT_8_8_8_8, ref hotspotHotspot[0]);
		}
	}
}
