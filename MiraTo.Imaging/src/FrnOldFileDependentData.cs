using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	/// <summary>
	/// 旧 FRN 形式で保存するときの依存情報 (XY キャリブレーションと表示範囲) です。
	/// </summary>
	public class FrnOldFileDependentData : IFormatDependentData
	{
		/// <summary>Y 軸名のバイト数。</summary>
		public const int FRN_YAXIS_NAME_SIZE = 64;

		/// <summary>単位文字列の文字数 (終端を含む)。</summary>
		internal const int FRN_UNIT_STRING_SIZE = 32;

		/// <summary>
		/// ネイティブ側 (#pragma pack(1)) は double, uint16_t[32], int Lo, int Hi の順です。
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
		internal struct JaldanixFrnOldDependentData
		{
			public double CalibrationValue;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = FRN_UNIT_STRING_SIZE)]
			public string CalibrationUnitString;
			public VsRange DispRange;
		}

		internal JaldanixFrnOldDependentData data = new JaldanixFrnOldDependentData();

		/// <summary>1 画素あたりのキャリブレーション値。</summary>
		public double CalibrationValue { set { data.CalibrationValue = value; } }

		/// <summary>キャリブレーション単位の文字列 (31 文字まで)。</summary>
		public string CalibrationUnitString { set { data.CalibrationUnitString = value; } }

		/// <summary>表示範囲。</summary>
		public VsRange DispRange { set { data.DispRange = value; } }
	}
}
