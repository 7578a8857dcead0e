using System;
using System.IO;
using System.Net;
using System.Threading;

namespace App.Preferences
{
	public delegate void DownloadCompletedHandler(object sender, DownloadEventArgs e);

	/// <summary>
	/// Fetches one address with an HTTP GET on a thread of its own, into a file of the folder it is
	/// given, moving the viewer's progress bar as the bytes arrive. Completed is raised on that thread,
	/// whether the download succeeded or failed; Error then says why it failed.
	/// </summary>
	public class Downloader
	{
		public event DownloadCompletedHandler Completed;
		public string Error;

		private ProjectManager owner;

		internal void Start(string url, string folder, ProjectManager owner)
		{
			this.owner = owner;
			DownloadInfo info = new DownloadInfo(url, folder);
			info.url = url;
			info.fileName = Path.GetFileName(info.localPath);
			info.chunks = new System.Collections.ArrayList();
			info.context = this;
			Thread thread = new Thread(new ParameterizedThreadStart(Run));
			thread.Name = "Download Thread";
			thread.IsBackground = true;
			thread.Start(info);
		}

		private void Run(object state)
		{
			DownloadInfo info = (DownloadInfo)state;
			int percent = 0;
			try
			{
				info.request = (HttpWebRequest)WebRequest.Create(info.url);
				info.response = (HttpWebResponse)info.request.GetResponse();
				info.dataLength = (int)info.response.ContentLength;
				info.responseStream = info.response.GetResponseStream();
				int read;
				while ((read = info.responseStream.Read(info.buffer, 0, info.buffer.Length)) > 0)
				{
					byte[] chunk = new byte[read];
					Buffer.BlockCopy(info.buffer, 0, chunk, 0, read);
					info.chunks.Add(chunk);
					info.bytesProcessed += read;
					if (info.dataLength > 0)
					{
						int now = (int)((long)info.bytesProcessed * 100 / info.dataLength);
						owner.controller.MainView.AdvanceProgress((short)(now - percent));
						percent = now;
					}
				}
				info.responseBytes = new byte[info.bytesProcessed];
				int offset = 0;
				foreach (byte[] chunk in info.chunks)
				{
					Buffer.BlockCopy(chunk, 0, info.responseBytes, offset, chunk.Length);
					offset += chunk.Length;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(info.localPath));
				File.WriteAllBytes(info.localPath, info.responseBytes);
				info.isCompleted = true;
			}
			catch (Exception e)
			{
				info.isCancelled = true;
				Error = e.Message;
			}
			finally
			{
				if (info.response != null)
				{
					info.response.Close();
				}
			}
			if (Completed != null)
			{
				Completed(this, new DownloadEventArgs(info, owner));
			}
		}
	}
}
