namespace App.Preferences
{
	/// <summary>
	/// Keeps a named value where the single-instance start keeps the start file: the per-user
	/// registry of the program.
	/// </summary>
	internal class PairStore
	{
		internal PairStore(AppController controller)
		{
		}

		internal void Store(string name, string value)
		{
			Microsoft.Win32.RegistryKey key = System.Windows.Forms.Application.UserAppDataRegistry;
			key.SetValue(name, value);
			key.Flush();
		}
	}

	/// <summary>
	/// Starts a command line as its own process.
	/// </summary>
	internal class CommandRunner
	{
		internal CommandRunner(AppController controller)
		{
		}

		internal void Run(string command)
		{
			System.Diagnostics.Process.Start(command);
		}
	}

	/// <summary>
	/// The options a document window is opened with, handed on to its GL panel.
	/// </summary>
	internal class FileOpenOptions
	{
	}
}
