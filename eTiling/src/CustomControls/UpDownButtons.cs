using System.Windows.Forms;

namespace eTiling.CustomControls
{
	/// <summary>
	///  Indicates which button was pressed
	/// </summary>
	public enum UpDownButtons
	{
		/// <summary>
		/// up button pressed
		/// </summary> 
		UpButton,

		/// <summary>
		/// down button pressed
		/// </summary> 
		DownButton
	}
}
