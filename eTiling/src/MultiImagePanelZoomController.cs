/*
 * Drives the zoom of one or two image panels from pixel, fit and percent radio buttons, a scale
 * track bar, panel resizes and the mouse wheel. Each panel is wrapped in PanelCtrl, whose
 * ResizeScale converts between original image coordinates and the panel's own. Every request ends
 * in UpdateMagnification, which derives the magnification, shows the panel suited to it and sets
 * Zoom while holding a base point in place. OperatingFlag makes handlers ignore control events the
 * controller raises itself.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using MiraTo.Imaging;
using eTiling.Stage;

namespace eTiling
{
	/// <summary>
	/// MultiImagePanelのズーム操作を行う
	/// </summary>
	internal class MultiImagePanelZoomController
	{
		/// <summary>
		/// Magnification reached at the track bar's Maximum; the lower end of the scale is the fit
		/// magnification.
		/// </summary>
		private const double MagnificationMax = 4.0;

		/// <summary>
		/// Wraps one MultiImagePanel with its ResizeScale, the ratio of panel pixels to original
		/// image pixels. Original-coordinate points go through PointToResizeImage before reaching
		/// the panel and come back through PointToOrgImage.
		/// </summary>
		class PanelCtrl
		{
			private MultiImagePanel multiImagePanel;

			public double ResizeScale { get; set; } = 1.0;

			public PanelCtrl(MultiImagePanel _multiImagePanel)
			{
				this.multiImagePanel = _multiImagePanel;
				this.multiImagePanel.AutoScroll = false;
				// Re-raises the panel's wheel event with this wrapper as sender, which the
				// controller's wheel handler casts back to PanelCtrl.
				this.multiImagePanel.OnImageMouseWheel += MultiImagePanel_OnImageMouseWheel;
			}
			public event MouseEventHandler OnImageMouseWheel;
			public MultiImagePanel MultiImagePanel {
				get {
					return this.multiImagePanel;
				}
			}
			/// <summary>
			/// The centre of the visible client area is mapped to panel image coordinates, then to
			/// original image coordinates.
			/// </summary>
			public Point CenterPosOnImage
			{
				get
				{
					Rectangle rc = this.multiImagePanel.ImagePanelClientRectangle;
					Point pos = new Point(rc.Left + (rc.Width / 2), rc.Top + (rc.Height / 2));
					Point posOnImage = this.multiImagePanel.ScreenPosToImagePos(pos);
					return PointToOrgImage(posOnImage);
				}
			}
			/// <summary>
			/// Magnification relative to the original image is Zoom times ResizeScale; for example,
			/// Zoom 0.5 with ResizeScale 0.5 shows the original at 0.25.
			/// </summary>
			public double ImageMagnification {
				get {
					double scaleTotal = this.MultiImagePanel.Zoom;
					if (this.ResizeScale != 1.0) {
						scaleTotal *= this.ResizeScale;
					}
					return scaleTotal;
				}
			}

			/// <summary>
			/// Takes the smaller of the width and height ratios of panel to image bounds, scaled to
			/// original terms. For example, panel 800x600, bounds 1600x1000 and ResizeScale 0.5
			/// give min(0.25, 0.3) = 0.25. Zero-sized bounds make the double division yield
			/// infinity or NaN.
			/// </summary>
			public double GetFitMagnification() {
				Size imageSize = multiImagePanel.ImagesBounds.Size;
				Size panelSize = multiImagePanel.Size;
				return Math.Min((double)panelSize.Width / imageSize.Width * this.ResizeScale, (double)panelSize.Height / imageSize.Height * this.ResizeScale);
			}

			/// <summary>
			/// Sets Zoom to the magnification divided by ResizeScale (0.25 over 0.5 gives Zoom
			/// 0.5), then scrolls so the base image point lands on the base screen point. Auto zoom
			/// is turned off first so it cannot override Zoom; UpdateMagnification turns it back on
			/// in fit mode.
			/// </summary>
			public void SetMagnification(double _magnification, Point _basePointOnImage, Point _basePointOnScreen) {
				multiImagePanel.SetAutoZoom(false, false);

				Point posOnImage = PointToResizeImage(_basePointOnImage);
				Point posOnScreenClient = multiImagePanel.PointToClient(_basePointOnScreen);

				// スクロール位置が不正でも、自動で調整されてしまう。
				// 例えクリッピングしていたとしても、ZoomやImagesBoundsの変更直後は全てを描画領域とみなしているように処理して計算を行う
				// 故に、その状態でスクロールを計算するとクリッピングを考慮しない値が求められてしまう。
				// そのため、途中でレイアウトを行ってクリッピング状態を有効にした上でスクロールを算出する

				this.multiImagePanel.SuspendLayout();
				try
				{
					if (this.ResizeScale == 1.0) {
						multiImagePanel.Zoom = _magnification;
					} else {
						multiImagePanel.Zoom = _magnification / this.ResizeScale;
					}
					multiImagePanel.UpdateFrame();
					multiImagePanel.ScrollToScreenPoint(posOnImage, posOnScreenClient);
				}
				finally
				{
					multiImagePanel.ResumeLayout();
				}

				// 画像の右端が画面の右端近くになるケースなど、もし計算上画像がクリッピングされてしまった場合は、スクロールし直す。
				// この処理がないとクリッピングチェック→Scrollで必ずShowScrollbar(SB_HORZ, false)が実行され、
				// Win10環境では水平スクロールバーが表示されたまま戻ってこないケースが発生する
				// （スクロールバー＋クリッピング有りの状態になる）
				{
					// If the target client point lies on or past the right or bottom edge of the
					// clipped area, it is pulled one pixel inside and the scroll is repeated.
					Rectangle clipRect = multiImagePanel.ImagePanelClientRectangle;

					Point newPosOnScreenClient = posOnScreenClient;
					if (posOnScreenClient.X >= clipRect.Right) { // clipRect.Rightはイベント処理の流れ上、onPaint()の時点ではSuspendLayout()の時点から更新できない
						newPosOnScreenClient.X = clipRect.Right - 1;
					}
					if (posOnScreenClient.Y >= clipRect.Bottom) {
						newPosOnScreenClient.Y = clipRect.Bottom - 1;
					}
					if (newPosOnScreenClient != posOnScreenClient) {
						posOnScreenClient = newPosOnScreenClient;
						multiImagePanel.ScrollToScreenPoint(posOnImage, posOnScreenClient);
					}
					// A final scroll runs if the image point still does not map to the target
					// client point.
					if (multiImagePanel.ImagePosToScreenPos(posOnImage) != posOnScreenClient) { // スクロールバーが表示されたままになる場合の対応
						multiImagePanel.ScrollToScreenPoint(posOnImage, posOnScreenClient);
					}
				}
			}
			/// <summary>
			/// Both conversions truncate toward zero, so a round trip can lose a pixel: with
			/// ResizeScale 0.5, x 3 becomes 1 and converts back to 2.
			/// </summary>
			public Point PointToResizeImage(Point src) {
				if (this.ResizeScale == 1.0) { return src; }
				double scale = this.ResizeScale;
				int x = (int)(src.X * scale);
				int y = (int)(src.Y * scale);
				return new Point(x, y);
			}
			public Point PointToOrgImage(Point src) {
				if (this.ResizeScale == 1.0) { return src; }
				double scale = this.ResizeScale;
				int x = (int)(src.X / scale);
				int y = (int)(src.Y / scale);
				return new Point(x, y);
			}
			private void MultiImagePanel_OnImageMouseWheel(object sender, MouseEventArgs e) {
				OnImageMouseWheel?.Invoke(this, e);
			}
		}

		private PanelCtrl multiImageStandard;
		private PanelCtrl multiImageThumbnail;

		private RadioButton buttonZoomPixel   = null; // 台形
		private RadioButton buttonZoomFit     = null; // 画面にフィット
		private RadioButton buttonZoomPercent = null; // 横棒
		private TrackBar    trackMultiImageScale = null;

		/// <summary>
		/// Cursor screen position after the last wheel step; a non-null value means a wheel
		/// sequence is running and mouseWheelPosOnImage is reused.
		/// </summary>
		private Point? mouseWheelPosOnScreen = null; // 画像表示位置をマウスホイール操作中に維持するため
		/// <summary>
		/// Image point, in original coordinates, that is held under the cursor during a wheel
		/// sequence.
		/// </summary>
		private Point mouseWheelPosOnImage;
		/// <summary>
		/// Set just before the controller moves the cursor, so the MouseMove this causes is skipped
		/// instead of ending the wheel sequence.
		/// </summary>
		private bool bMousePosAdjust = false;

		/// <summary>
		/// Last panel size handled in SizeChanged; it starts as null so the first visible resize
		/// always reaches UpdateView.
		/// </summary>
		Size? prevImagePanelSize = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MultiImagePanelZoomController(MultiImagePanel _multiImageStandard, MultiImagePanel _multiImageThumbnail, ImageZoomControl _imageZoomControl)
			: this(_multiImageStandard,
				  _multiImageThumbnail,
				  _imageZoomControl.ButtonZoomPixel,
				  _imageZoomControl.ButtonZoomFit,
				  _imageZoomControl.ButtonZoomPercent,
				  _imageZoomControl.TrackSize) {
		}

		/// <summary>
		/// 操作フラグ
		/// </summary>
		class OperatingFlag
		{
			/// <summary>
			/// Token of the outermost BeginOperating; only this token can clear the flag.
			/// </summary>
			MultiImagePanelZoomController.AutoResetOperating objLock;

			/// <summary>
			/// trueならば操作中
			/// </summary>
			public static implicit operator bool(MultiImagePanelZoomController.OperatingFlag flag)
			{
				return flag.Value;
			}

			/// <summary>
			/// trueならば操作中
			/// </summary>
			public bool Value { get; private set; }

			/// <summary>
			/// 操作中フラグを有効化する
			/// </summary>
			public MultiImagePanelZoomController.AutoResetOperating BeginOperating()
			{
				// A nested call gets a token that does not own the flag, so disposing it leaves
				// the flag set until the outermost token is disposed.
				var obj = new AutoResetOperating(this);
				if (this.objLock == null)
				{
					this.objLock = obj;
					this.Value = true;
				}
				return obj;
			}

			/// <summary>
			/// 操作中フラグを無効化する
			/// 操作が変わっていた場合は処理しない
			/// </summary>
			public void EndOperating(MultiImagePanelZoomController.AutoResetOperating op)
			{
				// Tokens other than the owner are ignored, so nested using blocks cannot end the
				// operation early.
				if (op == this.objLock)
				{
					this.objLock = null;
					this.Value = false;
				}
			}
		}
		OperatingFlag operating = new OperatingFlag();

		class AutoResetOperating : IDisposable
		{
			private MultiImagePanelZoomController.OperatingFlag flg;

			public AutoResetOperating(MultiImagePanelZoomController.OperatingFlag flg)
			{
				this.flg = flg;
			}
			/// <summary>
			/// Clearing flg makes a second Dispose do nothing.
			/// </summary>
			public void Dispose()
			{
				this.flg?.EndOperating(this);
				this.flg = null;
			}
		}

		/// <summary>
		/// The standard panel may be null, which gives a single-panel controller. The thumbnail
		/// panel, the buttons and the track bar are dereferenced, so they must be non-null. Both
		/// panels get the same resize and mouse handlers.
		/// </summary>
		public MultiImagePanelZoomController(MultiImagePanel _multiImageStandard, MultiImagePanel _multiImageThumbnail, RadioButton _buttonZoomPixel, RadioButton _buttonZoomFit, RadioButton _buttonZoomPercent, TrackBar _trackMultiImageScale)
		{
			if (_multiImageStandard == null)
			{
				this.multiImageStandard = null;
			}
			else
			{
				this.multiImageStandard = new MultiImagePanelZoomController.PanelCtrl(_multiImageStandard);
				this.multiImageStandard.OnImageMouseWheel += MultiImage_OnImageMouseWheel;
			}

			this.multiImageThumbnail = new PanelCtrl(_multiImageThumbnail);
			this.multiImageThumbnail.OnImageMouseWheel += MultiImage_OnImageMouseWheel;
			this.buttonZoomPixel = _buttonZoomPixel;
			this.buttonZoomFit = _buttonZoomFit;
			this.buttonZoomPercent = _buttonZoomPercent;
			this.trackMultiImageScale = _trackMultiImageScale;

			this.buttonZoomPixel.CheckedChanged += buttonZoom_CheckedChanged;
			this.buttonZoomFit.CheckedChanged += buttonZoom_CheckedChanged;
			this.buttonZoomPercent.CheckedChanged += buttonZoom_CheckedChanged;
			this.trackMultiImageScale.ValueChanged += trackMultiImageThumbScale_ValueChanged;

			if (_multiImageStandard != null)
			{
				_multiImageStandard.SizeChanged += multiImage_SizeChanged;
				_multiImageStandard.MouseMove += multiImage_MouseMove;
				_multiImageStandard.MouseEnter += multiImage_MouseEnter;
				_multiImageStandard.MouseLeave += multiImage_MouseLeave;
			}
			_multiImageThumbnail.SizeChanged += multiImage_SizeChanged;
			_multiImageThumbnail.MouseMove += multiImage_MouseMove;
			_multiImageThumbnail.MouseEnter += multiImage_MouseEnter;
			_multiImageThumbnail.MouseLeave += multiImage_MouseLeave;

			this.UpdateControlEnable(); // ボタンの状態を元に、trackMultiImageScale.Enabledを制御する
		}

		/// <summary>
		/// Single-panel form: the given panel fills the thumbnail slot and the standard slot stays
		/// null.
		/// </summary>
		public MultiImagePanelZoomController(MultiImagePanel _multiImage, RadioButton _buttonZoomPixel, RadioButton _buttonZoomFit, RadioButton _buttonZoomPercent, TrackBar _trackMultiImageScale)
			: this (null, _multiImage, _buttonZoomPixel, _buttonZoomFit, _buttonZoomPercent, _trackMultiImageScale)
		{
		}

		/// <summary>
		/// 画像の表示倍率
		/// </summary>
		public double ResizeScale {
			// Only the thumbnail wrapper's scale is read or written; the standard wrapper's scale
			// is never set here and stays 1.0.
			get {
				return this.multiImageThumbnail.ResizeScale;
			}
			set {
				this.multiImageThumbnail.ResizeScale = value;
			}
		}

		/// <summary>
		/// 入力コントロールが画面にフィットさせる状態ならばtrue
		/// </summary>
		private bool InputControlIsFit {
			get {
				// Percent mode with the track bar at Minimum also counts as fit.
				return this.buttonZoomFit.Checked ||
					(this.buttonZoomPercent.Checked && this.trackMultiImageScale.Value == this.trackMultiImageScale.Minimum);
			}
		}

		/// <summary>
		/// 表示中のイメージパネル
		/// </summary>
		private PanelCtrl ActiveImagePanel {
			get {
				// The standard panel wins while it is visible; otherwise, including when there is
				// none, the thumbnail panel is active.
				if (this.multiImageStandard?.MultiImagePanel.Visible == true) {
					return this.multiImageStandard;
				}
				return this.multiImageThumbnail;
			}
		}


		/// <summary>
		/// MultiImageStandardを画面にフィットさせる、と同じ配置にする
		/// </summary>
		public void ZoomFit()
		{
			// The button is checked inside an operating scope so buttonZoom_CheckedChanged returns
			// early, and the magnification is applied once below, even if fit was already
			// selected.
			if (!this.buttonZoomFit.Checked)
			{
				using (this.operating.BeginOperating())
				{
					this.buttonZoomFit.Checked = true;
					this.UpdateControlEnable();
				}
			}
			this.UpdateMagnification();
		}

		/// <summary>
		/// MultiImageStandardを1:1表示にする
		/// </summary>
		public void ZoomPixel(int centerImage = -1)
		{
			Point? posOnImage = null;

			PanelCtrl activeImagePanel = this.ActiveImagePanel;
			// A valid index centres on that image: the middle of its offset plus size, in panel
			// coordinates, converted to original ones. Any other index keeps the current view
			// centre.
			if (centerImage >= 0 && centerImage < activeImagePanel.MultiImagePanel.Count) {
				ThumbDibImage image = activeImagePanel.MultiImagePanel[centerImage];
				Point pos = image.Offset;
				Size size = image.Size;
				int x = size.Width / 2 + pos.X;
				int y = size.Height / 2 + pos.Y;
				posOnImage = activeImagePanel.PointToOrgImage(new Point(x, y));
			}
			if (!this.buttonZoomPixel.Checked)
			{
				using (this.operating.BeginOperating())
				{
					this.buttonZoomPixel.Checked = true;
					this.UpdateControlEnable();
				}
			}
			this.UpdateMagnification(posOnImage);
		}

		/// <summary>
		/// 現在の表示倍率を設定したオブジェクトにも反映する
		/// </summary>
		public void UpdateMagnification(Point? _basePointOnImage = null, Point? _basePointOnScreen = null, bool _imageLayoutChanged = false)
		{
			// Zoom操作によって拡大/縮小される際、間引き表示処理を行う画像の境界でTextureBrushが一瞬表示されることがあるが、
			// 境界で再描画されているわけでなく、前のTextureBrushを全画像にタイル上に貼り付けた状態で
			// その位置が全画像にあたかも画像を描画したように見えてしまっているため
			// （再描画を行うと、また別の場所に一瞬TextureBrushが表示されてしまう。bug 36590）

			Point posOnImage;
			// Without a base image point, the view centre is held.
			if (_basePointOnImage != null) {
				posOnImage = (Point)_basePointOnImage;
			}
			else {
				posOnImage = this.ActiveImagePanel.CenterPosOnImage;
			}

			double mag = 1.0;

			// 表示倍率を取得
			if (this.buttonZoomPixel.Checked) {
				mag = 1.0;
			}
			else if (this.buttonZoomFit.Checked) {
				if (this.multiImageStandard?.MultiImagePanel.Visible == false) {
					this.multiImageStandard.MultiImagePanel.UpdateFrame(); // 非表示中はClientSizeがクライアントサイズしてくれていないので更新する
				}
				mag = this.GetFitMagnification();
			}
			else if (this.buttonZoomPercent.Checked) {
				if (this.multiImageStandard?.MultiImagePanel.Visible == false) {
					this.multiImageStandard.MultiImagePanel.UpdateFrame(); // 非表示中はClientSizeがクライアントサイズしてくれていないので更新する
				}
				mag = this.GetMagnificationByTrackbar();
			}

			// 画像作成サイズの変更
			PanelCtrl newImagePanel = this.GetSuitableImagePanel(mag);
			// The new panel is shown before the old one is hidden, so from here on
			// ActiveImagePanel returns the new panel.
			if (this.ActiveImagePanel != newImagePanel) {
				PanelCtrl oldImagePanel = this.ActiveImagePanel;

				// 表示するイメージパネルの切り替え
				// Showした時に必ずResizeが発生するわけでもなく、自動的にSizeが更新されるわけでもないので Visible=trueで間に挟んでいるだけ
				newImagePanel.MultiImagePanel.Visible = true;
				oldImagePanel.MultiImagePanel.Visible = false;
			}

			Point posOnScreen;
			if (_basePointOnScreen != null) {
				posOnScreen = (Point)_basePointOnScreen;
			}
			else {
				// イメージパネルの表示領域の中央の位置
				MultiImagePanel multiImagePanel = this.ActiveImagePanel.MultiImagePanel;
				Point posOnClient = new Point(multiImagePanel.Width / 2, multiImagePanel.Height / 2);
				posOnScreen = multiImagePanel.PointToScreen(posOnClient);
			}

			// 倍率をイメージパネルに設定、スクロール調整
			newImagePanel.SetMagnification(mag, posOnImage, posOnScreen);

			if (this.multiImageStandard?.MultiImagePanel.Visible == false) {
				this.multiImageStandard.MultiImagePanel.Zoom = mag / this.multiImageStandard.ResizeScale; // GetFitMagnification()の対応と、PanelCtrl.GetFitMagnification()に画像表示倍率のため割ってしまうことへの対応
			}

			// MultiImagePanelのAutoZoomプロパティをtrueにした時にZoomプロパティを上書きしてしまうため、最後に行う
			if (this.InputControlIsFit)
			{
				// Auto zoom is turned back on only when the inputs mean fit.
				newImagePanel.MultiImagePanel.SetAutoZoom(true, _imageLayoutChanged);
			}
		}

		// スケールトラックバーの値から倍率に変換
		private double GetMagnificationByTrackbar()
		{
			// Maps the track value linearly. When fit is below 1.0, the lower half spans fit to
			// 1.0 and the upper half spans 1.0 to MagnificationMax. For example, with Maximum 100
			// and fit 0.5, value 25 gives 0.75 and value 75 gives 1 + 25*3/50 = 2.5. Otherwise the
			// whole range spans fit to MagnificationMax.
			int value = this.trackMultiImageScale.Value;

			// 境目の値を取得
			double mag = this.GetFitMagnification();

			if (mag < 1.0)
			{
				int maxValue = this.trackMultiImageScale.Maximum / 2;
				if (value < maxValue)
				{
					double range = 1.0 - mag;
					return (double)value * range / maxValue + mag;
				}
				else
				{
					double range = MultiImagePanelZoomController.MagnificationMax - 1.0;
					return (double)(value - maxValue) * range / maxValue + 1.0;
				}
			}
			else
			{
				int maxValue = this.trackMultiImageScale.Maximum;
				double range = MultiImagePanelZoomController.MagnificationMax - mag;
				return (double)value * range / maxValue + mag;
			}
		}

		// 指定倍率からスケールトラックバーの値に変換
		private int CalculateTrackbarValue(double mag)
		{
			// Inverse of GetMagnificationByTrackbar: with Maximum 100 and fit 0.5, magnification
			// 0.75 gives 25 and 1.0 gives 50.
			if (this.multiImageStandard?.MultiImagePanel.Visible == false) {
				this.multiImageStandard.MultiImagePanel.UpdateFrame(); // 非表示中はClientSizeがクライアントサイズしてくれていないので更新する
			}

			// 境目の値を取得
			double fitMagnification = this.GetFitMagnification();

			double value;
			if (fitMagnification < 1.0)
			{
				int maxValue = this.trackMultiImageScale.Maximum / 2;
				if (mag < 1.0)
				{
					double range = 1.0 - fitMagnification;
					value = (mag - fitMagnification) * maxValue / range;
				}
				else
				{
					double range = MultiImagePanelZoomController.MagnificationMax - 1.0;
					value = (mag - 1.0) * maxValue / range + maxValue;
				}
			}
			else
			{
				int maxValue = this.trackMultiImageScale.Maximum;
				double range = MultiImagePanelZoomController.MagnificationMax - fitMagnification;
				value = (mag - fitMagnification) * maxValue / range;
			}
			// The value is rounded half away from zero but not clamped, so a magnification below
			// fit or above MagnificationMax falls outside the track range; the wheel handler uses
			// this to detect the limits.
			return (int)Math.Round(value, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// 画面にフィットさせた時の倍率
		/// </summary>
		private double GetFitMagnification()
		{
			// Fit is measured on the standard panel when one exists, otherwise on the thumbnail
			// panel.
			return (this.multiImageStandard ?? this.multiImageThumbnail).GetFitMagnification();
		}

		// コントロールの有効/無効を更新する
		private void UpdateControlEnable()
		{
			this.trackMultiImageScale.Enabled = this.buttonZoomPercent.Checked;
		}

		/// <summary>
		/// ユーザー操作による現在の表示倍率を設定したオブジェクトにも反映する
		/// </summary>
		private void UpdateMagnificationByUserOperation()
		{
			// 画像表示位置をユーザー操作中に維持するため
			Point? posOnImage = null;

			// fit以外ならば、中央の位置を計算して未表示画像に合わせて表示・修正を行う
			MapViewPanel multiImage = this.ActiveImagePanel.MultiImagePanel as MapViewPanel;
			// Applies only to a MapViewPanel in auto zoom whose inputs no longer mean fit. The
			// centre of the first selected grid becomes the base point through PointToOrgImage, so
			// grid bounds are treated as panel image coordinates.
			if (multiImage != null && multiImage.AutoZoom && !this.InputControlIsFit)
			{
				MapGrid grid = multiImage?.Grids.Where(g => g.Selected).FirstOrDefault();
				if (grid != null)
				{
					Point posOnScreen = new Point(grid.Bounds.Left + grid.Bounds.Width / 2, grid.Bounds.Top + grid.Bounds.Height / 2);
					posOnImage = this.ActiveImagePanel.PointToOrgImage(posOnScreen);
				}
			}

			if (posOnImage != null)
			{
				this.UpdateMagnification(posOnImage);
			}
			else
			{
				this.UpdateMagnification();
			}
		}

		/// <summary>
		/// With both panels, the thumbnail is chosen while the magnification does not exceed its
		/// ResizeScale: with ResizeScale 0.25, magnification 0.2 picks the thumbnail and 0.5 picks
		/// the standard panel.
		/// </summary>
		PanelCtrl GetSuitableImagePanel(double mag) {
			if (this.multiImageStandard != null && this.multiImageThumbnail != null)
			{
				// 縮小率が大きい時に一時間引き画像を使って描画量を減らす
				if (this.multiImageThumbnail.ResizeScale >= mag)
				{
					return this.multiImageThumbnail;
				}
				else
				{
					return this.multiImageStandard;
				}
			}
			else {
				return this.multiImageStandard ?? this.multiImageThumbnail;
			}
		}

		// メインバーで指定したスケールに合わせてスケールの描き直しを行う
		// 最大最小より大きくなった時のみ
		// トラックバーからの操作時は呼ばれない
		private bool UpdateView()
		{
			// もしPercent選択時のスケールを計算し設定
			if (this.buttonZoomPercent.Checked)
			{
				// スケールを取得
				double mag = this.ActiveImagePanel.ImageMagnification;

				// もし画面にフィットさせた時のスケールが１以下の倍率なら、全体を縮小より拡大になる時
				// 計算方法の変更となるため先に求める
				if (this.multiImageStandard?.MultiImagePanel.Visible == false) {
					this.multiImageStandard.MultiImagePanel.UpdateFrame(); // 非表示中はClientSizeがクライアントサイズしてくれていないので更新する
				}
				// A resize can change the fit magnification, so the track value is recomputed from
				// the current real magnification using the CalculateTrackbarValue mapping.
				double fitMagnification = this.GetFitMagnification();
				double dblValue;
				if (fitMagnification < 1.0)
				{
					// スケール値を取得(最大かつ中央から変更になる)
					int maxValue = this.trackMultiImageScale.Maximum / 2;
					if (mag < 1.0)
					{
						double range = 1.0 - fitMagnification;
						dblValue = (mag - fitMagnification) * maxValue / range;
					}
					else
					{
						double range = MultiImagePanelZoomController.MagnificationMax - 1.0;
						dblValue = (mag - 1.0) * maxValue / range + maxValue;
					}
				}
				else
				{
					// スケール値を取得(最大)
					int maxValue = this.trackMultiImageScale.Maximum;
					double range = MultiImagePanelZoomController.MagnificationMax - fitMagnification;
					dblValue = (mag - fitMagnification) * maxValue / range;
				}
				// The value is clamped, then written inside an operating scope so
				// trackMultiImageThumbScale_ValueChanged does not zoom again.
				int value = (int)Math.Round(dblValue, MidpointRounding.AwayFromZero);
				// スケール値を丸め込み
				value = Math.Min(Math.Max(value,
											 this.trackMultiImageScale.Minimum),
										this.trackMultiImageScale.Maximum);

				// もしスケール値が変わるのならばパレットに設定
				if (this.trackMultiImageScale.Value != value)
				{
					using (this.operating.BeginOperating())
					{
						this.trackMultiImageScale.Value = value;
					}
				}

				// スケール値より小さいならば、
				// もし最大以上または最小以下ならば倍率を修正
				if (mag < fitMagnification || mag > MultiImagePanelZoomController.MagnificationMax)
				{
					// A magnification now outside fit..MagnificationMax is re-applied from the
					// track value; returning true reports that the view was rebuilt.
					this.UpdateMagnification(null, null, true);
					return true;
				}
			}

			// ズーム操作
			double newMag;
			// Even with the magnification in range, a resize can change which panel suits it, and
			// the view is then rebuilt.
			if (this.buttonZoomFit.Checked) {
				if (this.multiImageStandard?.MultiImagePanel.Visible == false) {
					this.multiImageStandard.MultiImagePanel.UpdateFrame(); // 非表示中はClientSizeがクライアントサイズしてくれていないので更新する
				}
				newMag = this.GetFitMagnification();
			}
			else if (this.buttonZoomPixel.Checked) {
				newMag = 1.0;
			}
			else {
				newMag = this.GetMagnificationByTrackbar();
			}
			PanelCtrl newImagePanel = this.GetSuitableImagePanel(newMag);
			if (this.ActiveImagePanel != newImagePanel) {
				this.UpdateMagnification(null, null, true);
				return true;
			}

			return false;
		}

		// ボタンのチェックが変わった時に呼ばれる
		private void buttonZoom_CheckedChanged(object sender, EventArgs e)
		{
			// Unchecking one radio button also raises this event; only the newly checked button is
			// handled.
			if (!((RadioButton)sender).Checked) {
				return;
			}
			if (this.operating) {
				return;
			}
			// A button change ends any wheel sequence, so the next wheel step re-reads the point
			// under the cursor.
			this.mouseWheelPosOnScreen = null;
			this.UpdateControlEnable();
			using (this.operating.BeginOperating())
			{
				this.UpdateMagnificationByUserOperation();
			}
		}

		// スケールバーに変更が加わると、そのスケールを設定するように設定する
		// スケールバーからの操作時はここから呼ばれる
		private void trackMultiImageThumbScale_ValueChanged(object sender, EventArgs e)
		{
			if (this.operating)
			{
				return;
			}
			this.mouseWheelPosOnScreen = null;
			using (this.operating.BeginOperating())
			{
				this.UpdateMagnificationByUserOperation();
			}
		}

		// リサイズイベント発生後のみ呼ばれる
		private void multiImage_SizeChanged(object sender, EventArgs e)
		{
			MultiImagePanel panel = (MultiImagePanel)sender;
			if (!panel.Visible) {
				return;
			}

			// スケール操作
			if (this.multiImageStandard == null) {
				this.UpdateView();
				return;
			}

			MultiImagePanel oppositeSideImagePanel = (panel == this.multiImageStandard.MultiImagePanel) ? this.multiImageThumbnail.MultiImagePanel : this.multiImageStandard.MultiImagePanel;
			// The hidden partner copies the visible panel's bounds; its own SizeChanged returns
			// early because it is hidden.
			if (oppositeSideImagePanel.Bounds != panel.Bounds) {
				oppositeSideImagePanel.Bounds = panel.Bounds;
			}

			Size? newSize = panel.Size; // bug 30496 スクロールバー再表示による Size 変更に対応する
			if (newSize != prevImagePanelSize)
			{
				prevImagePanelSize = panel.Size;
				this.UpdateView();
			}
		}

		/// <summary>
		/// 呼び出し元の画像上でホイールが操作された際に、操作されたイメージパネルから呼ばれる
		/// </summary>
		private void MultiImage_OnImageMouseWheel(object sender, MouseEventArgs e) {
			// A non-negative Delta zooms in; a negative Delta zooms out.
			bool isInner = (e.Delta >= 0);
			int minValue = this.trackMultiImageScale.Minimum;
			int maxValue = this.trackMultiImageScale.Maximum;

			// 表示しているパネルのホイール操作前の表示倍率でスケール値を取得
			int value;
			// Current track position: 1.0 mapped in pixel mode, Minimum in fit mode, and the
			// active panel's real magnification in percent mode. The result can lie outside
			// Minimum..Maximum.
			if (this.buttonZoomPixel.Checked) {
				value = this.CalculateTrackbarValue(1.0);
			}
			else if (this.buttonZoomFit.Checked) {
				value = this.trackMultiImageScale.Minimum;
			}
			else {
				double mag = this.ActiveImagePanel.ImageMagnification;
				value = this.CalculateTrackbarValue(mag);
			}

			// もしスケール値が最大最小以上の時はズームできないため、処理なし
			if ((value < minValue && isInner == false) ||
				(value > maxValue && isInner != false))
			{
				return;
			}

			// スケールを取得
			int newValue;
			// Out of range but moving inward: the first step snaps to the nearest end.
			if (value < minValue) {
				newValue = minValue;
			}
			else if (value > maxValue) {
				newValue = maxValue;
			}
			else {
				// Each 120 of Delta moves by SmallChange: with SmallChange 5, Delta 120 gives +5
				// and Delta -240 gives -10. Integer division drops partial notches, so Delta 60
				// with SmallChange 1 gives 0.
				int step = this.trackMultiImageScale.SmallChange * e.Delta / 120;
				newValue = value + step;
				// スケール値を丸め込み
				newValue = Math.Min(newValue, maxValue);
				newValue = Math.Max(newValue, minValue);
			}

			// Both control changes happen in one operating scope, so neither handler zooms, and
			// the zoom is applied once below.
			using (this.operating.BeginOperating())
			{
				// もし表示設定がパーセンテージでないならばパーセンテージを選択
				if (this.buttonZoomPercent.Checked == false)
				{
					this.buttonZoomPercent.Checked = true;
					this.UpdateControlEnable();
				}

				// スケールトラックバーに値を設定
				this.trackMultiImageScale.Value = newValue;
			}

			// マウスホイールの表示倍率操作は恒常的に連続で行われる操作のため挙動が悪くなるため、
			// 前回操作時の位置から移動していない場合 マウス位置の画素位置が維持されるよう倍率操作を行う
			PanelCtrl operatedImagePanelCtrl = (PanelCtrl)sender;
			MultiImagePanel operatedImagePanel = operatedImagePanelCtrl.MultiImagePanel;
			var wheelPosOnScreen = e.Location;
			var pos = operatedImagePanel.PointToScreen(wheelPosOnScreen);
			// Only the first step of a sequence reads the image point under the cursor; later
			// steps reuse it so that the same point stays under the cursor.
			if (this.mouseWheelPosOnScreen == null) // 初回マウス操作時はマウス位置の画素位置を保存、保存後各操作中固定
			{
				Point posOnImage = operatedImagePanel.ScreenPosToImagePos(wheelPosOnScreen);
				this.mouseWheelPosOnImage = operatedImagePanelCtrl.PointToOrgImage(posOnImage);
			}
			this.UpdateMagnification(this.mouseWheelPosOnImage, pos);

			// 表示パネルを切り替えた既存マウスカーソルが画素がズレないように調整
			operatedImagePanelCtrl = this.ActiveImagePanel;
			operatedImagePanel = operatedImagePanelCtrl.MultiImagePanel;
			Point newWheelPosOnClient = operatedImagePanel.PointToClient(pos);
			Point newWheelPosOnImage = operatedImagePanel.ScreenPosToImagePos(newWheelPosOnClient);
			// If a panel switch left a different original point under the cursor, the cursor is
			// moved onto the remembered point, with bMousePosAdjust set first.
			if (operatedImagePanelCtrl.PointToOrgImage(newWheelPosOnImage) != this.mouseWheelPosOnImage) {
				Point resizePosOnImage = operatedImagePanelCtrl.PointToResizeImage(this.mouseWheelPosOnImage);
				Point newPosOnClient = operatedImagePanel.ImagePosToScreenPos(resizePosOnImage);
				Point newWheelPosOnScreen = operatedImagePanel.PointToScreen(newPosOnClient);
				if (Cursor.Position != newWheelPosOnScreen) {
					this.bMousePosAdjust = true;
					Cursor.Position = newWheelPosOnScreen;
				}
			}
			this.mouseWheelPosOnScreen = Cursor.Position;
		}

		/// <summary>
		/// マウスホイールで倍率変更操作中とみなす操作を抽出する
		/// </summary>
		private void multiImage_MouseMove(object sender, MouseEventArgs e) {
			// The first MouseMove after a controller cursor move is swallowed; any later move away
			// from the recorded position ends the wheel sequence.
			if (this.bMousePosAdjust) { // 倍率調整でマウスを移動させた操作はみなさない
				this.bMousePosAdjust = false;
				return;
			}
			if (this.mouseWheelPosOnScreen != null && (Point)this.mouseWheelPosOnScreen != ((Control)sender).PointToScreen(e.Location)) { // マウスカーソルが移動していない操作のみ対象
				this.mouseWheelPosOnScreen = null;
			}
		}

		/// <summary>
		/// マウスホイールで倍率変更操作中とみなす操作を抽出する
		/// </summary>
		private void multiImage_MouseLeave(object sender, EventArgs e) {
			// 表示倍率操作でマウスカーソルを移動したケース、手動でマウスカーソルを移動したケースのみ対象
			if (this.mouseWheelPosOnScreen != null && (Point)this.mouseWheelPosOnScreen != Cursor.Position) {
				// Leaving with the cursor away from the recorded position ends the wheel sequence.
				this.mouseWheelPosOnScreen = null;
			}
		}

		/// <summary>
		/// マウスホイールで倍率変更操作中とみなす操作を抽出する
		/// </summary>
		private void multiImage_MouseEnter(object sender, EventArgs e) {
			// 表示倍率操作でマウスカーソルを移動したケース、手動でマウスカーソルを移動したケースのみ対象
			if (this.mouseWheelPosOnScreen != null && (Point)this.mouseWheelPosOnScreen != Cursor.Position) {
				this.mouseWheelPosOnScreen = null;
			}
		}
	}
}
