using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
	/// <summary>
	/// 画像の回転のパラメータを扱うクラスです。
	/// </summary>
	public class ImageRotationParameters : IVsFilterParameters
	{
		/// <summary>
		/// 画像の回転のパラメータを扱うネイティブ構造体のラッパです。
		/// </summary>
		[ StructLayout( LayoutKind.Sequential, Pack = 1 ) ]
		internal struct JaldanixImageRotationParameter
		{
			/// <summary>
			/// Single double field with Pack = 1, matching the native struct layout.
			/// </summary>
			public double Angle;
		}
		/// <summary>
		/// 画像の回転のパラメータを扱うネイティブ構造体です。
		/// </summary>
		private JaldanixImageRotationParameter parameters = new JaldanixImageRotationParameter();

		/// <summary>
		/// 回転パラメータを既定値で初期化します。
		/// </summary>
		public ImageRotationParameters()
		{
			parameters.Angle = 0.0;
		}

		/// <summary>
		/// 指定されたパラメータを検証します。
		/// </summary>
		/// <param name="image">パラメータの検証を行う画像。</param>
		/// <returns>常に true を返します。</returns>
		public bool  Validate( IJaldanixImage image)
		{
			// Every angle is accepted, including 0.
			return  true;
		}

		/// <summary>
		/// 回転角度を参照、設定します。
		/// </summary>
		public double Angle
		{
			get{ return (this.parameters.Angle); }
			set{ this.parameters.Angle = value; }
		}

		/// <summary>
		/// パラメータを参照します。
		/// </summary>
		internal JaldanixImageRotationParameter Parameters
		{
			// Returns a copy of the struct, so changes to the returned value do not reach this
			// object.
			get{ return( parameters ); }
		}
	}
}
