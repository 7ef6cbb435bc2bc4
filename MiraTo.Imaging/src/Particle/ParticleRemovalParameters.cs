/*
 * Parameters of the particle removal filter hold one ExtractParticleParameters, created by default
 * and replaceable. Validate checks only its Connection through Validator and does not look at the
 * image.
 */
using MiraTo.Imaging.Filter;

namespace MiraTo.Imaging.Particle
{
	/// <summary>
	/// 粒子除去フィルタのパラメータです。
	/// </summary>
	public class ParticleRemovalParameters : IVsFilterParameters
	{
		private ExtractParticleParameters extractParticleParameter = new ExtractParticleParameters();

		/// <summary>
		/// 粒子抽出のパラメータを取得または設定します。
		/// </summary>
		public ExtractParticleParameters ExtractParticleParameter
		{
			get { return extractParticleParameter; }
			set { extractParticleParameter = value; }
		}

		public bool Validate(IJaldanixImage image)
		{
			return Validator.ValidateConnection(extractParticleParameter.Connection);
		}
	}
}
