/*
 * Handles the Z-height side of the stage window: the constructor builds and scales the layout, and
 * plane or curved fits through the user-measured heights in zPositionsByUser write interpolated
 * upper and lower limits for every scan position into lvwZPosition. The fits only rewrite the list
 * view and set zPositionConverted, leaving zPositionsByUser untouched so the undo handler can
 * rebuild the list from it. Confirming with the OK button copies the rows back into
 * scanManager.Positions by matching X and Y, then refreshes the scan list text. A focus test
 * captures and saves one image per slice height of one position, then focus-composites them into a
 * result image.
 */
using eTiling.Microscope;
using eTiling.Resources;
using Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing.Drawing2D;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using System.Reflection;
using System.Linq.Expressions;
using System.Net.Sockets;
using eTiling.FocusComposite;
using eTiling.ProtectCheck;
using eTiling.AutoFocus;
using eTiling.Stage.OperationDevice;
using eTiling.CaptureFileNames;
using eTiling;
using System.Runtime.Serialization.Formatters.Soap;

namespace eTiling.Stage
{
    /// <summary>
    /// ステージメイン画面
    /// </summary>
    public partial class FormStageMain : Form, IMicroscopeListener, IStageControlWindow
    {
        #region private
        /// <summary>
        /// The four arrow images are readonly but are still replaced inside the constructor, which
        /// swaps in scaled copies when ApplicationScale.Magnification is not 1.
        /// </summary>
        readonly Image stageUpImage = Properties.Resources.stage_up;
        readonly Image stageUpStopImage = Properties.Resources.stage_up_stop;
        readonly Image stageDownImage = Properties.Resources.stage_down;
        readonly Image stageDownStopImage = Properties.Resources.stage_down_stop;

        /// <summary>
        /// Zステージの平面・曲面補間で、メモリ上に残しておく高さ情報のリストです
        /// </summary>
        readonly List<StagePositionList> zPositionsByUser = new List<StagePositionList>();

        #region Z Stepの増減単位
        /// <summary>
        /// These three values hold only until the constructor, which copies nudPitch's Increment,
        /// Maximum and Minimum into them.
        /// </summary>
        decimal incrementPitch = decimal.One;
        decimal maxPitch = 99999;
        decimal minPitch = decimal.One;
        #endregion

        #region キャプチャ枚数の増減単位
        int _coordinatesSelectedIndex = -1;

        /// <summary>
        /// キャリブレーション移動量アイテムの選択位置
        /// </summary>
        int _calibrationSelectedIndex = -1;
        #endregion

        CaptureFileNameCreator captureFileNameCreator = new CaptureFileNameCreator(true);

        /// <summary>
        /// JPEG保存の際の画質（0 - 100、デフォルトは98）
        /// </summary>
        int _jpegQuality = 98;
        /// <summary>
        /// カメラからの取得再試行回数
        /// </summary>
        int cameraRetryCount = 5;
        int cameraRetryInterval = 100;

        /// <summary>
        /// フォーカスコンポジット実行管理クラス
        /// </summary>
        VsfFocusComposition focusComposition = new VsfFocusComposition();

