/*
 * Holds a position-list capture range: a mode, sizes defaulting to 500, counts to 5.
 */
namespace eTiling.Stage {
	public class PositionListCaptureRangeSetting {
		public PositionListCaptureRangeSettingMode Mode { get; set; }

		public decimal SizeX { get; set; } = 500;
		public decimal SizeY { get; set; } = 500;
		public int CountX { get; set; } = 5;
		public int CountY { get; set; } = 5;
		
	}
}
