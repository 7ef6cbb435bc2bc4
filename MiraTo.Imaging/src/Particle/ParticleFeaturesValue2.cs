/*
 * Wraps a pair of particle feature values, one for X and one for Y. They are held in a packed
 * struct that is either filled by native code or zeroed on creation.
 */
using System.Runtime.InteropServices;
using MiraTo.Win32;

namespace MiraTo.Imaging.Particle {
	/// <summary>
	/// 粒子の2次元特徴量を表すクラスです。
	/// </summary>
	public class ParticleFeaturesValue2 {
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal unsafe struct JaldanixParticleFeaturesValue2 {
			public ParticleFeaturesValue.JaldanixParticleFeaturesValue X;
			public ParticleFeaturesValue.JaldanixParticleFeaturesValue Y;
		}
		internal JaldanixParticleFeaturesValue2 value = new JaldanixParticleFeaturesValue2();
		
		/// <summary>
		/// 粒子の2次元特徴量のデフォルトコンストラクタです。
		/// </summary>
		public unsafe ParticleFeaturesValue2() {
			// The field is pinned so that Kernel32.ZeroMemory can clear every byte of the struct
			// through a stable pointer.
			fixed(ParticleFeaturesValue2.JaldanixParticleFeaturesValue2 *p = &value) {
				Kernel32.ZeroMemory(p, (uint)sizeof(JaldanixParticleFeaturesValue2));
			}
		}
		
		/// <summary>
		/// Wraps a struct received from native code. Because it is a struct, it is copied in.
		/// </summary>
		internal ParticleFeaturesValue2(JaldanixParticleFeaturesValue2 v) { value = v; }
		
		/// <summary>
		/// X方向の特徴量を取得します。
		/// </summary>
		public ParticleFeaturesValue X { get { return new ParticleFeaturesValue(value.X); } }
		
		/// <summary>
		/// Y方向の特徴量を取得します。
		/// </summary>
		public ParticleFeaturesValue Y { get { return new ParticleFeaturesValue(value.Y); } }
	}
}