        /// <summary>
        /// ステージコントロールパネルの表示状態
        /// </summary>
        bool pnlControlStageVisible = true;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// Builds the window in a fixed order. The panels are stacked and their anchors cleared,
        /// the form and the minimum sizes are scaled, and the split containers are sized from the
        /// scaled widths and heights. Only then are the anchors restored and the operation area
        /// docked again. Controllers, event hooks and the pitch limits are set up afterwards.
        /// </summary>
        public FormStageMain()
        {
            InitializeComponent();

            // Returning here leaves the designer with the bare controls; none of the scaling,
            // layout or device setup below runs at design time.
            if (UIDesignMode.IsDesignMode)
            {
                return;
            }

            // Measured before any scaling, so it reflects the designer layout. It is the live
            // view's height as a share of the main split's usable height (client height minus
            // splitter), multiplied by STAGE_CHECK_WAITE in integer arithmetic. For example, a
            // 300-pixel view in 600 usable pixels gives half of that constant, truncated. It is
            // later handed to DefaultPanelSizeRatio.
            int pnlLiveViewRatio = (pnlLiveView.Height * STAGE_CHECK_WAITE) /
                (splitContainerMain.ClientSize.Height - splitContainerMain.SplitterWidth);

            #region レイアウトの退避
            List<Panel> drawing = new List<Panel>();

            drawing.Add(panelOperation);
            drawing.Add(panelAddPosXY);
            drawing.Add(panelAddPosZ);

            // The three operation panels are placed at the same origin and given the host's full
            // client width, so they overlap in one area.
            drawing.ForEach((p) =>
            {
                p.Location = pnlOperationMain.ClientRectangle.Location;
                p.Width = pnlOperationMain.ClientSize.Width;
            });

            if(!MicroscopeManager.Enabled)
            {
                // 顕微鏡制御機能を無効化
                var designer = new StageControlDesigner(panelOperation);
                designer.InvisibleControl(chkMicroscopeControl);
                designer = new StageControlDesigner(panelAddPosZ);
                designer.InvisibleControl(chkZPitchMicroscope);
            }
            // Anchors are cleared before scaling and restored only after the split containers are
            // sized, so the panels keep their explicit positions and sizes while the form is
            // scaled.
            var controlResetter = new List<ControlAnchorResetter>();
            controlResetter.AddRange(drawing.Select((p) => new ControlAnchorResetter(p)));
            controlResetter.ForEach((a) => a.ResetAnchor());

            // Undocking the operation host lets its main panel be placed directly below the top
            // panel and take the remaining height; Dock is set back to Fill once layout is done.
            pnlOperationControls.Dock = DockStyle.None;
            pnlOperationMain.Top = pnlOperationTop.Bottom;
            pnlOperationMain.Height = pnlOperationControls.Height - pnlOperationMain.Top;
            #endregion

            // コントロール全体のフォント指定を適用
            ApplicationUIControlFont.SetApplicationFont(this);

            // 倍率による自動調整
            ApplicationScale.AutoFormScale(this);
            // The map panel's scaled minimum height feeds Panel2MinSize of the main split below,
            // so scaling has to happen first.
            drawing.ForEach((p) => ApplicationScale.AutoScaleControlMinimumSize(p));
            ApplicationScale.AutoScaleControlMinimumSize(mapViewPanel);

            // パネルの表示順序調整
            operationPanelDefaultWidth = pnlOperationControls.Width;
            // The operation pane's scaled default width becomes the right pane's minimum, and the
            // splitter is placed so that pane starts at exactly that minimum: for a 1000-pixel
            // split with a 4-pixel splitter and a 300-pixel minimum, the distance is 1000 - 4 -
            // 300 = 696.
            splitContainerVert.Panel2MinSize = operationPanelDefaultWidth;
            splitContainerVert.DefaultPanel = FixedPanel.Panel2;
            splitContainerVert.DefaultPanelSize = splitContainerVert.Panel2MinSize;
            splitContainerVert.SplitterDistance = splitContainerVert.Width - splitContainerVert.SplitterWidth - splitContainerVert.Panel2MinSize;

            // The main split keeps the live-view pane (Panel1) fixed on resize, and the map pane
            // below must fit at least the map's minimum height plus panel4.
            splitContainerMain.FixedPanel = FixedPanel.Panel1;
            splitContainerMain.Panel2MinSize = mapViewPanel.MinimumSize.Height + panel4.Height;
            splitContainerMain.DefaultPanel = FixedPanel.Panel1;
            splitContainerMain.DefaultPanelSizeRatio = pnlLiveViewRatio;

            #region レイアウトの復元
            // Anchors are restored and each resetter is disposed only now, after scaling and
            // splitter sizing are finished.
            controlResetter.ForEach((a) =>
            {
                a.RestoreAnchor();
                a.Dispose();
            });
            pnlOperationControls.Dock = DockStyle.Fill;
            #endregion

            _autoFocusUnitOperator = new AutoFocusUnitOperator();

            // マップ表示のズーム・スケールコントローラ初期化
            mapZoomController = new MultiImagePanelZoomController(mapViewPanel,
                buttonZoomPixel, buttonZoomFit, buttonZoomPercent, trackMultiImageScale);
            // Fitted once here and again in the Shown handler below, after the grid has been
            // drawn.
            mapZoomController.ZoomFit();
            mapViewPanel.VisibleFloatingFrame = false;

            Activated += new EventHandler(FormStageMain_Activated);

            // Edits to the one-push length combo box reach the stage through this watcher and
            // ApplyOnepushLength.
            var watcher = new TextChangeWatcher(cmbOnepushLength);
            watcher.TextChanged += onepushLengthWatcher_TextChanged;

            calibManager = new StageCalibrationManager();

            // Runs after the form is first displayed, so the grid and the zoom fit use the
            // on-screen size.
            Shown += (sender, e) =>
            {
                ShowMapGrid();
                mapZoomController.ZoomFit();
            };

            // 初期値の設定
            incrementPitch = nudPitch.Increment;
            // The pitch step and bounds are taken from nudPitch itself, replacing the field
            // defaults.
            maxPitch = nudPitch.Maximum;
            minPitch = nudPitch.Minimum;
            // Lifts the offset input's upper bound to the largest int.
            numericCircleOffset.Maximum = int.MaxValue;

            if (TilingConfig.ApplicationIcon != null) Icon = TilingConfig.ApplicationIcon;
            // アイコン画像を拡大/縮小
            if (ApplicationScale.Magnification != 1)
            {
                stageUpImage = ApplicationScale.ScaleImage(stageUpImage);
                stageUpStopImage = ApplicationScale.ScaleImage(stageUpStopImage);
                stageDownImage = ApplicationScale.ScaleImage(stageDownImage);
                stageDownStopImage = ApplicationScale.ScaleImage(stageDownStopImage);
            }
            // アプリケーション タイトルの設定
            Text = TilingConfig.ApplicationTitle;

            mapViewPanel.AutoScroll = false;
            pnlOperationMain.VScrollBarVisibleChanged += PnlOperationMain_VScrollBarVisibleChanged;
        }

        #endregion

        #region Z-Position

        #region 高さ補間

