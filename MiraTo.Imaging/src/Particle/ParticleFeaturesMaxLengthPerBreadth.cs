/*
	粒子特徴計測用構造体
*/
using System.Runtime.InteropServices;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// 最大長と幅の比を表すクラスです。
	/// </summary>
	public class ParticleFeaturesMaxLengthPerBreadth
	{
		/// <summary>
		/// Pack=1 sequential layout holds the value, two points and a fixed array of four corner
		/// points.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		internal struct JaldanixParticleFeaturesMaxLengthPerBreadth
		{
			public double		Value;
			public VsPointD	Pos1;
			public VsPointD	Pos2;
			/// <summary>
			/// The array is marshaled inline as exactly four points, so Rect must hold four
			/// elements before it is marshaled.
			/// </summary>
			[MarshalAs( UnmanagedType.ByValArray, SizeConst=4 )]
			public VsPointD[]		Rect;
			/// <summary>
			/// Creates the four-element array that the inline marshaling needs.
			/// </summary>
			public void Alloc()
			{
				Rect=new VsPointD[4];
			}
		}
		
		internal JaldanixParticleFeaturesMaxLengthPerBreadth value;
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public ParticleFeaturesMaxLengthPerBreadth()
		{
			// Called so Rect is never null when the struct is passed to native code.
			value.Alloc();
		}

		/// <summary>
		/// 計測値を取得します
		/// </summary>
		public double Value
		{
			get
			{
				// Returns the stored ratio.
				return value.Value;
			}
		}
	}
}
