/*
 * Holds capture state: the last movement direction and a turned flag.
 */
namespace MiraTo.Camera
{
	public enum JaldanixDirection
	{
		Up,
		Down,
		Left,
		Right
	}
	
	public struct JaldanixCaptureState
	{
		public JaldanixDirection LastDirection;
		public bool			Turned;
	}
}
