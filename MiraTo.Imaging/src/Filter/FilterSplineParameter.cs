using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Filter
{
	/// <summary>
	/// LP、BP、HP フィルタのパラメータを扱うクラスです。
	/// </summary>
	public class FilterSplineParameter: IVsFilterParameters
	{
		/// <summary>
		/// LP、BP、HP フィルタのパラメータを扱うネイティブ構造体です。
		/// </summary>
		[ StructLayout( LayoutKind.Sequential, Pack = 1 ) ]
		internal struct JaldanixFilterSplineParameter
		{
			public double Size;
			public double Calibration;
		}
		/// <summary>
		/// LP、BP、HP フィルタのパラメータを扱うネイティブ構造体です。
		/// </summary>
		internal JaldanixFilterSplineParameter parameter;


		/// <summary>
		/// フィルタのパラメータを既定値で初期化します。
		/// </summary>
		public FilterSplineParameter()
		{
			// Both default to 1.0 so that a freshly made instance passes Validate.
			this.parameter.Size = 1.0;
			this.parameter.Calibration = 1.0;
		}

		/// <summary>
		/// 指定されたパラメータを検証します。
		/// </summary>
		/// <param name="image">パラメータの検証を行う画像。</param>
		/// <returns>指定されたパラメータが有効かを返します。</returns>
		public bool Validate( IJaldanixImage image )
		{
			// Size and calibration must be strictly positive; zero or negative values fail
			// validation.
			if( this.parameter.Size <= 0 ) {
				return ( false );
			}
			if( this.parameter.Calibration <= 0 ) {
				return ( false );
			}
			return ( true );
		}

		/// <summary>
		/// サイズ指定値を表すプロパティを取得または設定します。
		/// </summary>
		public double  Size
		{
			get{ return( parameter.Size ); }
			set{ parameter.Size = value; }
		}

		/// <summary>
		/// キャリブレーションを表すプロパティを取得または設定します。
		/// </summary>
		public double Calibration
		{
			get{ return( parameter.Calibration ); }
			set{ parameter.Calibration = value; }
		}
	}
}
