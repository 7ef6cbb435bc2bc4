/*
 * Carries an image pointer, a flag telling whether a handler processed it, and a rectangle of the
 * tiling area between a tiling process and its event handlers; all three are plain settable
 * values.
 */
using System;

namespace eTiling.Core
{
	/// <summary>
	/// ティリング用のイベント引数のクラス
	/// </summary>
	public class TilingEventArgs : EventArgs
	{
		/// <summary>
		/// 取り出した画像を取得・設定するプロパティ
		/// </summary>
		public IntPtr Image
		{
			get
			{
				return this.pImage;
			}
			set
			{
				this.pImage = value;
			}
		}

		/// <summary>
		/// イベント処理により画像が処理されたかを取得・設定するプロパティ
		/// </summary>
		public bool ImageHandled
		{
			get
			{
				return this.imageHandled;
			}
			set
			{
				this.imageHandled = value;
			}
		}

		/// <summary>
		/// ティリング画像によるOutと関係する領域
		/// </summary>
		public System.Drawing.Rectangle TilingImageBounds
		{
			get
			{
				return this.tilingImageBounds;
			}
			set
			{
				this.tilingImageBounds = value;
			}
		}

		/// <summary>
		/// Defaults are IntPtr.Zero, false and Rectangle.Empty until a handler or the raiser sets
		/// them.
		/// </summary>
		private IntPtr pImage = IntPtr.Zero;
		private bool imageHandled;
		private System.Drawing.Rectangle tilingImageBounds = System.Drawing.Rectangle.Empty;

	}
}