        /// <summary>
        /// Fits the upper and lower limits as straight-line functions of one coordinate when the
        /// user points lie on a line: X for Horizontal, Y for Vertical. lvwZPosition is then
        /// rebuilt with one row per scan position. Each Up and Low is cast to int, so 1234.7
        /// becomes 1234 and -12.7 becomes -12. Pitch comes from GetZPitch, and zPositionConverted
        /// is set.
        /// </summary>
        private void ApplyZPositionInlinePlaneFunction( StagePositionList[] _positions, StagePositionList.Inline _inline )
        {
            Logging.TraceLog.WriteLine("■■■ 平面補間");

            var belows = new List<Point>();
            var uppers = new List<Point>();

            foreach ( StagePositionList splist in _positions )
            {
                if ( _inline == StagePositionList.Inline.Horizontal )
                {
                    // Horizontal points vary in X, so X is the fit's input and Up or Low its
                    // output; Vertical uses Y in the same way.
                    uppers.Add( new Point( splist.X, splist.Up ));
                    belows.Add( new Point( splist.X, splist.Low ));
                }
                else if( _inline == StagePositionList.Inline.Vertical )
                {
                    uppers.Add( new Point( splist.Y, splist.Up ));
                    belows.Add( new Point( splist.Y, splist.Low ));
                }
                Logging.TraceLog.WriteLine("\t{0}, {1} - {2}, {3}", splist.X, splist.Y, splist.Up, splist.Low);
            }

            InlineFlatApproximate upperTest;
            InlineFlatApproximate lowerTest;

            // Both fits are built before the list is cleared, so an exception from either
            // constructor is logged, the plane failure message is shown and the previous rows stay
            // in place.
            try
            {
                upperTest = new InlineFlatApproximate(uppers.ToArray());
                lowerTest = new InlineFlatApproximate(belows.ToArray());
            }
            catch (Exception ex )
            {
                TraceLog.WriteExceptionInfo( ex );
                ETMessageBox.Show(MessageResource.ZPositionPlaneFailed);
                return;
            }

            // BeginUpdate suspends repainting while every row is replaced; the finally block pairs
            // it with EndUpdate even if a row fails to be added.
            lvwZPosition.BeginUpdate();

            try
            {
                lvwZPosition.Items.Clear();
                // Rows are produced for scanManager.Positions, not for the user points, so every
                // scan position gets interpolated values while zPositionsByUser keeps the measured
                // ones.
                foreach(var sp in this.scanManager.Positions)
                {
                    var spln = new StagePositionList();
                    spln.X = sp.X;
                    spln.Y = sp.Y;

                    if( _inline == StagePositionList.Inline.Horizontal )
                    {
                        spln.Up = ( int)upperTest.GetValue(spln.X );
                        spln.Low = ( int)lowerTest.GetValue( spln.X );
                    }
                    else if( _inline == StagePositionList.Inline.Vertical )
                    {
                        spln.Up = ( int)upperTest.GetValue(spln.Y );
                        spln.Low = ( int)lowerTest.GetValue( spln.Y );
                    }
                    // Pitch is derived from the interpolated limits rather than copied from any
                    // user point.
                    spln.Pitch = GetZPitch(spln.Up, spln.Low);
                    AddZPositionList(spln);
                    TraceLog.WriteLine("{0},{1},{2},{3}", spln.X, spln.Y, spln.Up, spln.Low );
                }

                this.AutoAdjustListColumnWidth(this.lvwZPosition);
                TraceLog.WriteLine("■■■" );

                // zPositionConverted enables undo; btnUndoZConvert_Click does nothing while it is
                // false.
                zPositionConverted = true;
                UpdateZPositionGrid();
                UpdateZPositionConvertButtons();
            }
            finally
            {
                lvwZPosition.EndUpdate();
            }
        }

        /// <summary>
        /// Zステージの高さ補間の平面モードの関数
        /// </summary>
        /// <param name="_positions"></param>
        private void ApplyZPositionPlaneFunction( StagePositionList[] _positions )
        {
            // Fits FlatRegression surfaces over (X, Y, Up) and (X, Y, Low) of every user point,
            // then evaluates both at each scan position's X and Y. Results are truncated to int
            // and written to one row per scan position, as in the inline variant.
            Logging.TraceLog.WriteLine("■■■ 平面補間" );

            var belows = new List<Point3>();
            var uppers = new List<Point3>();

            foreach( StagePositionList splist in _positions )
            {
                uppers.Add( new Point3( splist.X, splist.Y, splist.Up));
                belows.Add( new Point3( splist.X, splist.Y, splist.Low));
                Logging.TraceLog.WriteLine("\t{0}, {1} - {2}, {3}", splist.X, splist.Y, splist.Up, splist.Low);
            }

            FlatRegression upperTest;
            FlatRegression lowerTest;

            try
            {
                // Any exception from either constructor aborts the fit before the list is cleared,
                // leaving the old rows.
                upperTest = new FlatRegression(uppers.ToArray());
                lowerTest = new FlatRegression(belows.ToArray());
            }
            catch (Exception ex )
            {
                TraceLog.WriteExceptionInfo( ex );
                ETMessageBox.Show(MessageResource.ZPositionPlaneFailed);
                return;
            }

            lvwZPosition.BeginUpdate();

            try
            {
                lvwZPosition.Items.Clear();
                foreach(var sp in this.scanManager.Positions)
                {
                    var spln = new StagePositionList();
                    spln.X = sp.X;
                    spln.Y = sp.Y;
                    // Evaluated per scan position, so positions the user never measured get
                    // heights extrapolated from the fitted plane.
                    spln.Up = ( int)upperTest.GetValue( spln.X, spln.Y );
                    spln.Low = ( int)lowerTest.GetValue( spln.X, spln.Y );
                    spln.Pitch = GetZPitch(spln.Up, spln.Low);
                    AddZPositionList(spln);
                    TraceLog.WriteLine("{0},{1},{2},{3}", spln.X, spln.Y, spln.Up, spln.Low );
                }

                AutoAdjustListColumnWidth(lvwZPosition);
                TraceLog.WriteLine("■■■" );

                zPositionConverted = true;
                UpdateZPositionGrid();
                UpdateZPositionConvertButtons();
            }
            finally
            {
                lvwZPosition.EndUpdate();
            }
        }

        /// <summary>
        /// Zステージの高さ補間の曲面ボタン押下
        /// </summary>
        private void btnZPositionSphere_Click( object sender, EventArgs e )
        {
            // Nothing happens unless the user answers Yes.
            if( ETMessageBox.Show( MessageResource.ZPositionSphere,
                MessageResource.Confirm, MessageBoxButtons.YesNo ) == DialogResult.Yes )
            {
                // The measured points are copied to an array and classified. Inline.None means
                // they span a surface and a two-variable curve is fitted; otherwise they share a
                // line and a one-variable curve along X or Y is used.
                var positions = this.zPositionsByUser.ToArray();
                var inline = StagePositionList.IsInline( positions );
                if (inline == StagePositionList.Inline.None )
                {
                    this.ApplyZPositionCurveFunction( positions );
                }
                else
                {
                    this.ApplyZPositionInlineCurveFunction( positions, inline );
                }
            }
        }
        
