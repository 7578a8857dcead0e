using System.Windows.Forms;
using App.Preferences;

namespace DocViewer
{
	internal sealed partial class DocLoader
	{
		/// <summary>
		/// The controller thread: it creates the controller and its windows, gives the invisible host
		/// window to the single-instance context as its MainForm (the context waits for that, then
		/// posts the start file to it), and runs this thread's message loop. The program ends with
		/// the context's thread, once the controller has shut down and closed the host window, so
		/// this thread does not keep it running.
		/// </summary>
		internal sealed class LoaderContext
		{
			private SingleInstanceContext owner;

			internal LoaderContext(SingleInstanceContext owner)
			{
				this.owner = owner;
			}

			internal void Run()
			{
				System.Threading.Thread.CurrentThread.IsBackground = true;
				AppController controller = new AppController();
				controller.Start();
				owner.MainForm = controller.toolbarForm;
				Application.Run();
			}
		}
	}
}
