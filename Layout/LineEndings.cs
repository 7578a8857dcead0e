using System;

namespace Layout
{
	/// <summary>
	/// This class allows for control over carriage return/linefeed
	/// behavior...
	/// </summary>
	public class LineEndings
	{
    // declared as private, so can't do modifications on the class...
		private LineEndings()
		{
		}


    // ++++++++++++++ public operations ++++++++++++++++

    // first, convert LF or CR altogether to CR, then 
    // turn every CR into CRLF...
    public static string ToCrLf( string text )
    {
      // CRLF must collapse to CR first, or "\r\n" would become "\r\r" and then two line breaks.
      // Example: "a\r\nb\nc" gives "a\r\nb\r\nc".
      return (
             text.Replace("\r\n", "\r").Replace("\n", "\r").Replace("\r", "\r\n")
             );
    }

    // convert CRLF or CR altogether to LF...
    public static string ToLf( string text )
    {
      // CRLF goes first so each pair yields one LF, not two.
      return (
             text.Replace("\r\n", "\n").Replace("\r", "\n")
             );
    }

    // routine to work cross-platform with different newlines. We always 
    // return Environment.NewLine, to denote the local newline standard, 
    // whether it's Windows or Macintosh-based.
    public static string ToLocalNewLine( string text )
    {
      return (
             text.Replace("\r\n", "\r").Replace("\n", "\r").Replace("\r", Environment.NewLine)
             );
    }
	}
}
