namespace Controls
{
	using System;
	using System.Collections;

	/// <summary>
	/// Orders two-item string arrays by their first item as a dotted version number, part by part
	/// ("1.10" is after "1.9"; a missing part counts as 0), then by the second item. Returns -1, 0 or 1.
	/// </summary>
	public class VersionComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			string[] first = (string[])x;
			string[] second = (string[])y;
			string[] a = first[0].Split('.');
			string[] b = second[0].Split('.');
			for(int i = 0; i < Math.Max(a.Length, b.Length); i++)
			{
				int partA = i < a.Length ? Int32.Parse(a[i]) : 0;
				int partB = i < b.Length ? Int32.Parse(b[i]) : 0;
				if(partA != partB)
					return partA < partB ? -1 : 1;
			}
			return Math.Sign(String.CompareOrdinal(first[1], second[1]));
		}
	}
}
