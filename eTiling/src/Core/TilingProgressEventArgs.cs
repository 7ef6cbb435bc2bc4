/*
 * Reports tiling progress with the partly composed image, a percentage and a count; all three
 * values are fixed at construction.
 */
using System;

namespace eTiling.Core
{
	/// <summary>
	/// ティリング進捗情報のイベント引数
	/// </summary>
	internal class TilingProgressEventArgs : EventArgs
	{
		/// <summary>
		/// ティリング進捗情報のイベント引数のコンストラクタ
		/// </summary>
		/// <param name="_resultImage">合成画像のポインタ</param>
		/// <param name="_percentage">進捗率</param>
		public TilingProgressEventArgs( IntPtr _resultImage, int _percentage, int _done )
		{
			this.resultImage = _resultImage;
			this.percentage = _percentage;
			this.done = _done;
		}

		/// <summary>
		/// 合成画像のポインタ
		/// </summary>
		public IntPtr ResultImage
		{
			get
			{
				return this.resultImage;
			}
		}

		/// <summary>
		/// 進捗率
		/// </summary>
		public int Percentage
		{
			get
			{
				return this.percentage;
			}
		}

		/// <summary>
		/// SimpleTiling passes the zero-based index of the image just blended, so after the first
		/// image this is 0.
		/// </summary>
		public int Done
		{
			get
			{
				return this.done;
			}
		}

		private IntPtr resultImage;
		private int percentage;
		private int done;

	}
}
