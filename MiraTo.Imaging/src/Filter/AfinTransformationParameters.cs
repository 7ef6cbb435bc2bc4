/*
	アフィン変換フィルタパラメータ
*/
using System;
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
	/// <summary>
	/// アフィン変換フィルタのパラメータクラスです。
	/// </summary>
	public class AfinTransformationParameters : IVsFilterParameters
	{
		/// <summary>
		/// Field order and Pack=1 must match the native parameter struct passed by ref to
		/// JaldanixCalcImageSize and the transform call.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct JaldanixTransformAfinParameter
		{
			public double								ZoomX;						// X軸方向拡大率
			public double								ZoomY;						// Y軸方向拡大率
			public int									MoveX;						// X軸方向移動量
			public int									MoveY;						// Y軸方向移動量
			public double								Rotate;						// 回転角
			public JaldanixTransformAfinType					TransformAfinType;			// アフィン変換補間タイプ
			public bool									AdjustFlag;					// 補正フラグ
		}
		
		internal JaldanixTransformAfinParameter parameter;
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public AfinTransformationParameters()
		{
			// Defaults describe an identity transform: unit zoom, no shift, no rotation, linear
			// interpolation.
			parameter.ZoomX=1;
			parameter.ZoomY=1;
			parameter.MoveX=0;
			parameter.MoveY=0;
			parameter.Rotate=0;
			parameter.TransformAfinType=JaldanixTransformAfinType.Linear;
			parameter.AdjustFlag=true;
		}
		/// <summary>
		/// コピーコンストラクタです。
		/// </summary>
		/// <param name="param">コピー元</param>
		public AfinTransformationParameters(AfinTransformationParameters param)
		{
			// Copies field by field so the new instance owns an independent struct value.
			parameter.ZoomX=param.parameter.ZoomX;
			parameter.ZoomY=param.parameter.ZoomY;
			parameter.MoveX=param.parameter.MoveX;
			parameter.MoveY=param.parameter.MoveY;
			parameter.Rotate=param.parameter.Rotate;
			parameter.TransformAfinType=param.parameter.TransformAfinType;
			parameter.AdjustFlag=param.parameter.AdjustFlag;
		}

		/// <summary>
		/// Ｘ軸方向拡大率を取得／設定します
		/// </summary>
		public double ZoomX
		{
			get
			{
				return parameter.ZoomX;
			}
			set
			{
				parameter.ZoomX=value;
			}
		}
		/// <summary>
		/// Ｙ軸方向拡大率を取得／設定します
		/// </summary>
		public double ZoomY
		{
			get
			{
				return parameter.ZoomY;
			}
			set
			{
				parameter.ZoomY=value;
			}
		}
		/// <summary>
		/// Ｘ軸移動量を取得／設定します
		/// </summary>
		public int MoveX
		{
			get
			{
				return parameter.MoveX;
			}
			set
			{
				parameter.MoveX=value;
			}
		}
		/// <summary>
		/// Ｙ軸移動量を取得／設定します
		/// </summary>
		public int MoveY
		{
			get
			{
				return parameter.MoveY;
			}
			set
			{
				parameter.MoveY=value;
			}
		}
		/// <summary>
		/// 回転角度を取得／設定します
		/// </summary>
		public double Rotate
		{
			get
			{
				return parameter.Rotate;
			}
			set
			{
				parameter.Rotate=value;
			}
		}
		/// <summary>
		/// 変換アルゴリズムを取得／設定します
		/// </summary>
		public JaldanixTransformAfinType TransformAfinType
		{
			get
			{
				return parameter.TransformAfinType;
			}
			set
			{
				parameter.TransformAfinType=value;
			}
		}
		/// <summary>
		/// メッシュ補正フラグを取得／設定します
		/// </summary>
		public bool AdjustFlag
		{
			get
			{
				return parameter.AdjustFlag;
			}
			set
			{
				parameter.AdjustFlag=value;
			}
		}

		//---/////////////////    DLL    ////////////////-----
		[DllImport("VSImaging.dll")]
		static unsafe extern private void JaldanixCalcImageSize(
			IntPtr pSrcImage,			// 転送前イメージ
			VsRect* pRoi,				// ROI
			ref JaldanixTransformAfinParameter pParameter,	// 処理に使用するパラメータ
			ref int pWidth,				// 転送後画像の幅への参照
			ref int pHeight				// 転送後画像の高さへの参照
			);
		//---//////////////////////////////////////////////-----

		/// <summary>
		/// フィルタパラメータの整合性をチェックします
		/// </summary>
		/// <param name="image">画像</param>
		/// <returns></returns>
		public bool Validate(IJaldanixImage image)
		{
			// Accepts every parameter combination; any range checking is left to the native side.
			return true;
		}
		/// <summary>
		/// 画像サイズを取得します
		/// </summary>
		/// <param name="src">移動前画像</param>
		/// <param name="roi">ROI</param>
		/// <param name="width">移動後画像の幅</param>
		/// <param name="height">移動後画像の高さ</param>
		public unsafe void CalcImageSize(IJaldanixImage src,IRoi roi,ref int width,ref int height)
		{
			IntPtr p=IntPtr.Zero;
			p=ImageDataUtil.GetJaldanixImageData( src );
			// A null ROI pointer tells the native routine to use the whole image; the rect is only
			// pinned by being a local.
			VsRect* roiRect=null;
			VsRect rect=new VsRect();
			if(roi!=null){
				// The outer rectangle is clipped against the source size before its address is
				// taken.
				rect=roi.GetOuterRectangle(src.Width,src.Height).VsRect;
				roiRect=&rect;
			}
			// Width and height are outputs filled by the native call; their incoming values are
			// overwritten.
			JaldanixCalcImageSize( p,roiRect,ref parameter, ref width, ref height);
		}
	}
}
