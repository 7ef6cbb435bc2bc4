/*
	Matroxアプリケーションデータ転送クラス
*/
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Iac
{
	/// <summary>
	/// Matroxアプリケーションデータ転送を行うクラスです。
	/// </summary>
	public class TdvApplicationDataTransfer
	{
		//---//////////////////    DLL    ////////////
		[DllImport("VSImaging.dll")]
		static private extern bool JaldanixTransferTdvApplicationData(
			ref InternalApplicationExecuterData.JaldanixExecuterApplicationData pExecData,
			ref TdvTransferApplicationData.JaldanixTdvTransferApplicationData pData
			);

		//---//////////////////////////////////////////////

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public TdvApplicationDataTransfer() {}

		/// <summary>
		/// アプリケーションデータ転送コマンドを実行します
		/// </summary>
		/// <param name="execData">アプリケーション実行データ</param>
		/// <param name="data">転送データ</param>
		public void Transfer(ApplicationExecuterData execData, TdvTransferApplicationData data)
		{
			// The internal wrapper built from execData is disposed when the block exits, whether
			// the native call succeeds or throws.
			using(InternalApplicationExecuterData iExecData=new InternalApplicationExecuterData( execData ))
			{
				// Both structs are passed by ref, so the native side can write back into them.
				if(!JaldanixTransferTdvApplicationData( ref iExecData.data, ref data.data))
				{
					// A false return from the native transfer is the only failure signal, and it
					// becomes this exception.
					throw new JaldanixException( JaldanixException.Errors.VSIERR_OTHER_APPLICATION_EXECUTE );
				}
			}
		}
	}
}
