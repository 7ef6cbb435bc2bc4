using System;
using System.Text;			// StringBuilder
using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	/// <summary>
	/// 3DデータのIO。
	/// </summary>
	internal static class Jaldanix3DDataFileInOut
	{
		#region Native Method
		/// <summary>
		/// The native side fills lpstrVer, so the caller must give it enough capacity.
		/// </summary>
		[DllImport("3DDataFileInOutU.dll", EntryPoint="Get3DDataSizeNew", CharSet=CharSet.Unicode)]
		private static extern int	_Get3DDataSize(
			string strPathName,				// In:		ファイル
			out int W,						// Out:		横幅	※3000以上もありえる
			out int H,						// Out:		高さ	64K以上もありえる
			out int hasMaskBits,			// Out:		マスクフラグ
			StringBuilder lpstrVer );		// Out:		座標単位・高さ単位	最大16文字程度

		[DllImport("3DDataFileInOutU.dll", EntryPoint="Read3DImageDataVer3", CharSet=CharSet.Unicode)]
		private static extern int _Read3DDataMinMax(
			string strPathName,							// In:		ファイル
			IntPtr	pTextureImageData,					// In:		DIB or NULL
			IntPtr	pHeightImageData,					// In:		8Bit or 16Bit
			IntPtr	pMaskData,							// In:		マスクビットデータ or NULL
			StringBuilder	lpstrXUnit,					// In/Out:	X単位
			StringBuilder	lpstrYUnit,					// In/Out:	Y単位
			StringBuilder	lpstrZUnit,					// In/Out:	Z単位
			out double	dXClb,							// Out:		X方向の座標単位
			out double	dYClb,							// Out:		Y方向の座標単位
			out double	dZClb,							// Out:		Z方向の座標単位間隔（注）
			out int		iCompType,						// Out:		種別
			out double	dMin,							// Out:		ファイル中の寸法最小値
			out double	dMax);							// Out:		ファイル中の寸法最大値

		[DllImport("3DDataFileInOutU.dll", EntryPoint="Save3DDataVer3", CharSet=CharSet.Unicode)]
		private static extern int _Save3DData(
			string PathName,				// In:		出力先のファイル名（２重拡張子は不可）
			IntPtr	hDIB,					// In		カラー画像　※0の場合は埋め込みなし
			IntPtr	wHeight,				// In:		高さ情報配列
			IntPtr	pMaskBits,				// In:		mask data must be valid size of image Width x Height. no mask === NULL
			string	XUnit,					// In:		X方向の単位
			string	YUnit,					// In:		Y方向の単位
			string	ZUnit,					// In:		Z方向の単位
			double	XClb,					// In:		X方向の座標単位
			double	YClb,					// In:		Y方向の座標単位
			double	ZClb,					// In:		Z方向の座標単位間隔（注）
			int		CompKind,				// In:		出力するデータの識別（注）
			double	Min,					// In:		ファイル中の寸法最小値
			double	Max,					// In:		ファイル中の寸法最大値
			int		TextureQuality,			// In:		圧縮率／劣化度
			int		H8BitQuality,			// In:		圧縮率／劣化度
			int		L8BitQuality,			// In:		圧縮率／劣化度
			int		maskEdgeSize			// In		マスク近傍の無効部分に境界ノイズ除去処理をするサイズ
			// マスク境界付近の画素を廃棄するサイズ（画素数）
			// これによって、マスク境界付近のノイズを除去できます。
			// GetMask 結果的にこの値より小さいズームで取れたMASKの使用は問題あります。
			// 基本的に「１」ぐらいを想定しているのでGetJPGの取り込み倍率により取得する
			// 諸寸法の「寸法測定データ異常ゾーン」を考慮するのが一方法です。
		);
		#endregion

		#region Public Method

		/// <summary>
		/// ファイルの情報を得る．
		/// </summary>
		/// <param name="strPathName"></param>
		/// <param name="W"></param>
		/// <param name="H"></param>
		/// <param name="lpstrVer"></param>
		/// <returns></returns>
		public static int Get3DDataSize(
			string strPathName,
			out int W,
			out int H,
			StringBuilder lpstrVer)
		{
			// The mask flag is read but dropped because callers here do not handle masks.
			int hasMaskBits;
			return _Get3DDataSize(strPathName, out W, out H, out hasMaskBits, lpstrVer);
		}

		/// <summary>
		/// ファイルを読んで，色々な情報を得る．
		/// </summary>
		/// <param name="strPathName"></param>
		/// <param name="pTextureImageData"></param>
		/// <param name="pHeightImageData"></param>
		/// <param name="lpstrXUnit"></param>
		/// <param name="lpstrYUnit"></param>
		/// <param name="lpstrZUnit"></param>
		/// <param name="dXClb"></param>
		/// <param name="dYClb"></param>
		/// <param name="dZClb"></param>
		/// <param name="dMin"></param>
		/// <param name="dMax"></param>
		/// <param name="iCompType"></param>
		/// <returns></returns>
		public static int Read3DDataMinMax(
			string strPathName,
			IntPtr	pTextureImageData,
			IntPtr	pHeightImageData,
			StringBuilder lpstrXUnit,
			StringBuilder lpstrYUnit,
			StringBuilder lpstrZUnit,
			out double dXClb,
			out double dYClb,
			out double dZClb,
			out double dMin,
			out double dMax,
			out int	iCompType)
		{
			// read in mask bits into another memory see MiraTo.Imaging.MaskArea
			IntPtr	pMaskData = IntPtr.Zero;	// not used

			// The native argument order puts iCompType before dMin and dMax, unlike this wrapper's
			// parameter order.
			return _Read3DDataMinMax(
				strPathName, pTextureImageData, pHeightImageData, pMaskData,
				lpstrXUnit, lpstrYUnit, lpstrZUnit,
				out dXClb, out dYClb, out dZClb, out iCompType, out dMin, out dMax);
		}

		/// <summary>
		/// ファイルを書き込む．
		/// </summary>
		/// <param name="PathName"></param>
		/// <param name="hDIB"></param>
		/// <param name="pHeightData"></param>
		/// <param name="XUnit"></param>
		/// <param name="YUnit"></param>
		/// <param name="ZUnit"></param>
		/// <param name="XClb"></param>
		/// <param name="YClb"></param>
		/// <param name="ZClb"></param>
		/// <param name="CompKind"></param>
		/// <param name="TextureQuality"></param>
		/// <param name="H8BitQuality"></param>
		/// <param name="L8BitQuality"></param>
		/// <returns></returns>
		public static int Save3DData
		(
			string PathName,
			IntPtr	hDIB,
			IntPtr	pHeightData,
			string	XUnit,
			string	YUnit,
			string	ZUnit,
			double	XClb,
			double	YClb,
			double	ZClb,
			int		CompKind,
			int		TextureQuality,
			int		H8BitQuality,
			int		L8BitQuality)
		{
			// write in mask bits exported from MiraTo.Imaging.MaskArea
			IntPtr	pMaskBits = IntPtr.Zero;	// not used

			// do not pass an additional parameter used for better mask edge handling
			// if necessary make a BusinessLogic class or a method
			int maskEdgeSize = 0;	// do not use this extended function

			// Min and max are passed as 0.0, so the file does not carry range values from the
			// caller.
			return _Save3DData(PathName,
				hDIB,
				pHeightData,
				pMaskBits,
				XUnit, YUnit, ZUnit,
				XClb, YClb, ZClb,
				CompKind,
				0.0, 0.0,	// __Min, __Max
				TextureQuality, H8BitQuality, L8BitQuality,
				maskEdgeSize );
		}
		#endregion
	}
}
