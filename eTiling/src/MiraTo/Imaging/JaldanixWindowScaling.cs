namespace MiraTo.Imaging
{
	public enum JaldanixWindowScalingSettingTypes
	{
		/// <summary>The image magnification follows the width of the image window.</summary>
		WideScreen
	}

	public enum JaldanixWindowScalingDisplayMagnifications
	{
		MagnificationOneHundred,
		MagnificationOneHundredFifty,
		MagnificationTwoHundred
	}

	/// <summary>
	/// How image windows scale their images on the monitor (MonitorNo: index in Screen.AllScreens).
	/// </summary>
	public struct WindowScalingSetting
	{
		public JaldanixWindowScalingSettingTypes Type;
		public JaldanixWindowScalingDisplayMagnifications DisplayMagnifiation;
		public int MonitorNo;
	}

	/// <summary>
	/// The window scaling chosen at start-up, kept for the image windows.
	/// </summary>
	public static class JaldanixWindowScaling
	{
		public static WindowScalingSetting Setting { get; private set; }

		public static void SetWindowScalingSetting(WindowScalingSetting setting)
		{
			Setting = setting;
		}
	}
}
