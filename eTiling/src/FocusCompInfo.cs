using MiraTo;

namespace eTiling
{
	/// <summary>
	/// フォーカス補正用の情報を保持する[プロパティ格納用]
	/// </summary>
	public class FocusCompInfo
	{
		#region メンバ変数定義
		private JaldanixPixelFormat	_pixelFormat;			// 画像フォーマット
		private int				_iImageWidth;			// 画像の横幅[pixel]
		private int				_iImageHeight;			// 画像の縦幅[pixel]

		private string			_strPrifix;				// 画像保存のプリフィックス
		private int				_iXYNum;				// X・Y座標番号
		private int				_iLow;					// 画像取得の開始位置
		private int				_iUp;					// 画像取得の終点位置
		private int				_iPitch;				// 画像取得の間隔
		private double			_dPulseMovement;		// フォーカスドライブのパルス移動量
		#endregion

		public FocusCompInfo()
		{
		}

		/// <summary>
		/// Low and Up are scan positions in pulses; PulseMovement converts pulses to micrometres.
		/// </summary>
		public FocusCompInfo(
			string			strPrifix,			// [I]	フォーカス画像のプレフィックス
			int				iXYNum,				// [I]	XYフォーカス番号
			int				iLow,				// [I]	スキャン開始位置(パルス)
			int				iUp,				// [I]	スキャン終点位置(パルス)
			int				iPitch,				// [I]	取りこみ間隔
			double			dPulseMovement,		// [I]	パルスの移動量(μm)
			int				iImageWidth,		// [I]	画像の横軸ピクセル数
			int				iImageHeight,		// [I]	画像の縦軸ピクセル数
			JaldanixPixelFormat	pixelFormat)		// [I]	取得画像のビットモード
		{
			_iXYNum = iXYNum;
			_strPrifix = strPrifix;
			_iLow = iLow;
			_iUp = iUp;
			_iPitch = iPitch;
			_dPulseMovement = dPulseMovement;
			_iImageWidth = iImageWidth;
			_iImageHeight = iImageHeight;
			_pixelFormat = pixelFormat;
		}

		/// <summary>
		/// 画像フォーマット
		/// </summary>
		public JaldanixPixelFormat PixelFormat
		{
			get { return _pixelFormat; }
			set	{ _pixelFormat = value;	}
		}

		/// <summary>
		/// 画像の横幅[pixel]
		/// </summary>
		public int ImageWidth
		{
			get { return _iImageWidth; }
			set	{ _iImageWidth = value;	}
		}

		/// <summary>
		/// 画像の縦幅[pixel]
		/// </summary>
		public int ImageHeight
		{
			get { return _iImageHeight; }
			set	{ _iImageHeight = value;	}
		}

		/// <summary>
		/// 画像保存のプリフィックス
		/// </summary>
		public string Prifix
		{
			get { return _strPrifix; }
			set { _strPrifix = value; }
		}

		/// <summary>
		/// X・Y座標番号
		/// </summary>
		public int XYNum
		{
			get { return _iXYNum; }
			set { _iXYNum = value; }
		}

		/// <summary>
		/// 画像取得の開始位置
		/// </summary>
		public int Low
		{
			get { return _iLow; }
			set { _iLow = value; }
		}

		/// <summary>
		/// 画像取得の終点位置
		/// </summary>
		public int Up
		{
			get { return _iUp; }
			set { _iUp = value; }
		}

		/// <summary>
		/// 画像取得の間隔
		/// </summary>
		public int Pitch
		{
			get { return _iPitch; }
			set { _iPitch = value; }
		}

		/// <summary>
		/// パルスの移動量(μm)
		/// </summary>
		public double PulseMovement
		{
			get { return _dPulseMovement; }
			set { _dPulseMovement = value; }
		}
	}
}
