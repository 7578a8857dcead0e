/*
 * DownloadInfo holds the state of one download: the HTTP request and response, the read buffer,
 * the byte counters and status flags, and a local file path built from the web path and a save
 * folder. DownloadEventArgs copies the progress and status fields of a DownloadInfo into an event
 * payload, together with the owning ProjectManager.
 */
using System;
using System.IO;

namespace App.Preferences
{
	public class DownloadEventArgs : EventArgs
	{
		public int dataLength;
		public int bytesProcessed;
		public bool isCompleted;
		public bool isCancelled;
		public string fileName;
		public ProjectManager owner;
		public string localPath;
		public string webPath;
		public bool isResumable;

		/// <summary>
		/// The ints and bools are copied by value, so progress made later on dI does not change
		/// these arguments.
		/// </summary>
		public DownloadEventArgs(DownloadInfo dI, ProjectManager owner)
		{
			dataLength=dI.dataLength;
			bytesProcessed=dI.bytesProcessed;
			isCompleted=dI.isCompleted;
			isCancelled=dI.isCancelled;
			isResumable=dI.isResumable;
			fileName=dI.fileName;
			this.owner=owner;
			localPath=dI.localPath;
			webPath=dI.webPath;
		}
	}

	public class DownloadInfo
	{
		public byte[] buffer;
		public bool isAsync;
		public byte[] responseBytes;
		public System.Collections.ArrayList chunks;
		public int dataLength;
		public int bytesProcessed;
		public System.Net.HttpWebRequest request;
		public System.Net.HttpWebResponse response;
		public Stream responseStream;
		public string url;
		public string webPath;
		public string localPath;
		public bool isCompleted;
		public bool isCancelled;
		public bool isResumable;
		public string fileName;
		public Downloader context;
		public int bufferSize=1024;

		public DownloadInfo()
		{
			buffer = new byte[bufferSize];
			request = null;
			// The length starts at -1, not 0, so a zero length can be told apart from one that was
			// never recorded.
			dataLength = -1;
			bytesProcessed = 0;
			isAsync = true;
		}

		/// <summary>
		/// buffer is allocated by this() at the default 1024 bytes, so it is allocated again at the
		/// new size.
		/// </summary>
		public DownloadInfo(int buffersize) : this()
		{
			this.bufferSize = buffersize;
			buffer = new byte[bufferSize];
		}

		public DownloadInfo(string webpath, string savepath): this()
		{
			this.webPath = webpath;
			string filename = Path.GetFileName(webpath);
			// Cuts the query string off the file name, so "page.jpg?v=2" becomes "page.jpg". A "?"
			// at index 0 fails the > 0 test, so the whole name is kept.
			filename = filename.Substring(0,filename.IndexOf("?")>0?filename.IndexOf("?"):filename.Length);
			// The local file takes the cleaned web file name inside savepath. It is a file path,
			// not a folder.
			this.localPath = Path.Combine(savepath,filename);
		}

		/// <summary>
		/// The chained constructor treats localpath as the save folder and appends the file name to
		/// it. The buffer is then allocated again at the requested size.
		/// </summary>
		public DownloadInfo(string webpath, string localpath, int buffersize) : this(webpath,localpath)
		{
			this.bufferSize = buffersize;
			buffer = new byte[bufferSize];
		}

		/// <summary>
		/// Only the paths and the two counters are listed.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("DownloadInfo:\n");
			sb.Append("\twebpath: "+webPath+"\n");
			sb.Append("\tlocalpath: "+localPath+"\n");
			sb.Append("\tdatalength: "+dataLength.ToString()+"\n");
			sb.Append("\tbytesProcessed: "+bytesProcessed.ToString()+"\n");
			return sb.ToString();
		}
	}
}
