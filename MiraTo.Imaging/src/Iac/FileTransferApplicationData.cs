/*
 * Holds a file name in a packed Unicode struct for native use. The name can only be set and is
 * marshalled as a fixed field of 260 characters.
 */
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Iac{
   public class FileTransferApplicationData {

      #region Struct
      [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
      internal struct JaldanixFileTransferApplicationData {
         /// <summary>
         /// With ByValTStr the marshalled field keeps at most 259 characters plus a terminating
         /// null, so longer names are cut off.
         /// </summary>
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
         public string FileName;
      }
      #endregion

      #region Vriables
      internal JaldanixFileTransferApplicationData data = new JaldanixFileTransferApplicationData();

		#endregion

      #region Property
      public string FileName { set { data.FileName = value; } }

      #endregion
	}
}
