/*
 * Keeps the viewer to one process per executable path and forwards launch requests to it. A named
 * mutex decides which process is first. The first process starts the loader on its own thread,
 * waits for its main form, and posts itself a registered window message. Later processes wait for
 * the first one's window handle in the per-user application registry key, write their open type
 * and path there, post the same message to that window and exit. When the first instance's context
 * exits, it deletes that registry key.
 */
#region USINGZ

using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms.VisualStyles;
using System.Globalization;
using Microsoft.Win32;

using Skybound.VisualStyles;

using Controls;
using App.Preferences;
using Navigation;



#endregion

namespace DocViewer
{
    internal sealed class SingleInstanceContext : ApplicationContext
    {
        #region Interop

        [DllImport("user32.dll", EntryPoint = "RegisterWindowMessage")]
        public static extern Int32 RegisterWindowMessage([MarshalAs(UnmanagedType.LPTStr)]
		                              string message);

        [DllImport("User32.Dll", EntryPoint = "PostMessage")]
        public static extern IntPtr PostMessage(IntPtr hWnd,
                                      Int32 msg,
                                      Int32 wParam,
                                      Int32 lParam);

        #endregion

        #region Declarations

        internal string MutexName;
        internal Mutex InstanceMutex;
        private bool held;
        /// <summary>
        /// Registered in Main. Every process that registers the same string gets the same message
        /// id, so separate instances agree on it.
        /// </summary>
        internal static string LoadFileMessage = "WMMAP_LOAD_FILE-{A4D52351-348A-481b-A221-73D07C3201AA}";
        /// <summary>
        /// Zero until Main registers the message. The constructor posts it, so registration must
        /// happen first.
        /// </summary>
        internal static Int32 LoadFileMessageId = 0;
        internal DocLoader Controller;

        // creation command line parameters
        private string startPath = "";
        private DocLoaderEventArgs.FileOpenType startType = DocLoaderEventArgs.FileOpenType.FOT_NONE;

        // New process?
        bool isFirstInstance = false;
        #endregion

        #region construct/deconstruct

        internal SingleInstanceContext(String[] args)
        {
            // Lower-casing lets case variants of the same path share one mutex. Backslashes are
            // replaced because the kernel reads them as a namespace separator in object names.
            MutexName = Application.ExecutablePath.ToLower ().Replace("\\", "_");
            
            // Requests initial ownership; isFirstInstance is true only when this call created the
            // mutex.
            InstanceMutex = new Mutex(true, MutexName, out isFirstInstance );

            Controller = new DocLoader(this);
            
            // Exactly two arguments are read as a switch and a path. /local and /web match
            // case-insensitively, and any other switch gives FOT_NONE. Any other argument count
            // keeps FOT_NONE and an empty path.
            if (args.Length == 2)
            {
                String switchArg = args[0].ToLower();


                if (switchArg == "/local")
                {
                    this.startType = DocLoaderEventArgs.FileOpenType.FOT_LocalFile;
                }
                else if (switchArg == "/web")
                {
                    this.startType = DocLoaderEventArgs.FileOpenType.FOT_WebPath;
                }
                else
                {
                    this.startType = DocLoaderEventArgs.FileOpenType.FOT_NONE;
                }

                startPath = args[1];
            }

            
            if (isFirstInstance)
            {
                Thread controllerThread = new Thread(new ThreadStart(new DocLoader.LoaderContext(this).Run));

                controllerThread.Name = "MainController Thread";
                controllerThread.Start();

                // Spins without sleeping until MainForm is assigned, because its handle is needed
                // below.
                while (base.MainForm == null) { }

                RegistryKey key = Application.UserAppDataRegistry;
                // The handle is stored as a 32-bit integer so a later instance can rebuild it with
                // new IntPtr.
                key.SetValue("handle", ((IntPtr)((Control)base.MainForm).Handle).ToInt32());
                key.SetValue("type", (int)this.startType);
                key.SetValue("path", this.startPath);
                key.Flush();
                Int32 messageId = LoadFileMessageId;
                // The message carries no data, since wParam and lParam are 0. The type and path
                // reach the receiver only through the registry values written just before.
                PostMessage(((Control)base.MainForm).Handle, messageId, 0, 0);
            }
            else
            {
                RegistryKey key = Application.UserAppDataRegistry;
                // The first instance stores its window's handle once that window exists.
                while (key.GetValue("handle") == null) { Thread.Sleep(50); }
                Int32 handle = (Int32)key.GetValue("handle");
                key.SetValue("type", (int)this.startType);
                key.SetValue("path", this.startPath);
                key.Flush();
                Int32 messageId = LoadFileMessageId;
                PostMessage(new IntPtr(handle), messageId, 0, 0);


                // Ends this process before Application.Run receives the context, so no window or
                // loader starts here.
                Environment.Exit(0);
            }

        }

        #region Lifetime

        /// <summary>
        /// Only the first instance removes the key. key.Name starts with the hive name, so the text
        /// after the first backslash is the path under HKEY_CURRENT_USER; for example,
        /// HKEY_CURRENT_USER\Software\X\Y becomes Software\X\Y.
        /// </summary>
        protected override void ExitThreadCore()
        {
            if (isFirstInstance)
            {
                RegistryKey key = Application.UserAppDataRegistry;
                string subKey = key.Name.Substring(key.Name.IndexOf('\\') + 1);
                Registry.CurrentUser.DeleteSubKeyTree(subKey);
            }

            base.ExitThreadCore();
        }


        /// <summary>
        /// Sets the invariant culture and visual styles and registers the load-file message. It
        /// then runs the single-instance context, whose constructor ends this process early when
        /// another instance already exists.
        /// </summary>
        [MTAThread]
        private static int Main(String[] args)
        {
            System.Threading.Thread.CurrentThread.Name = "Spawner Thread";
            Application.CurrentCulture = CultureInfo.InvariantCulture;
            Application.EnableVisualStyles();
            Application.DoEvents();
            VisualStyleProvider.EnableVisualStyles();
            Application.DoEvents();
            LoadFileMessageId = RegisterWindowMessage(LoadFileMessage);

            Application.Run(new SingleInstanceContext(args));

            return 0;
        }
        #endregion

        #endregion

        #region Accesser Functions
        /// <summary>
        /// Succeeds only when the flag is clear, and sets it; Release clears it again.
        /// </summary>
        internal bool TryAcquire()
        {
            if (this.held == true) { return false; }
            else
            {
                this.held = true;
                return true;
            }
        }

        internal void Release()
        {
            this.held = false;
        }

        internal bool IsHeld()
        {
            return held;
        }
        #endregion

    }
}
