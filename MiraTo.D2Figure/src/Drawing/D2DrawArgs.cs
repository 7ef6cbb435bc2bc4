using System.Drawing;
using MiraTo;

namespace MiraTo.D2Figure.Drawing
{
	/// <summary>
	/// 図形描画引数クラス
	/// </summary>
	public class D2DrawArgs
	{
		// 画像オフセットX
		private float offsetX = 0;
		// 画像オフセットY
		private float offsetY = 0;
		// 画像サイズ
		private Size imageSize = Size.Empty;
		// ビューサイズ
		private Size displayImageSize = Size.Empty;
		// 倍率
		private float magnification = 1.0f;


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public D2DrawArgs()
		{
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public D2DrawArgs(float mag, float offsetX, float offsetY, Size imageSize)
		{
			// ViewSize is not set by this constructor and keeps Size.Empty.
			this.magnification	= mag;
			this.offsetX		= offsetX;
			this.offsetY		= offsetY;
			this.imageSize		= imageSize;
		}


		/// <summary>
		/// 画像サイズへの参照
		/// </summary>
		public Size ImageSize
		{
			get { return this.imageSize; }
			set { this.imageSize = value; }
		}
		/// <summary>
		/// ビューサイズへの参照
		/// </summary>
		public Size ViewSize
		{
			get { return this.displayImageSize; }
			set { this.displayImageSize = value; }
		}
		/// <summary>
		/// 倍率への参照
		/// </summary>
		public float Magnification
		{
			// Drawers divide by this value, so a magnification of 0 gives an infinite or undefined
			// width.
			get { return this.magnification; }
			set { this.magnification = value; }
		}
		/// <summary>
		/// オフセットXへの参照
		/// </summary>
		public float OffsetX
		{
			get { return this.offsetX; }
			set { this.offsetX = value; }
		}
		/// <summary>
		/// オフセットYへの参照
		/// </summary>
		public float OffsetY
		{
			get { return this.offsetY; }
			set { this.offsetY = value; }
		}
	}
}
