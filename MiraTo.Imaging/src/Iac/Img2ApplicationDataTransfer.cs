using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Iac
{
	/// <summary>
	/// 画像データを他のアプリケーションへ転送します。
	/// </summary>
	public class Img2ApplicationDataTransfer
	{
		[DllImport("VSImaging.dll")]
		static private extern bool JaldanixTransferImg2ApplicationData(
			ref InternalApplicationExecuterData.JaldanixExecuterApplicationData pExecData,
			ref Img2TransferApplicationData.JaldanixImg2TransferApplicationData pData
			);

		public void Transfer(ApplicationExecuterData execData, Img2TransferApplicationData data)
		{
			using(InternalApplicationExecuterData iExecData=new InternalApplicationExecuterData( execData ))
			{
				if(!JaldanixTransferImg2ApplicationData( ref iExecData.data, ref data.data))
				{
					throw new JaldanixException( JaldanixException.Errors.VSIERR_OTHER_APPLICATION_EXECUTE );
				}
			}
		}
	}
}
