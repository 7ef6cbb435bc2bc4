using System.Runtime.InteropServices;

namespace MiraTo.Imaging
{
	/// <summary>
	/// バウンディングボックスの検出動作の設定です。
	/// </summary>
	public class BoxModeSetting
	{
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct JaldanixBoxModeSetting
		{
			public JaldanixBoxModes BoxMode;
			public JaldanixBoxModeBorderMasks BorderLine;
			public double AreaRate;
		}

		internal JaldanixBoxModeSetting parameter;

		public BoxModeSetting()
		{
		}

		internal BoxModeSetting(JaldanixBoxModeSetting parameter)
		{
			this.parameter = parameter;
		}
	}
}
