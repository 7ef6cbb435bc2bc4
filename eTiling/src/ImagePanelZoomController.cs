/*
 * Keeps an ImagePanel's zoom in step with three radio buttons (actual size, fit, percent) and a
 * trackbar, and zooms by mouse wheel around the cursor. Button, trackbar and wheel events all lead
 * to UpdateMagnification. It picks the magnification from the checked mode and passes it to
 * SetMagnification, together with an image point and the screen point that image point should stay
 * under. The trackbar scale is not fixed: GetTrackbarRange derives it from the current fit
 * magnification, and GetMagnificationByTrackbar and CalculateTrackbarValue convert between
 * positions and magnifications over that range. An OperatingFlag guard is held while the
 * controller itself changes a button or the trackbar, so the change events this raises return
 * early instead of zooming again. Wheel zooms keep one image point as an anchor until the cursor
 * moves, so repeated notches zoom about the same spot.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MiraTo.Imaging;

namespace eTiling
{
    /// <summary>
    /// MiraTo.Imaging.ImagePanelの表示倍率を制御するクラス
    /// </summary>
    internal class ImagePanelZoomController : IDisposable
    {
        private ImagePanel imagePanel = null;
        private RadioButton buttonZoomPixel = null;
        private RadioButton buttonZoomFit = null;
        private RadioButton buttonZoomPercent = null;
        private TrackBar trackImageScale = null;

        /// <summary>
        /// Created only when the constructor gets no ImageZoomControl, so the buttons and trackbar
        /// always exist; Dispose releases only this one.
        /// </summary>
        private ImageZoomControl dummyImageZoomControl = null;
        /// <summary>
        /// Reentrancy guard shared by the handlers; while it is set, CheckedChanged and
        /// ValueChanged return at once.
        /// </summary>
        private OperatingFlag operating = new OperatingFlag();

        /// <summary>
        /// Screen position of the cursor after the last wheel zoom. Null means there is no anchor,
        /// so the next wheel notch takes a fresh image point under the cursor. Button and trackbar
        /// changes and real cursor moves clear it.
        /// </summary>
        private Point? mouseWheelPosOnScreen = null;
        /// <summary>
        /// Image point kept under the cursor over a run of wheel notches; it is only refreshed
        /// while mouseWheelPosOnScreen is null.
        /// </summary>
        private Point mouseWheelPosOnImage;
        /// <summary>
        /// Set just before the wheel handler moves the cursor itself, so the MouseMove that follows
        /// is swallowed and does not clear the anchor.
        /// </summary>
        private bool bMousePosAdjust = false;

        /// <summary>
        /// Last size handled by imagePanel_SizeChanged; it is null at start, so the first event
        /// always passes.
        /// </summary>
        private Size? prevImagePanelSize = null;


        /// <summary>
        /// インスタンスを初期化する
        /// </summary>
        /// <param name="_imagePanel">操作対象のイメージパネル</param>
        /// <param name="_imageZoomControl">制御可能なコントロール</param>
        public ImagePanelZoomController(ImagePanel _imagePanel, ImageZoomControl _imageZoomControl = null)
        {
            this.imagePanel = _imagePanel;

            this.imagePanel.AutoScroll = false;
            this.imagePanel.OnImageMouseWheel += this.ImagePanel_OnImageMouseWheel;

            // Without a control from the caller, a private one supplies the buttons and trackbar,
            // so the rest of the class uses them without null checks.
            if (_imageZoomControl == null)
            {
                this.dummyImageZoomControl = new ImageZoomControl();
                _imageZoomControl = this.dummyImageZoomControl;
            }
            this.buttonZoomPixel = _imageZoomControl.ButtonZoomPixel;
            this.buttonZoomFit = _imageZoomControl.ButtonZoomFit;
            this.buttonZoomPercent = _imageZoomControl.ButtonZoomPercent;
            this.trackImageScale = _imageZoomControl.TrackSize;

            // All three buttons share one handler, which ignores the event raised for a button
            // being unchecked.
            this.buttonZoomPixel.CheckedChanged += new System.EventHandler(buttonZoom_CheckedChanged);
            this.buttonZoomFit.CheckedChanged += new System.EventHandler(buttonZoom_CheckedChanged);
            this.buttonZoomPercent.CheckedChanged += new System.EventHandler(buttonZoom_CheckedChanged);
            this.trackImageScale.ValueChanged += new System.EventHandler(trackImageThumbScale_ValueChanged);

            _imagePanel.SizeChanged += new EventHandler(imagePanel_SizeChanged);
            _imagePanel.MouseMove += new MouseEventHandler(imagePanel_MouseMove);
            _imagePanel.MouseEnter += new EventHandler(imagePanel_MouseEnter);
            _imagePanel.MouseLeave += new EventHandler(imagePanel_MouseLeave);

            // Makes the trackbar usable only if percent mode is already checked.
            this.UpdateControlEnable();
        }

        /// <summary>
        /// リソース管理解放
        /// </summary>
        public void Dispose()
        {
            (this.dummyImageZoomControl as IDisposable)?.Dispose();
            // Clearing the field makes a second Dispose do nothing; controls passed to the
            // constructor are not disposed here.
            this.dummyImageZoomControl = null;
        }

        /// <summary>
        /// 原寸表示になっているか
        /// </summary>
        public bool IsZoomPixel
        {
            get { return this.buttonZoomPixel.Checked; }
        }

        /// <summary>
        /// フィットモードになっているか
        /// </summary>
        public bool IsZoomFit
        {
            get { return this.buttonZoomFit.Checked; }
        }

        /// <summary>
        /// パーセント指定になっているか
        /// </summary>
        public bool IsZoomPercent
        {
            get { return this.buttonZoomPercent.Checked; }
        }

        /// <summary>
        /// True when the inputs express the fit magnification: either fit mode, or percent mode
        /// with the trackbar at the position whose magnification equals the fit value. Only the
        /// range ends and the midpoint are compared; any other position returns false.
        /// </summary>
        private bool InputControlIsFit
        {
            get
            {
                if (this.buttonZoomFit.Checked)
                {
                    return true;
                }
                else if (this.buttonZoomPercent.Checked)
                {
                    double magFit = this.GetFitMagnification();
                    double min, max, mid;
                    this.GetTrackbarRange(out min, out max, out mid);
                    // When fit is below 1, GetTrackbarRange makes the fit value the minimum, so
                    // the test is whether the trackbar sits at Minimum; when fit is 4 or more it
                    // is the maximum.
                    if (magFit == min)
                    {
                        return this.trackImageScale.Value == this.trackImageScale.Minimum;
                    }
                    else if (magFit == max)
                    {
                        return this.trackImageScale.Value == this.trackImageScale.Maximum;
                    }
                    else if (!double.IsNaN(mid) && magFit == mid)
                    {
                        return this.trackImageScale.Value == (this.trackImageScale.Maximum - this.trackImageScale.Minimum) / 2;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// フィットモードにする
        /// </summary>
        public void ZoomFit()
        {
            // Checking the button under the guard keeps its CheckedChanged handler from zooming a
            // second time. The magnification is then updated even if fit was already on, so the
            // zoom is re-fitted to the current panel and image.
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
        /// 原寸に表示率を変更する
        /// </summary>
        private void ZoomPixel()
        {
            // Null makes the zoom center on the image point at the middle of the panel; this local
            // hides the field of the same name.
            Point? mouseWheelPosOnImage = null;

            if (!this.buttonZoomPixel.Checked)
            {
                using (this.operating.BeginOperating())
                {
                    this.buttonZoomPixel.Checked = true;
                    this.UpdateControlEnable();
                }
            }
            this.UpdateMagnification(mouseWheelPosOnImage);
        }

        /// <summary>
        /// 表示率を更新する
        /// </summary>
        /// <param name="_basePointOnImage">ズームの中心となる、イメージ座標系上の点。nullの場合はパネル表示領域の中央を仮定する。</param>
        /// <param name="_basePointOnScreen">ズームの中心となる、スクリーン座標系上の点。nullの場合は_basePointOnImageの位置が動かない前提でカーソル位置を計算する。</param>
        /// <param name="_imageLayoutChanged">回転、反転、表示内容切り替えなどで_basePointOnImageをPointToClientした座標の位置に原画像の描かれる位置が移動するか</param>
        private void UpdateMagnification(Point? _basePointOnImage = null, Point? _basePointOnScreen = null, bool _imageLayoutChanged = false)
        {
            Point basePointOnImage; // 基準座標（画像座標系）
            if (_basePointOnImage.HasValue)
            {
                basePointOnImage = _basePointOnImage.Value;
            }
            else
            {
                // Without a given point, the image point now shown at the panel center is used, so
                // the view zooms about its middle.
                int basePointOnClientX = this.imagePanel.Width / 2;
                int basePointOnClientY = this.imagePanel.Height / 2;
                basePointOnImage = this.imagePanel.ScreenToModel(basePointOnClientX, basePointOnClientY);
            }

            double mag = 1.0d; // 新しい表示率
            // The checked mode picks the magnification; if no button is checked it stays 1.0.
            if (this.buttonZoomPixel.Checked)
            {
                mag = 1.0d;
            }
            else if (this.buttonZoomFit.Checked)
            {
                mag = this.GetFitMagnification();
            }
            else if (this.buttonZoomPercent.Checked)
            {
                mag = this.GetMagnificationByTrackbar();
            }

            Point basePointOnScreen; // 基準座標（スクリーン座標系）
            if (_basePointOnScreen.HasValue)
            {
                basePointOnScreen = _basePointOnScreen.Value;
            }
            else
            {
                Point centerPointOnPanel = new Point(this.imagePanel.Width / 2, this.imagePanel.Height / 2);
                // Without a screen point, the anchor goes back under the panel center, in screen
                // coordinates.
                basePointOnScreen = this.imagePanel.PointToScreen(centerPointOnPanel);
            }
            this.SetMagnification(mag, basePointOnImage, basePointOnScreen);

            // トラックバーを使っていない時に、トラックバーの範囲内で値を更新しておく
            if (this.InputControlIsFit)
            {
                // 拡大率が更新されてもトラックバーの値は更新されないことがあるので、それに対策
                this.imagePanel.AutoZoom = 1;
            }
        }

        /// <summary>
        /// パネルにフィットする表示率を取得する
        /// </summary>
        /// <returns>パネルにフィットする表示率</returns>
        private double GetFitMagnification()
        {
            // With no image (DIB is zero) there is nothing to fit, so 1.0 is returned.
            if (this.imagePanel.DIB == IntPtr.Zero)
            {
                return 1.0d;
            }

            Size imageSize = this.imagePanel.ImageSize;
            Size panelSize = this.imagePanel.Size;
            // The smaller of the two ratios keeps the whole image visible; e.g. an 800x600 panel
            // and a 1600x900 image give min(0.5, 0.667) = 0.5.
            return Math.Min((double)panelSize.Width / imageSize.Width, (double)panelSize.Height / imageSize.Height);
        }

        /// <summary>
        /// 表示率を設定する
        /// </summary>
        /// <param name="_magnification">設定する表示率</param>
        /// <param name="_basePointOnImage">ズームの中心となる、イメージ座標系上の点</param>
        /// <param name="_basePointOnScreen">ズームの中心となる、スクリーン座標系上の点</param>
        private void SetMagnification(double _magnification, Point _basePointOnImage, Point _basePointOnScreen)
        {
            // 常に自動ズームがかからないモードに設定する
            this.imagePanel.PointToClient(_basePointOnScreen);

            // Set FlgAutoZoom to OFF.
            this.imagePanel.AutoZoom = 0;

            Point p = imagePanel.PointToClient(_basePointOnScreen);

            // Hold Magnification value.
            this.imagePanel.SetZoom(_magnification, false);

            // Refresh ImagePanel.
            this.imagePanel.Update();

            // 画像が見切れてスクロールバーが出たときなどに、
            // ImagePanel上のずれが起きないように補正する
            Rectangle rect = this.imagePanel.ClientRectangle;
            // Only the right and bottom edges are clamped. For example, a point at X=799 in a
            // panel whose client width shrinks to 783 when a vertical scrollbar appears becomes
            // X=782, the last visible column.
            Point fixedPoint = p;
            if (p.X >= rect.Right)
            {
                fixedPoint.X = rect.Right - 1;
            }
            if (p.Y >= rect.Bottom)
            {
                fixedPoint.Y = rect.Bottom - 1;
            }
            if (fixedPoint != p)
            {
                p = fixedPoint;
            }

            // Scrolls so the given image point lands at the possibly clamped client point.
            this.imagePanel.ScrollToScreenPoint(_basePointOnImage, p);
        }

        /// <summary>
        /// トラックバーから表示率を算出する…追加時の変更トラックバー番号、範囲に応じて変更必要
        /// </summary>
        /// <returns>算出した表示率</returns>
        private double GetMagnificationByTrackbar()
        {
            int v = this.trackImageScale.Value;
            double mindouble, maxdouble, middle;
            this.GetTrackbarRange(out mindouble, out maxdouble,out middle);

            // Two-segment scale: positions below Maximum / 2 span min..mid linearly and the rest
            // span mid..max, so magnification 1 sits at the middle. E.g. with Maximum 100 and fit
            // 0.5, v=25 gives 25*0.5/50+0.5 = 0.75, and v=75 gives 25*3/50+1 = 2.5.
            if (!double.IsNaN(middle)) // 中央に不定な範囲がある場合 (=拡大率が1を含んでいない場合)
            {
                int mid = this.trackImageScale.Maximum / 2;
                if ( v < mid ) // 小さい表示率
                {
                    double rateA = middle - mindouble; // 小さい目盛りの表示率の幅
                    return v * rateA / mid + mindouble;
                }
                else // 大きい表示率
                {
                    double rateB = maxdouble - middle; // 大きい目盛りの表示率の幅
                    return (v - mid) * rateB / mid + middle;
                }
            }
            else
            {
                // Single linear scale from min to max; e.g. with Maximum 100 and fit 2 (range
                // 1..4), v=50 gives 50*3/100+1 = 2.5.
                int width = this.trackImageScale.Maximum; // 目盛りの数
                double rate = maxdouble - mindouble; // 表示可能な範囲のdouble値
                return v * rate / width + mindouble;
            }
        }

        /// <summary>
        /// トラックバーの値を算出する
        /// </summary>
        /// <param name="mag">表示倍率</param>
        /// <returns>算出したトラックバーの整数値</returns>
        private int CalculateTrackbarValue(double mag)
        {
            double min, max, mid;
            this.GetTrackbarRange(out min, out max, out mid);

            double value;
            // Inverse of GetMagnificationByTrackbar with the same split. E.g. with Maximum 100 and
            // fit 0.5, mag 0.75 gives 0.25*50/0.5 = 25, and mag 2.5 gives 1.5*50/3+50 = 75.
            if (!double.IsNaN(mid)) // 中央に不定な範囲がある場合 (=拡大率が1を含んでいない場合)
            {
                int width = this.trackImageScale.Maximum / 2;
                if (mag < mid)
                {
                    double rate = mid - min;
                    value = (mag - min) * width / rate;
                }
                else
                {
                    double rate = max - mid;
                    value = (mag - mid) * width / rate + width;
                }
            }
            else
            {
                int width = this.trackImageScale.Maximum;
                double rate = max - min;
                value = (mag - min) * width / rate;
            }
            // Rounding is away from zero, so 12.5 becomes 13 and -12.5 becomes -13. The result is
            // not clamped: a magnification below min gives a negative index, and callers clamp it
            // or treat it as out of range.
            return (int)Math.Round(value, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// コントロールの有効無効を表示率モードに合わせて更新する
        /// </summary>
        private void UpdateControlEnable()
        {
            this.trackImageScale.Enabled = this.buttonZoomPercent.Checked;
        }

        /// <summary>
        /// 状態に合わせて表示を更新する
        /// </summary>
        /// <remarks>
        /// ・拡大時にimagePanelから図形がはみ出ている場合に、トラックバーの範囲を外れてしまう問題
        /// </remarks>
        private bool UpdateView()
        {
            // Without an image there is nothing to sync.
            if (this.imagePanel.DIB == IntPtr.Zero)
            {
                return false;
            }
            // Only percent mode has a trackbar position to keep in step with the real zoom.
            if (this.buttonZoomPercent.Checked)
            {
                // 現在の表示率からトラックバーのインデックスを計算して設定する
                double mag = this.imagePanel.Zoom;
                int index = this.CalculateTrackbarValue(mag);
                index = Math.Min(Math.Max(index, this.trackImageScale.Minimum), this.trackImageScale.Maximum);
                // Setting the value under the guard keeps ValueChanged from re-zooming to the
                // rounded trackbar position.
                if (this.trackImageScale.Value != index)
                {
                    using (this.operating.BeginOperating())
                    {
                        this.trackImageScale.Value = index;
                    }
                }

                // 表示率の前提が崩れた場合は表示率を補正する
                double min, max, mid;
                this.GetTrackbarRange(out min, out max, out mid);
                // A size change moves the fit value and so the range. E.g. a zoom of 0.5 with the
                // fit rising to 0.6 falls below min; its index (0.5-0.6)*50/0.4 = -12.5 rounds to
                // -13 and clamps to 0, and UpdateMagnification then reads 0.6 from the trackbar.
                if (mag < min || max < mag)
                {
                    this.UpdateMagnification(null, null, true);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// トラックバーのレンジ（表示率の許容範囲）を取得する
        /// </summary>
        /// <param name="min">最小表示率</param>
        /// <param name="max">最大表示率</param>
        /// <param name="mid">表示率1、または、fitで決まる表示比率。間に表示できない表示率が存在する場合はdouble.NaN</param>
        private void GetTrackbarRange(out double min, out double max, out double mid)
        {
            // Fit below 1 gives the range fit..4 with 1 as a fixed midpoint. Fit of 1 or more
            // gives 1..max(fit, 4) with no midpoint (NaN). E.g. fit 0.25 gives 0.25/4/1, and fit 6
            // gives 1/6/NaN.
            double fitRatio = this.GetFitMagnification();
            if (fitRatio < 1.0d)
            {
                min = fitRatio;
                max = 4.0d;
                mid = 1.0d;
            }
            else
            {
                min = 1.0d;
                max = Math.Max(fitRatio, 4.0d);
                mid = double.NaN;
            }
        }

        /// <summary>
        /// 表示率コントロールでチェックが付いた時に表示率を更新する
        /// </summary>
        private void buttonZoom_CheckedChanged(object sender, EventArgs e)
        {
            // When checking one button clears another, both raise CheckedChanged; only the newly
            // checked one is acted on.
            if (!((RadioButton)sender).Checked)
            {
                return;
            }
            if (this.operating) // 自分が変更中の場合は何もしない
            {
                return;
            }

            // A mode picked by hand ends any wheel anchor, so the zoom centers on the panel
            // middle.
            this.mouseWheelPosOnScreen = null;
            this.UpdateControlEnable();

            // Guarded so that change events raised while zooming do not start another update.
            using (this.operating.BeginOperating())
            {
                this.UpdateMagnification();
            }
        }

        /// <summary>
        /// 表示率コントロールで値が変更された時に表示率を更新する
        /// </summary>
        private void trackImageThumbScale_ValueChanged(object sender, EventArgs e)
        {
            if (this.operating) // 自分が変更中の場合は何もしない
            {
                return;
            }

            // A trackbar change also drops the wheel anchor and zooms about the panel center.
            this.mouseWheelPosOnScreen = null;
            using (this.operating.BeginOperating())
            {
                this.UpdateMagnification();
            }
        }

        #region イベントハンドラ(for サイズ変更)

        /// <summary>
        /// imagePanelのサイズが変更された時の状態更新
        /// </summary>
        /// <remarks>
        /// ・ダイアログ表示時に、UC_frmImage_Closedを呼ばないと、フィットモードが正しく働かない
        /// </remarks>
        private void imagePanel_SizeChanged(object sender, EventArgs e)
        {
            // Repeated events with an unchanged size are skipped.
            if (this.prevImagePanelSize != this.imagePanel.Size)
            {
                this.prevImagePanelSize = this.imagePanel.Size;
                this.UpdateView();
            }
        }

        #endregion

        #region イベントハンドラ(for マウスホイール)

        /// <summary>
        /// ImagePanelにおけるマウスホイールをハンドルする
        /// </summary>
        private void ImagePanel_OnImageMouseWheel(object sender, MouseEventArgs e)
        {
            // 表示率の最大値、最小値
            int indexMin = this.trackImageScale.Minimum;
            int indexMax = this.trackImageScale.Maximum;

            // A Delta of zero counts as turning up.
            bool isTurnUp = (e.Delta >= 0); // 上に回したか

            // 現在の表示率を確認しておく
            int indexCurrent;
            // The current mode is turned into a trackbar index, so all modes step on one scale; in
            // actual-size mode this is the index of magnification 1.
            if (this.buttonZoomPixel.Checked)
            {
                indexCurrent = this.CalculateTrackbarValue(1.0d);
            }
            else if (this.buttonZoomFit.Checked)
            {
                double min, max, mid;
                this.GetTrackbarRange(out min, out max, out mid);

                double fitRatio = this.GetFitMagnification();
                // The fit value is a range end when GetTrackbarRange built the range from it;
                // those cases map straight to the matching end index.
                if (fitRatio == min)
                {
                    indexCurrent = indexMin;
                }
                else if (fitRatio == max)
                {
                    indexCurrent = indexMax;
                }
                else if (fitRatio == mid) // (in case: min < mid < max)
                {
                    indexCurrent = (indexMax - indexMin) / 2;
                }
                else // (in case: fitRatio < min < mid < max)
                {
                    // Any other fit value is converted like an ordinary magnification.
                    indexCurrent = this.CalculateTrackbarValue(fitRatio);
                }
            }
            else
            {
                // Percent mode uses the panel's real zoom, which after a resize can lie outside
                // the trackbar range.
                double mag = this.imagePanel.Zoom;
                indexCurrent = this.CalculateTrackbarValue(mag);
            }

            // 表示率の最大/最小を超えて拡大/縮小する場合は、処理を抜ける
            if ((indexCurrent < indexMin && !isTurnUp) || (indexCurrent > indexMax && isTurnUp == true))
            {
                return;
            }

            // 次の表示率を算出する
            int indexNext;
            if (indexCurrent < indexMin)
            {
                indexNext = indexMin;
            }
            else if (indexCurrent > indexMax)
            {
                indexNext = indexMax;
            }
            else
            {
                // One standard notch (Delta 120) moves SmallChange positions; e.g. SmallChange 5
                // with Delta -240 gives -10. Integer division drops partial notches, so Delta 60
                // with SmallChange 1 adds 0. The sum is then clamped to the range.
                int addIndex = trackImageScale.SmallChange * e.Delta / 120;
                indexNext = indexCurrent + addIndex;
                indexNext = Math.Min(indexNext, indexMax);
                indexNext = Math.Max(indexNext, indexMin);
            }
            // The mode switch and the new value are both made under the guard, so their events do
            // not zoom about the panel center; the zoom about the cursor follows below.
            using (this.operating.BeginOperating())
            {
                if (!this.buttonZoomPercent.Checked)
                {
                    this.buttonZoomPercent.Checked = true;
                    this.UpdateControlEnable();
                }
                this.trackImageScale.Value = indexNext;
            }

            // カーソルを固定してズームする場合の基準座標
            Point mouseWheelPosOnScreen1 = e.Location;
            // e.Location is in panel client coordinates; its screen form is where the anchor must
            // stay.
            Point mouseWheelPosOnScreen2 = this.imagePanel.PointToScreen(mouseWheelPosOnScreen1);
            // Only the first notch of a run reads the image point under the cursor; later notches
            // reuse it, so rounding cannot make the view drift.
            if (!this.mouseWheelPosOnScreen.HasValue)
            {
                this.mouseWheelPosOnImage = this.imagePanel.ScreenToModel(mouseWheelPosOnScreen1);
            }
            this.UpdateMagnification(this.mouseWheelPosOnImage, mouseWheelPosOnScreen2);

            // カーソル位置を補正する
            Point mouseWheelPosAtClient2 = this.imagePanel.PointToClient(mouseWheelPosOnScreen2); // imagePanel上でのカーソルの位置
            // If scrolling could not put the anchor under the cursor, for instance near an image
            // edge, the cursor is moved to where the anchor now appears.
            if (this.imagePanel.ScreenToModel(mouseWheelPosAtClient2) != this.mouseWheelPosOnImage)
            {
                Point mp1 = this.imagePanel.ModelToScreen(this.mouseWheelPosOnImage);
                Point mp2 = this.imagePanel.PointToScreen(mp1);
                if (Cursor.Position != mp2)
                {
                    Point tmp = Cursor.Position;
                    // Makes imagePanel_MouseMove ignore the move caused by setting
                    // Cursor.Position.
                    this.bMousePosAdjust = true;
                    Cursor.Position = mp2;
                }
            }
            // Storing the final cursor position keeps the anchor alive until the cursor goes
            // elsewhere.
            this.mouseWheelPosOnScreen = Cursor.Position;
        }

        /// <summary>
        /// ImagePanelのマウスが移動した時の処理
        /// </summary>
        /// <remarks>
        /// マウスホイールの回転時は、スクロールバーを出さないように
        /// カーソル位置を補正する。
        /// この補正によってMouseMoveが発生するが、今回の処理対象外とする。
        /// </remarks>
        private void imagePanel_MouseMove(object sender, MouseEventArgs e)
        {
            // The first MouseMove after the cursor is moved by code is consumed here and only
            // clears the flag.
            if (this.bMousePosAdjust)
            {
                this.bMousePosAdjust = false;
                return;
            }
            // A move to any screen point other than the one stored after the last wheel zoom ends
            // the anchor run.
            if (this.mouseWheelPosOnScreen != null
            &&  this.mouseWheelPosOnScreen != ((Control)sender).PointToScreen(e.Location))
            {
                this.mouseWheelPosOnScreen = null;
            }
        }

        /// <summary>
        /// ImagePanelにマウスが離れた時の処理
        /// </summary>
        /// <remarks>
        /// マウスホイールの回転時は、スクロールバーを出さないように
        /// カーソル位置を補正する。
        /// この補正によってMouseは出ているが、そのまま具合が悪いので
        /// マウス移動処理と同様に、
        /// マウスホイールの回転を解除する。
        /// </remarks>
        private void imagePanel_MouseLeave(object sender, EventArgs e)
        {
            // Leaving with the cursor away from the stored wheel position also ends the anchor
            // run, as in MouseMove.
            if (this.mouseWheelPosOnScreen != null
            &&  this.mouseWheelPosOnScreen != Cursor.Position)
            {
                this.mouseWheelPosOnScreen = null;
            }
        }

        /// <summary>
        /// ImagePanelにマウスが入った時の処理
        /// </summary>
        /// <remarks>
        /// マウスホイールの回転時は、スクロールバーを出さないように
        /// カーソル位置を補正する。
        /// この補正によってMouseは出ているが、そのまま具合が悪いので
        /// マウス移動処理と同様に、
        /// マウスホイールの回転を解除する。
        /// </remarks>
        private void imagePanel_MouseEnter(object sender, EventArgs e)
        {
            // Entering with the cursor away from the stored wheel position ends the anchor run in
            // the same way.
            if (this.mouseWheelPosOnScreen != null
            &&  this.mouseWheelPosOnScreen != Cursor.Position)
            {
                this.mouseWheelPosOnScreen = null;
            }
        }

        #endregion

        /// <summary>
        /// ValueChangedをハンドルしている時に操作すると無限ループになるので、それらを防ぐためのフラグ
        /// ValueChangedが再帰的に呼ばれる（ValueChangedのハンドリング中にValueChangedを発生させる）と、値が操作中であることが判別できない。
        /// </summary>
        private class OperatingFlag
        {
            /// <summary>
            /// Lets the flag be tested directly, as in if (this.operating).
            /// </summary>
            public static implicit operator bool(OperatingFlag flag) { return flag.Value; }
            public bool Value { get; private set; }

            /// <summary>
            /// 値の変更中である場合は変更中であるとマークすることが出来
            /// Disposeされると解除できる
            /// </summary>
            public AutoResetOperating BeginOperating()
            {
                // Every call returns a token, but only a token taken while the flag is free owns
                // it. Nested tokens do nothing on Dispose, so the flag stays set until the
                // outermost using block ends. E.g. ZoomFit holds a token, setting the button
                // raises CheckedChanged, and that handler sees the flag and returns.
                AutoResetOperating autoResetOperating = new AutoResetOperating(this);
                if (this.objLock == null)
                {
                    this.objLock = autoResetOperating;
                    this.Value = true;
                }
                return autoResetOperating;
            }

            /// <summary>
            /// BeginOperatingの返り値のDisposeから呼ばれる解除処理
            /// </summary>
            public void EndOperating(AutoResetOperating op)
            {
                // Only the owning token clears the flag.
                if (op == this.objLock)
                {
                    this.objLock = null;
                    this.Value = false;
                }
            }

            private AutoResetOperating objLock;
        }

        /// <summary>
        /// BeginOperatingの返り値
        /// インスタンスのDisposeから変更中解除の処理を行う
        /// </summary>
        private class AutoResetOperating : IDisposable
        {
            public AutoResetOperating(OperatingFlag flg) { this.flg = flg; }
            public void Dispose()
            {
                // Clearing flg makes a repeated Dispose have no effect.
                this.flg?.EndOperating(this);
                this.flg = null;
            }

            private OperatingFlag flg;
        }
    }
}
