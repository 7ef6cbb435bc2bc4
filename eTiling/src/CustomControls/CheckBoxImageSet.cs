using System.Drawing;

namespace eTiling.CustomControls {
	/// <summary>
	/// チェックボックスの各状態を示す画像のセット
	/// </summary>
	internal class CheckBoxImageSet {
		/// <summary>
		/// 通常
		/// </summary>
		public Image Normal { get; set; } = null;
		/// <summary>
		/// 無効状態
		/// </summary>
		public Image Disabled { get; set; } = null;
		/// <summary>
		/// コントロール上にマウスがある状態
		/// </summary>
		public Image Hot { get; set; } = null;
		/// <summary>
		/// コントロールクリック状態
		/// </summary>
		public Image Pressed { get; set; } = null;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CheckBoxImageSet() { }
	}
}
