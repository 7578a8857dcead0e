namespace Controls
{
	using System;
	using System.Windows.Forms;
	using System.IO;
	
	/// <summary>
	/// Summary description for Log.
	/// </summary>
	public class LogWriter : System.IDisposable
	{
		private DebugWindow frm;
		private System.IO.FileStream file;
		private System.IO.StreamWriter strm;

		#region Fields
		public string FilePath
		{
			get
			{
				return filePath;
			}
			set
			{
				string newPath = value;

				// Setting the same path again keeps the open stream instead of reopening it.
				if(filePath != newPath)
				{
					// The previous file is closed only when a path was set, because the streams
					// exist only then.
					if(filePath != null && filePath != "")
					{
						strm.Flush();
						strm.Close();
						file.Close();
					}

					filePath = newPath;

					// An empty path turns file logging off. Appends to existing content; other
					// processes may read the log while it is open but not write to it.
					if(filePath != null && filePath != "")
					{
						file = new System.IO.FileStream(filePath, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read);
						strm = new System.IO.StreamWriter(file);
					}
				}
			}
		}

		private string filePath;
		#endregion Fields

		//constructor
		public LogWriter()
		{
			frm = new DebugWindow();
		}

		//write a string
		public void Write(string text)
		{
			if(frm.Created)
				frm.AppendLines(text);

			if(filePath != null && filePath != "")
			{
				strm.Write(text);
				// Flushed on every write so the file is current even if the process ends without
				// Dispose.
				strm.Flush();
			}
		}

		//write a line
		public void WriteLine(string text)
		{
			text += System.Environment.NewLine;
			this.Write(text);
		}

		//clear window
		public void RefreshViewer()
		{
			if(frm.Created)
				frm.ClearMessages();
		}

		//get window
		public System.Windows.Forms.Form GetViewer()
		{
			return frm;
		}

		//clean up
		public void Dispose()
		{
			// Streams exist only once a non-empty path was set, so nothing is closed otherwise.
			if(filePath != null && filePath != "")
			{
				strm.Flush();
				strm.Close();
				file.Close();
			}
		}
	}
}