        /// <summary>
        /// Curved counterpart of the inline plane fit. It collects the same points along X
        /// (Horizontal) or Y (Vertical), but fits InlineCurveApproximate and reports failure with
        /// the curved-surface message. Results are truncated to int and written to one row per scan
        /// position.
        /// </summary>
        private void ApplyZPositionInlineCurveFunction( StagePositionList[] _positions, StagePositionList.Inline _inline )
        {
            Logging.TraceLog.WriteLine("■■■ 曲面補間（直線上）" );

            var belows = new List<Point>();
            var uppers = new List<Point>();

            foreach( StagePositionList splist in _positions )
            {
                if ( _inline == StagePositionList.Inline.Horizontal )
                {
                    uppers.Add( new Point( splist.X, splist.Up ));
                    belows.Add( new Point( splist.X, splist.Low ));
                }
                else if( _inline == StagePositionList.Inline.Vertical )
                {
                    uppers.Add( new Point( splist.Y, splist.Up ));
                    belows.Add( new Point( splist.Y, splist.Low ));
                }
                Logging.TraceLog.WriteLine("\t{0}, {1} - {2}, {3}", splist.X, splist.Y, splist.Up, splist.Low);
            }

            InlineCurveApproximate upperTest;
            InlineCurveApproximate lowerTest;

            // A failure here returns before lvwZPosition is cleared.
            try
            {
                upperTest = new InlineCurveApproximate(uppers.ToArray());
                lowerTest = new InlineCurveApproximate(belows.ToArray());
            }
            catch (Exception ex )
            {
                TraceLog.WriteExceptionInfo( ex );
                ETMessageBox.Show(MessageResource.ZPositionSphereFailed);
                return;
            }

            lvwZPosition.BeginUpdate();

            try
            {
                lvwZPosition.Items.Clear();
                foreach(var sp in this.scanManager.Positions)
                {
                    var spln = new StagePositionList();
                    spln.X = sp.X;
                    spln.Y = sp.Y;

                    if( _inline == StagePositionList.Inline.Horizontal )
                    {
                        spln.Up = ( int)upperTest.GetValue(spln.X );
                        spln.Low = ( int)lowerTest.GetValue( spln.X );
                    }
                    else if( _inline == StagePositionList.Inline.Vertical )
                    {
                        spln.Up = ( int)upperTest.GetValue(spln.Y );
                        spln.Low = ( int)lowerTest.GetValue( spln.Y );
                    }
                    spln.Pitch = GetZPitch(spln.Up, spln.Low);
                    AddZPositionList(spln);
                    TraceLog.WriteLine("{0},{1},{2},{3}", spln.X, spln.Y, spln.Up, spln.Low );
                }

                this.AutoAdjustListColumnWidth(this.lvwZPosition);
                TraceLog.WriteLine("■■■" );

                zPositionConverted = true;
                UpdateZPositionGrid();
                UpdateZPositionConvertButtons();
            }
            finally
            {
                lvwZPosition.EndUpdate();
            }
        }

        /// <summary>
        /// Zステージの高さ補間の球面モードの関数
        /// </summary>
        /// <param name="_positions"></param>
        private void ApplyZPositionCurveFunction( StagePositionList[] _positions )
        {
            // Fits CurveRegression surfaces for the upper and lower limits over the X and Y of the
            // user points and writes values for every scan position. A constructor failure shows
            // the curved-surface failure message and returns with the list unchanged.
            TraceLog.WriteLine("■■■ 曲面補間" );
            var belows = new List<Point3>();
            var uppers = new List<Point3>();

            foreach( StagePositionList splist in _positions )
            {
                uppers.Add( new Point3( splist.X, splist.Y, splist.Up));
                belows.Add( new Point3( splist.X, splist.Y, splist.Low));
                TraceLog.WriteLine("\t{0}, {1} - {2}, {3}", splist.X, splist.Y, splist.Up, splist.Low);
            }

            CurveRegression upperTest;
            CurveRegression lowerTest;

            try
            {
                upperTest = new CurveRegression(uppers.ToArray());
                lowerTest = new CurveRegression(belows.ToArray());
            }
            catch (Exception ex )
            {
                TraceLog.WriteExceptionInfo( ex );
                ETMessageBox.Show(MessageResource.ZPositionSphereFailed);
                return;
            }

            lvwZPosition.BeginUpdate();

            try
            {
                lvwZPosition.Items.Clear();
                foreach(var sp in this.scanManager.Positions)
                {
                    var spln = new StagePositionList();
                    spln.X = sp.X;
                    spln.Y = sp.Y;
                    spln.Up = ( int)upperTest.GetValue( spln.X, spln.Y );
                    spln.Low = ( int)lowerTest.GetValue( spln.X, spln.Y );
                    spln.Pitch = GetZPitch(spln.Up, spln.Low);

                    AddZPositionList(spln);
                    TraceLog.WriteLine("{0},{1},{2},{3}", spln.X, spln.Y, spln.Up, spln.Low );
                }

                this.AutoAdjustListColumnWidth(this.lvwZPosition);
                TraceLog.WriteLine("■■■" );

                zPositionConverted = true;
                UpdateZPositionGrid();
                UpdateZPositionConvertButtons();
            }
            finally
            {
                lvwZPosition.EndUpdate();
            }
        }

