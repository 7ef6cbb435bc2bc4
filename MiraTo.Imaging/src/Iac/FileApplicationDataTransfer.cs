using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Iac
{
	/// <summary>
	/// ファイル名を他のアプリケーションへ転送します。
	/// </summary>
	public class FileApplicationDataTransfer
	{
		[DllImport("VSImaging.dll")]
		static private extern bool JaldanixTransferFileApplicationData(
			ref InternalApplicationExecuterData.JaldanixExecuterApplicationData pExecData,
			ref FileTransferApplicationData.JaldanixFileTransferApplicationData pData
			);

		public void Transfer(ApplicationExecuterData execData, FileTransferApplicationData data)
		{
			using(InternalApplicationExecuterData iExecData=new InternalApplicationExecuterData( execData ))
			{
				if(!JaldanixTransferFileApplicationData( ref iExecData.data, ref data.data))
				{
					throw new JaldanixException( JaldanixException.Errors.VSIERR_OTHER_APPLICATION_EXECUTE );
				}
			}
		}
	}
}
