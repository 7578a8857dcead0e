/*
 * Lets a second launch of the viewer hand a document path to the instance that is already running.
 * The running instance publishes its DocLoader under an object URI on a loopback TCP remoting
 * channel. It then stores the channel URL in the per-user application registry key. A later
 * process reads that URL, connects a proxy and calls NotifyLoaded, which raises the loaded
 * handlers in the first process with a DocLoaderEventArgs carrying the path and its kind.
 */
using System;
using FileOpenType = DocViewer.DocLoaderEventArgs.FileOpenType;

namespace DocViewer
{
	#region DocLoaderEventArgs
	
	internal sealed class DocLoaderEventArgs:EventArgs
	{
		internal enum FileOpenType { FOT_NONE, FOT_LocalFile, FOT_WebPath }

		internal string Path;
		internal FileOpenType Kind;

		internal DocLoaderEventArgs(string path, FileOpenType type)
		{
			Path=path;
			Kind=type;
		}

		///<summary>
		///Returns a string representation of the event args
		///</summary>

		public override string ToString()
		{
			System.Text.StringBuilder rslt=new System.Text.StringBuilder();
			rslt.Append("DocLoaderEventArgs:\n");
			rslt.Append("\tPath: "+this.Path+"\n");
			rslt.Append("\tType: "+Kind.ToString()+"\n");
			return(rslt.ToString());
		}

	}

	#endregion

	/// <summary>
	/// Represents a means for loading document files in one instance of the viewer into another.  
	/// </summary>
	
	internal sealed partial class DocLoader:
		System.MarshalByRefObject
	{
		///<summary>
		///Root form for the viewer
		///</summary>
		internal System.Windows.Forms.Form HostForm;

		internal SingleInstanceContext Owner;

		///<summary>
		///Constructs a document loader
		///</summary>
		
		public DocLoader(SingleInstanceContext owner)
		{
			Owner=owner;
		}

		#region Event Handling

		internal delegate void DocLoadedHandler(object sender, DocLoaderEventArgs e);

		private DocLoadedHandler docLoadedHandlers;

		/// <summary>
		/// Synchronized takes a lock on this instance, so adds and removes coming from different
		/// threads do not race on the delegate field.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		internal void AddLoadedHandler(DocLoadedHandler handler)
		{
			docLoadedHandlers+=handler;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		internal void RemoveLoadedHandler(DocLoadedHandler handler)
		{
			docLoadedHandlers-=handler;
		}

		public void NotifyLoaded(string path, FileOpenType type)
		{
			// Through a proxy this runs in the publishing process, so its handlers fire there;
			// with no handlers registered the notification is dropped.
			if(docLoadedHandlers!=null) docLoadedHandlers(this,new DocLoaderEventArgs(path,type));
		}

		#endregion

		internal void PublishToTcpChannel(string objectUri, out System.Runtime.Remoting.Channels.Tcp.TcpChannel TcpChannel1)
		{
			System.Runtime.Remoting.RemotingServices.Marshal(this,objectUri);

			// Port 0 lets the system pick a free port, so the real URL is known only once the
			// channel exists; loopback binding and rejectRemoteRequests keep callers on this
			// machine.
			System.Collections.IDictionary props = new System.Collections.Hashtable(4);
			props.Add("name","BelvatiaViewerLoader");
			props.Add("bindTo","127.0.0.1");
			props.Add("port",0);
			props.Add("rejectRemoteRequests",true);

			TcpChannel1=new System.Runtime.Remoting.Channels.Tcp.TcpChannel(props,null,null);

			try 
			{
				System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(TcpChannel1);
			} 
			catch (Exception) 
			{	
				// When registration fails, no registry value is written, though the object was
				// already marshaled.
				return;
			}
		
			// Store the endpoint where we can be found..
			Microsoft.Win32.RegistryKey RegKey=System.Windows.Forms.Application.UserAppDataRegistry;
			// The first URL is stored under a value named by the object URI, the same name
			// ForwardToRemote reads back.
			RegKey.SetValue(objectUri,TcpChannel1.GetUrlsForUri(objectUri)[0]);
		}

		internal void ForwardToRemote(string objectUri, string path, FileOpenType type)
		{
			try
			{
				Microsoft.Win32.RegistryKey TcpKey=System.Windows.Forms.Application.UserAppDataRegistry;
				// Any failure in the registry lookup, connection or remote call is caught below
				// and shown to the user rather than thrown.
				DocLoader DL=(DocLoader)System.Runtime.Remoting.RemotingServices.Connect(typeof(DocLoader), (string)TcpKey.GetValue(objectUri));
				DL.NotifyLoaded(path,type);
			} 
			catch (Exception e)
			{
				System.Windows.Forms.MessageBox.Show("Interprocess communication failed:\n\n"+e.Message);
			}
		}

	}
}