        /// <summary>
        /// スキャン領域のTop値をリストから検出して返す。
        /// </summary>
        /// <returns></returns>
        private int FindZPosTop()
        {
            // Highest value among both Up and Low of every user point: points (Up 500, Low 100)
            // and (Up 450, Low 80) give 500. With no user points the seed int.MinValue is
            // returned.
            int res = int.MinValue;

            foreach( var positionInfo in this.zPositionsByUser )
            {
                res = Math.Max(res, positionInfo.Up);
                res = Math.Max(res, positionInfo.Low);
            }
            return res;
        }

        /// <summary>
        /// スキャン領域のBottom値をリストから検出して返す。
        /// </summary>
        /// <returns></returns>
        private int FindZPosBottom()
        {
            // Lowest value among both limits: the same two points give 80. An empty list returns
            // int.MaxValue.
            int res = int.MaxValue;

            foreach( var positionInfo in this.zPositionsByUser )
            {
                res = Math.Min(res, positionInfo.Up);
                res = Math.Min(res, positionInfo.Low);
            }
            return res;
        }

        /// <summary>
        /// 撤回ボタン押下
        /// </summary>
        private void btnUndoZConvert_Click(object sender, EventArgs e)
        {
            // Undo applies only after a fit, and only when there are stored user points to rebuild
            // from.
            if( ! zPositionConverted ) return;
            if( zPositionsByUser.Count == 0 ) return;

            if( ETMessageBox.Show(MessageResource.UndoZPositionConversion,
                MessageResource.Confirm, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Cleared before rebuilding, so a second undo stops at the first check.
                zPositionConverted = false;

                lvwZPosition.BeginUpdate();
                try
                {
                    // 高さ補間前の情報に戻す
                    lvwZPosition.Items.Clear();
                    // Only the user-recorded points are listed again, so scan positions without a
                    // measurement have no row until the next fit.
                    foreach(StagePositionList spl in zPositionsByUser)
                    {
                        AddZPositionList( spl );
                    }
                    this.AutoAdjustListColumnWidth(this.lvwZPosition);
                }
                finally
                {
                    lvwZPosition.EndUpdate();
                }

                UpdateZPositionGrid();
                UpdateZPositionConvertButtons();
            }
        }

        #endregion

        #region 高さ調整

        /// <summary>
        /// ZStep + ボタン押下
        /// </summary>
        private void btnZStageUp_Click(object sender, EventArgs e)
        {
            // The operation device is disabled while the move command is sent and re-enabled in
            // finally, so it comes back even if SendMoveREL throws.
            if (stageOperationDevice != null)
            {
                stageOperationDevice.Enable = false;
            }
            try
            {
                // A move is sent only when the Z controller is the stage type that carries
                // OnepushLength; otherwise the click just toggles the device off and on.
                if (_stageCtrlerZ is BX61Stage stageZ)
                {
                    stageZ.SendMoveREL(stageZ.OnepushLength, 0, 0);
                }
            }
            finally
            {
                if (stageOperationDevice != null)
                {
                    stageOperationDevice.Enable = true;
                }
            }
        }

        /// <summary>
        /// ZStep - ボタン押下
        /// </summary>
        private void btnZStageDown_Click(object sender, EventArgs e)
        {
            if (stageOperationDevice != null)
            {
                stageOperationDevice.Enable = false;
            }
            try
            {
                if (_stageCtrlerZ is BX61Stage stageZ)
                {
                    // Same relative move as the up button, with the one-push length negated.
                    stageZ.SendMoveREL(-stageZ.OnepushLength, 0, 0);
                }
            }
            finally
            {
                if (stageOperationDevice != null)
                {
                    stageOperationDevice.Enable = true;
                }
            }
        }

        /// <summary>
        /// OnePushLengthコンボボックスの選択IDが変更された場合
        /// </summary>
        private void onepushLengthWatcher_TextChanged(object sender, ValuedEventArgs<Control> e)
        {
            ApplyOnepushLength();
        }

        /// <summary>
        /// Applies the combo box text as the one-push length; with any other Z controller type the
        /// text is ignored.
        /// </summary>
        private void ApplyOnepushLength()
        {
            if (_stageCtrlerZ is BX61Stage stageZ)
            {
                // Text that is not a whole number, such as an empty box or a decimal, leaves the
                // length as it was.
                int onepushLength;
                if (int.TryParse(this.cmbOnepushLength.Text, out onepushLength))
                {
                    stageZ.OnepushLength = onepushLength;
                }
            }
        }

        /// <summary>
        /// リモコンを許可するチェックボックス押下
        /// </summary>
        private void chkRemote_CheckedChanged(object sender, EventArgs e)
        {
            // The remote setting is sent as 1 when checked and 0 when cleared, and only for the
            // stage type that supports one-push moves.
            if (_stageCtrlerZ is BX61Stage stageZ)
            {
                int flag;
                if (chkRemote.Checked)
                {
                    flag = 1;
                }
                else
                {
                    flag = 0;
                }
                _stageCtrlerZ.SendRemoteStage(flag);
            }
        }
        #endregion

        #region フォーカステスト

        /// <summary>
        /// [フォーカステスト] ボタン押下
        /// </summary>
        private void ultraButtonFousTest_Click(object sender, EventArgs e)
        {
            // When numericZNumber is 1 the handler returns before any timer or device state is
            // touched.
            if (numericZNumber.Value == 1) return;
            // Stage polling and live updates are paused for the whole test. Whether live mode was
            // running is remembered, so the finally block restarts only what was stopped.
            _timerStagePos.Stop();
            bool _isLiveMode = _timerLive.Enabled;
            if (_isLiveMode)
            {
                _timerLive.Stop();
            }
            if (stageOperationDevice != null)
            {
                stageOperationDevice.Enable = false;
            }
            try
            {
                StagePositionList spl;

                // PitchZ is recomputed from the current common upper and lower limits before the
                // test reads it.
                commonProps.StageProp.PitchZ = GetZPitch(commonProps.StageProp.PositionUp, commonProps.StageProp.PositionLow);

                InitializeFocusComposition();

                Application.DoEvents();

                // A selected Z row supplies position, limits and pitch. Without a selection, the
                // current stage X and Y are read and combined with the common Up, Low and PitchZ.
                if (lvwZPosition.SelectedItems.Count > 0)
                {
                    spl = lvwZPosition.SelectedItems[0].Tag as StagePositionList;
                }
                else
                {
                    int posX = 0, posY = 0, posZ = 0;

                    // 現在のステージ座標を取得
                    _activeStageCtrler.SendGetStagePosition(ref posX, ref posY, ref posZ);
                    spl = new StagePositionList();
                    spl.X = posX;
                    spl.Y = posY;
                    spl.Up = commonProps.StageProp.PositionUp;
                    spl.Low = commonProps.StageProp.PositionLow;
                    spl.Pitch = commonProps.StageProp.PitchZ;
                }

                // The sign is taken from the common Up and Low, not from the selected row: +1 when
                // Up is below Low, otherwise -1, flipped again when D3ShapeInvert is set. For Up
                // 1000 and Low 200 it is -1, or +1 when inverted. It sets the direction of the
                // height offsets given to focus composition.
                int iSign = 1;

                if (commonProps.StageProp.PositionUp < commonProps.StageProp.PositionLow)
                {
                    iSign = 1;
                }
                else
                {
                    iSign = -1; // ResultImageを保存する際に利用するマウント原点より上方向のシグン
                }

                if( commonProps.D3ShapeInvert )
                {
                    iSign *= -1;
                }
                string strTDRFilePath = null;
                // The 3D result file is written only when the 3D option is present; otherwise the
                // path stays null, and both its disk-space entry and the save are skipped.
                if( ProtectChecker.Has3DOption )
                {
                    strTDRFilePath = ApplicationSetting.CombineAppDataFolder("FocusComp.tdv");
                }

                // 必要なストレージ空き容量の確認
                int stepCount = spl.ZPositions.Length;
                
                // Space is checked per destination: one 2D image per slice in the capture temp
                // folder, one composition temp file per slice when the composition creates them,
                // and one 3D image for the result file. With 20 slices of 6 MB each, the capture
                // folder needs 120 MB.
                int width = _oneShotImage.ImageWidth;
                int height = _oneShotImage.ImageHeight;
                JaldanixPixelFormat fmt = _oneShotImage.SrcImagePixelFormat;
                var operations = new List<Tuple<string, long>>();

                long D2imageSize = FileSize.GetD2ImageSize(fmt, width, height);
                operations.Add(new Tuple<string, long>(_strTempCaptureFolderPath, D2imageSize * stepCount)); // 撮影した静止画セットの一時保存先
                if( this.focusComposition.IsCreatedTempFile )
                {
                    long tmpSize = this.focusComposition.GetTempFileSize(fmt, width, height);
                    operations.Add(new Tuple<string, long>(this.focusComposition.TempFolder, tmpSize * stepCount)); // フォーカスコンポジットにおいてコンポジット過程で使用される一時ファイル保存先
                }
                if (!string.IsNullOrEmpty(strTDRFilePath))
                {
                    long imageTDASize = FileSize.GetD3ImageSize(fmt, width, height);
                    // フォーカスコンポジット結果画像
                    operations.Add(new Tuple<string, long>(strTDRFilePath, imageTDASize));
                }
                // A failed check returns inside the try, so the finally block still restarts the
                // timers and the device; nothing has moved yet.
                try
                {
                    DiskFreeSpaceChecker.Check(operations);
                }
                catch (DiskFreeSpaceException ex)
                {
                    ETMessageBox.Show(this, ex.Message, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;  // 判定に失敗。処理中止。
                }

                // スキャン開始のジョブを登録
                var bgw = new BackgroundWorkerET();
                // The capture and composition run through a BackgroundWorkerET. Each stage and
                // camera call inside is routed through bgw.Invoke, and a failure recorded with
                // bgw.Failed ends the action early.
                bgw.ProgressDialogMessageText = "Scanning image files";
                Action<object> focusTestAction = ( object args ) =>
                {
                    int nCount = 0;
                    var saveFilePathList = new List<string>();

                    #region 撮影

                    // スライスステップ数ループ
                    int[] zpositions = spl.ZPositions;
                    // For each slice: an absolute move to the position's X and Y at that height, a
                    // wait until the stage reports stopped, one more wait, a capture, then a save
                    // under a numbered name (TempZ_Z0000, TempZ_Z0001, ...).
                    for (int i = 0; i < zpositions.Length; i++)
                    {
                        int nZ = zpositions[i];
                        {
                            // ●Zステージを指定の高さに移動
                            bgw.Invoke(new MethodInvoker(() =>
                            {
                                _activeStageCtrler.SendMoveABS(spl.X, spl.Y, nZ);
                            }));

                            // ステージ停止待ち
                            bool exit = false;
                            // Polls after each WaitForStageRunning sleep, where a zero from
                            // SendIsStageRunningEx means stopped. A StageException marks the
                            // worker failed, and the Result check then returns out of the whole
                            // action, so no further slices or composition run.
                            while( ! exit )
                            {
                                Thread.Sleep(commonProps.StageProp.WaitForStageRunning);
                                bgw.Invoke(new MethodInvoker(() =>
                                {
                                    try
                                    {
                                        if (this._activeStageCtrler.SendIsStageRunningEx() == 0)
                                        {
                                            exit = true;
                                        }
                                    }
                                    catch (StageException) // ステージコントローラの応答待ちでタイムアウト
                                    {
                                        bgw.Failed(MessageResource.StageError);
                                    }
                                }));
                                if (bgw.Result == BackgroundWorkerResults.Failuer)
                                {
                                    return;
                                }
                            }
                            // A second delay of the same length follows before the frame is taken.
                            Thread.Sleep(commonProps.StageProp.WaitForStageRunning);
                            bgw.Invoke(new MethodInvoker(() =>
                            {
                                // The one-shot and stage panel images are refreshed only when
                                // CamCaptureOneShot returns 1.
                                if (_vcamHelper.CamCaptureOneShot(_oneShotImage.SrcImage) == 1)
                                {
                                    _oneShotImage.UpdateImage();
                                    stagePanel.UpdateImage();
                                }
                            }));
                        }
                        // OneShotImageでは、撮影ごとにファイルの初期化がされないため、
                        // 手動で撮影のたびにファイルを保存し、圧縮配置リストに加える
                        if (_oneShotImage.SrcImagePixelFormat == JaldanixPixelFormat.ePixelFormat36bppBGR)
                        {
                            // 36bpp BGR frames are saved from SrcImage as TIFF; other formats are
                            // saved from DisplayImage as BMP. The index is zero-padded to four
                            // digits, so the names sort in slice order.
                            string s2 = _strTempCaptureFolderPath + "\\TempZ_Z" + nCount.ToString("D4") + ".tif";
                            JaldanixCommon.JaldanixSaveImageDataToTiff(_oneShotImage.SrcImage, s2);
                            saveFilePathList.Add(s2);
                        }
                        else
                        {
                            string s2 = _strTempCaptureFolderPath + "\\TempZ_Z" + nCount.ToString("D4") + ".bmp";
                            JaldanixCommon.JaldanixSaveImageDataToBmp(_oneShotImage.DisplayImage, s2);
                            saveFilePathList.Add(s2);
                        }
                        nCount++;
                        // Percent of slices done: 5 of 20 gives 25.
                        bgw.ReportProgress((int)((double)nCount / (double)spl.ZPositions.Length * 100.0));
                    }

                    #endregion

                    #region 焦点合成
                    // Count of saved files, used to scale the composition progress; it equals the
                    // slice count when the loop ran to its end.
                    int fullImageHeight = nCount;
                    bgw.ChangeProgressFormMessageText("Focus Composing" ,0);

                    InitializeFocusComposition();

                    nCount = 0;
                    // Files are paired with heights by index. A missing file is skipped, but the
                    // index still advances, keeping the pairing aligned. The offset is -z ×
                    // ZMovementPerPulse × iSign: z 400, 0.5 per pulse and iSign -1 give 200.
                    foreach( int z in spl.ZPositions )
                    {
                        string filePath = saveFilePathList[nCount];
                        if (File.Exists(filePath))
                        {
                            double offset = -z * calibManager.ZMovementPerPulse * iSign;
                            focusComposition.AddImage(filePath, offset);
                        }
                        // Progress here is scaled by STAGE_CHECK_WAITE over the saved-file count
                        // rather than by 100.
                        bgw.ReportProgress((int)((double)(nCount + 1) * (double)STAGE_CHECK_WAITE / fullImageHeight));
                        nCount++;
                    }
                    // The composite is built from the added images before its size and format are
                    // queried.
                    focusComposition.MakeResultImage();

                    int resultImageWidth, resultImageHeight;
                    JaldanixPixelFormat resultImageFormat;
                    // When a result exists, the cached test image is reused only if its width,
                    // height and pixel format all match; otherwise it is disposed and recreated at
                    // the result's size.
                    if ( focusComposition.GetResultImageInfo(out resultImageWidth, out resultImageHeight, out resultImageFormat))
                    {
                        if ( this._pTestFocusImage != null )
                        {
                            if (this._pTestFocusImage.ImageWidth != resultImageWidth ||
                                this._pTestFocusImage.ImageHeight != resultImageHeight ||
                                this._pTestFocusImage.SrcImagePixelFormat != resultImageFormat)
                            {
                                this._pTestFocusImage.Dispose();
                                this._pTestFocusImage = null;
                            }
                        }
                        if( this._pTestFocusImage == null )
                        {
                            this._pTestFocusImage = new Imaging.ETImageData(resultImageWidth, resultImageHeight, resultImageFormat);
                        }

                        focusComposition.GetResultImage(this._pTestFocusImage.SrcImage);
                        this._pTestFocusImage.UpdateImage();

                        var calibration = calibManager.CurrentCalibration;
                        var calibUnit = calibManager.CurrentCalibrationUnit;
                        // The TDV file is saved with the current calibration and "um" as the unit.
                        // Only after a successful save, and only if the export profile's M3DPath
                        // file exists, is it passed on through TransferTdvData.
                        if (!string.IsNullOrEmpty(strTDRFilePath) && focusComposition.SaveTDV(strTDRFilePath, calibration, calibUnit, "um"))
                        {
                            ExportProfile profile = new ExportProfile();
                            if (File.Exists(profile.M3DPath))
                            {
                                M3D m3d = new M3D(profile.M3DPath, wrBridge);
                                m3d.TransferTdvData(strTDRFilePath);
                            }
                        }
                        // The composite is shown on the stage panel from inside the action,
                        // through the worker's Invoke.
                        bgw.Invoke(new MethodInvoker(() =>
                        {
                            this.stagePanel.pImageData = _pTestFocusImage.DisplayImage;
                            this.stagePanel.UpdateImage();
                        }));
                    }
                    #endregion
                };

                // bgw is disposed after the run. A Failuer result shows the recorded error, and
                // any other result shows the completion message.
                using (bgw)
                {
                    bgw.DoWork(focusTestAction, nudAutoFocus, false);
                    if (bgw.Result == BackgroundWorkerResults.Failuer)
                    {
                        // 終了メッセージ
                        ETMessageBox.Show(bgw.ErrorMessage, MessageResource.Error,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);

                    }
                    else
                    {
                        ETMessageBox.Show(MessageResource.CaptureComplete, MessageResource.CaptureCompleteCaption, MessageBoxButtons.OK);
                    }
                }
                // After the message box closes, the stage panel goes back to the live image,
                // replacing the composite.
                stagePanel.pImageData = _liveImage.DisplayImage;
                stagePanel.Invalidate();
                stagePanel.Update();

            }
            finally
            {
                if (_isLiveMode)
                {
                    _timerLive.Start();
                }
                _timerStagePos.Start();

                if (stageOperationDevice != null)
                {
                    stageOperationDevice.Enable = true;
                }
            }
        }

        /// <summary>
        /// [フォーカス設定] ボタン押下
        /// </summary>
        private void ultraButtonFocusSetting_Click(object sender, EventArgs e)
        {
            VsfFocusComposition.StartParameterSetting(false);
        }
        #endregion

        #endregion

        #region Z-Position List View

        /// <summary>
        /// コンバート後のZ位置情報の決定ボタンが押下された場合
        /// </summary>
        private void ultraButtonAddPositionZOK_Click(object sender, EventArgs e)
        {
            // Nothing is written back unless every scan position has a row with matching X and Y.
            if (!IsAllZPositionSpecified())
            {
                ETMessageBox.Show(MessageResource.RequireAllZPosition);
                return;
            }

            // リストアイテムを元データに反映
            foreach (ListViewItem lvi in lvwZPosition.Items)
            {
                // Each row's limits and pitch are copied into the scanManager position with the
                // same X and Y; rows without such a position are skipped.
                var zpos = (StagePositionList)lvi.Tag;
                StagePositionList src = FindSourcePosition(zpos);
                if (src != null)
                {
                    src.Up = zpos.Up;
                    src.Low = zpos.Low;
                    src.Pitch = zpos.Pitch;
                }
            }

            // スキャン領域一覧において、Z位置表示列のインデックスを決定
            int columnIndex = scanManager.IsGroupRegist ? 4 : 3;
            // スキャン領域一覧を更新
            var positions = scanManager.Positions;
            // Row i of listViewPosition receives the text for Positions[i]. Values are pulses
            // times ZMovementPerPulse in "000.000" form, with the pitch rounded up first: Up 1234
            // and Pitch 25 at 0.1 per pulse give "123.400" and "003.000".
            for (int i = 0; i < positions.Length; i++)
            {
                var spl = positions[i];
                double up = spl.Up * calibManager.ZMovementPerPulse;
                double low = spl.Low * calibManager.ZMovementPerPulse;
                double pitch = Math.Ceiling(spl.Pitch * calibManager.ZMovementPerPulse);
                string up_s = up.ToString("000.000");
                string low_s = low.ToString("000.000");
                string pitch_s = pitch.ToString("000.000");
                listViewPosition.Items[i].SubItems[columnIndex].Text = up_s + "," + low_s + "," + pitch_s;
            }

            // 列幅を調整
            this.AutoAdjustListColumnWidth(this.listViewPosition);

            // マップグリッドのZ位置表示を解除する。
            foreach (var grd in mapViewPanel.Grids)
            {
                // Clearing the Z markers on every grid and repainting removes the Z display from
                // the map before the layout is reset.
                grd.ZPositionExists = false;
            }
            mapViewPanel.Invalidate();

            // 上記ボタン（Z-Positionリストビュー）の押下によって当該情報入力モード中に移行した各ボタン類の状態を、あらかじめ指定された元の状態へ戻す
            SetLayoutDefault();
        }

        /// <summary>
        /// すべてのスキャン領域のZ位置が、
        /// Z位置リスト(lvwZPosition)に登録されているかどうか。
        /// </summary>
        private bool IsAllZPositionSpecified()
        {
            // Fewer rows than positions means some position is missing, so the nested search is
            // skipped. Extra or duplicate rows do not fail the check; each position only needs one
            // row with equal X and Y.
            if (lvwZPosition.Items.Count < scanManager.Positions.Length)
            {
                return false;
            }

            foreach (var sp in scanManager.Positions)
            {
                bool found = false;
                foreach (ListViewItem li in lvwZPosition.Items)
                {
                    var zpos = (StagePositionList)li.Tag;
                    if (zpos.X == sp.X && zpos.Y == sp.Y)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 引数と同じX,Y座標を持つスキャン領域を探し出して、
        /// その参照を返却する関数。
        /// </summary>
        private StagePositionList FindSourcePosition( StagePositionList _splZ )
        {
            // Returns the first scanManager position with the same X and Y, or null when none
            // matches; only coordinates are compared, not limits.
            foreach( StagePositionList sp in this.scanManager.Positions )
            {
                if( sp.X == _splZ.X && sp.Y == _splZ.Y )
                {
                    return sp;
                }
            }
            return null;
        }
        #endregion

        #region Z-Position および スキャン領域の 情報入力キャンセル

        /// <summary>
        /// 情報入力キャンセルボタンが押されたとき
        /// </summary>
        private void ultraButtonZCancel_Click(object sender, EventArgs e)
        {
            // マップグリッドのZ位置表示を解除する。
            foreach (var grd in mapViewPanel.Grids)
            {
                // Cancel only clears the markers and restores the layout; rows in lvwZPosition are
                // not copied to the scan positions.
                grd.ZPositionExists = false;
            }
            this.mapViewPanel.Invalidate();

            // 上記ボタン（Zステージ群）の押下によって当該情報入力モード中に移行した各ボタン類の状態を、あらかじめ指定された元の状態へ戻す
            SetLayoutDefault();
        }
        #endregion
    }
}
