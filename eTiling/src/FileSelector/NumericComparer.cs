/*
 * Orders FileInfo objects by file name using StringLogicalComparer; any pair that is not two
 * FileInfo objects compares as -1.
 */
using System.IO;
using System.Collections;

namespace FileSelector
{
	public class NumericComparer : IComparer
	{
		public NumericComparer()
		{
		}

		#region IComparer Members

		public int Compare(object x, object y)
		{
			if(x is FileInfo && y is FileInfo )
			{
				string FileName1 =((FileInfo)x).Name ;
				string FileName2 =((FileInfo)y).Name ;
          
				return StringLogicalComparer.Compare(FileName1, FileName2);
			}
			return -1;
		}

		#endregion
	}
}
