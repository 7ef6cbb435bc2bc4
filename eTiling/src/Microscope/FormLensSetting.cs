/*
 * Lets the user pick a calibration and enter a depth of focus for each of up to six eyepiece
 * lenses, editing the caller's Lens objects in place. The constructor pairs each lens with one row
 * of controls, resolves its calibration name to a calibration item, and fills or disables the row.
 * The reference button opens a selection dialog and writes the chosen name straight into the lens.
 * The OK button checks and stores the depth-of-focus entries. On any close without an OK result,
 * the closing handler puts back the calibration name and depth of focus taken from each lens when
 * it was assigned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using eTiling.Calibration;

namespace eTiling.Microscope
{
    /// <summary>
    /// 接眼レンズ設定フォームクラスです。
    /// </summary>
    internal partial class FormLensSetting : Form
    {
        /// <summary>
        /// One entry per screen row, six in all, in row order; entry i is paired with lens i of the
        /// array passed to the constructor.
        /// </summary>
        private LensInfoControl[] lensInfoControls;
        /// <summary>
        /// Set at the end of the lens-taking constructor and read by the reference button handler
        /// to list the calibrations to choose from.
        /// </summary>
        private IMicroscopeCalibrationManager calibrationManager;

        /// <summary>
        /// LensInfoControl クラスは、接眼レンズ情報を入力・表示する
        /// フォームのコントロールを保持します。
        /// </summary>
        private class LensInfoControl
        {
            //--------------------------------------------------------------------------
            //  フィールド
            //--------------------------------------------------------------------------
            
            private TextBox txtMag;
            /// <summary>
            /// Shows the lens's calibration name as stored, even when no calibration item with that
            /// name exists.
            /// </summary>
            private TextBox txtCalibName;
            /// <summary>
            /// Shows the calibration's X value and unit, or stays blank when no calibration item is
            /// resolved.
            /// </summary>
            private TextBox txtCalibVal;
            private Button btnCalibRef;
            /// <summary>
            /// The caller's lens object; every edit in this form goes straight to it.
            /// </summary>
            private Lens lens;
            private TextBox txtDepthOfFocus;
            /// <summary>
            /// The calibration item resolved for this row, or null if the lens has no calibration
            /// name or the name matches no known item.
            /// </summary>
            private CalibrationItem calibration;
            /// <summary>
            /// Calibration name read from the lens when it was assigned, put back on close without
            /// OK.
            /// </summary>
            private string oldCalibrationName;
            /// <summary>
            /// Depth of focus read from the lens when it was assigned; stays NaN if no lens was
            /// ever set.
            /// </summary>
            private double oldDepthOfFocus = double.NaN;
            //--------------------------------------------------------------------------
            //  コンストラクタ
            //--------------------------------------------------------------------------

            /// <summary>
            /// LensInfoControl クラスの新しいインスタンスを初期化します。
            /// </summary>
            public LensInfoControl(
                TextBox _txtMag, 
                TextBox _txtCalibName, TextBox _txtCalibVal, Button _btnCalibRef,
                TextBox _txtDepthOfFocus,
                Label _lblNo,
                Label _lblUnit)
            {
                txtMag = _txtMag;
                txtCalibName = _txtCalibName;
                txtCalibVal = _txtCalibVal;
                btnCalibRef = _btnCalibRef;
                txtDepthOfFocus = _txtDepthOfFocus;
                LblNo = _lblNo;
                LblUnit = _lblUnit;
            }
            //--------------------------------------------------------------------------
            //  プロパティ
            //--------------------------------------------------------------------------
            public TextBox TxtMag
            {
                get { return txtMag; }
            }
            public TextBox TxtCalibName
            {
                get { return txtCalibName; }
            }
            public TextBox TxtCalibVal
            {
                get { return txtCalibVal; }
            }
            public Button BtnCalibRef
            {
                get { return btnCalibRef; }
            }
            public Label LblNo
            {
                get;
            }
            public Label LblUnit
            {
                get;
            }
            public TextBox TxtDepthOfFocus
            {
                get { return txtDepthOfFocus; }
            }

            public Lens Lens
            {
                get { return lens; }
                // Taking the snapshot here means the old values always come from the lens as it
                // was before the form edited it, as long as the lens is assigned only once.
                set
                {
                    lens = value;
                    if (lens != null)
                    {
                        this.oldCalibrationName = this.lens.CalibrationName;
                        this.oldDepthOfFocus = this.lens.DepthOfFocus;
                    }
                }
            }

            public CalibrationItem Calibration
            {
                get { return this.calibration; }
                set
                {
                    this.calibration = value;
                }
            }

            public string OldCalibrationName
            {
                get { return this.oldCalibrationName; }
            }

            public double OldDepthOfFocus
            {
                get { return this.oldDepthOfFocus; }
            }

            /// <summary>
            /// Write-only; enables or disables every control in the row together, including the
            /// labels.
            /// </summary>
            public bool Enabled
            {
                set
                {
                    this.txtMag.Enabled = value;
                    this.txtCalibName.Enabled = value;
                    this.txtCalibVal.Enabled = value;
                    this.btnCalibRef.Enabled = value;
                    this.txtDepthOfFocus.Enabled = value;
                    this.LblNo.Enabled = value;
                    this.LblUnit.Enabled = value;
                }
            }
        }

        //--------------------------------------------------------------------------
        //  コンストラクタ
        //--------------------------------------------------------------------------
        
        /// <summary>
        /// FormLensSetting クラスの新しいインスタンスを初期化します。
        /// </summary>
        public FormLensSetting(){
            InitializeComponent();

            // The icon is replaced only when the application supplies one; otherwise the
            // designer's icon stays.
            if (TilingConfig.ApplicationIcon != null)
            {
                this.Icon = TilingConfig.ApplicationIcon;
            }

            // The order of these rows decides which lens each row shows: the first lens goes to
            // row 1, and so on.
            this.lensInfoControls = new LensInfoControl[]{
                new LensInfoControl(
                    txtMag1,
                    txtCalibName1, txtCalibVal1, btnCalibRef1,
                    txtDepthOfFocus1,
                    lblNo1, lblUnit1),
                new LensInfoControl(
                    txtMag2,
                    txtCalibName2, txtCalibVal2, btnCalibRef2,
                    txtDepthOfFocus2,
                    lblNo2, lblUnit2),
                new LensInfoControl(
                    txtMag3,
                    txtCalibName3, txtCalibVal3, btnCalibRef3,
                    txtDepthOfFocus3,
                    lblNo3, lblUnit3),
                new LensInfoControl(
                    txtMag4,
                    txtCalibName4, txtCalibVal4, btnCalibRef4,
                    txtDepthOfFocus4,
                    lblNo4, lblUnit4),
                new LensInfoControl(
                    txtMag5,
                    txtCalibName5, txtCalibVal5, btnCalibRef5,
                    txtDepthOfFocus5,
                    lblNo5, lblUnit5),
                new LensInfoControl(
                    txtMag6,
                    txtCalibName6, txtCalibVal6, btnCalibRef6,
                    txtDepthOfFocus6,
                    lblNo6, lblUnit6),
            };

            // Font and scaling run after all controls exist, so every row is covered.
            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);
        }

        /// <summary>
        /// FormLensSetting クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="_lenses">各接眼レンズの情報を保持している Lens クラスのインスタンスの配列</param>
        /// <param name="_calibrationManager">校正の管理者</param>
        public FormLensSetting(Lens[] _lenses, IMicroscopeCalibrationManager _calibrationManager)
            : this()
        {
            //--------------------------------------------------------
            //      校正情報を名称で引く辞書を作成しています。
            //--------------------------------------------------------
            Dictionary<string, CalibrationItem> calibrations
                = new Dictionary<string, CalibrationItem>();
            // Lookup is by name. When two items share a name, the first one is kept and later ones
            // are ignored.
            CalibrationItem[] availableResolutions
                = _calibrationManager.Calibrations;
            if (availableResolutions != null)
            {
                foreach (CalibrationItem item in availableResolutions)
                {
                    if (!calibrations.ContainsKey(item.CalibrationName))
                    {
                        calibrations.Add(item.CalibrationName, item);
                    }
                }
            }
            //-------------------------------------
            //      画面項目の値を設定しています。
            //-------------------------------------
            for (int i = 0; i < Math.Min(_lenses.Length, lensInfoControls.Length); i++)
            {
                // Lenses beyond the sixth are ignored; rows past the end of the array keep a null
                // lens and are disabled below.
                lensInfoControls[i].Lens = _lenses[i];
                // A name with no matching item is treated like no name: the row keeps the name
                // text but shows no value.
                if (string.IsNullOrEmpty(_lenses[i].CalibrationName))
                {
                    lensInfoControls[i].Calibration = null;
                }
                else if (calibrations.ContainsKey(_lenses[i].CalibrationName))
                {
                    lensInfoControls[i].Calibration = calibrations[_lenses[i].CalibrationName];
                }
                else
                {
                    lensInfoControls[i].Calibration = null;
                }
            }
            //-------------------------------------
            //      表示制御を行っています。
            //-------------------------------------
            foreach (LensInfoControl lensInfoControl in lensInfoControls)
            {
                // Rows without a lens are blanked and disabled, and get no click handler, so their
                // reference button does nothing.
                Lens lens = lensInfoControl.Lens;
                if (lens == null)
                {
                    // レンズ情報が存在しない場合、コントロールを使用不可とします。
                    lensInfoControl.TxtMag.Text = "";
                    lensInfoControl.Enabled = false;
                }
                else
                {
                    // 参照ボタンのイベントハンドラーを設定しています。
                    lensInfoControl.BtnCalibRef.Click += new EventHandler(this.btnCalibRef_Click);
                    // 接眼レンズの倍率を設定しています。
                    if (lens.Enabled)
                    {
                        // Lens.Enabled means the magnification is not NaN, so here a blank box
                        // comes from a magnification of zero.
                        if (double.IsNaN(lens.Magnification) || lens.Magnification == 0)
                        {
                            lensInfoControl.TxtMag.Text = "";
                        }
                        else
                        {
                            // The "0.#" format drops a whole-number fraction and keeps at most one
                            // decimal: 40 gives "x 40" and 2.5 gives "x 2.5".
                            lensInfoControl.TxtMag.Text = string.Format("x {0}", lens.Magnification.ToString("0.#"));
                        }
                    }
                    else
                    {
                        // "--" marks a lens whose magnification is NaN, meaning it cannot be used.
                        lensInfoControl.TxtMag.Text = "--";
                    }
                    // 校正の名称と長さを設定しています。
                    this.UpdateCalibrationView(lensInfoControl);
                    // 焦点深度を設定しています。
                    lensInfoControl.TxtDepthOfFocus.Text =
                        double.IsNaN(lens.DepthOfFocus) ? "" : lens.DepthOfFocus.ToString();
                }
            }
            // Assigned last, after the rows are set up. Clicks can only reach the handler once the
            // form is shown, so they never find it unset.
            this.calibrationManager = _calibrationManager;
        }

        /// <summary>
        /// 校正の画面表示を更新します。
        /// </summary>
        private void UpdateCalibrationView(LensInfoControl _lensInfoControl)
        {
            // Lens is read before the null check, so this is only called for rows that have a
            // lens.
            _lensInfoControl.TxtCalibName.Text = _lensInfoControl.Lens.CalibrationName;
            if (_lensInfoControl.Lens == null
                || _lensInfoControl.Calibration == null)
            {
                _lensInfoControl.TxtCalibVal.Text = "";
            }
            else
            {
                CalibrationItem calibration = _lensInfoControl.Calibration;
                // Only the X calibration value is shown, formatted by CalibrationFormat and
                // followed by the unit text.
                _lensInfoControl.TxtCalibVal.Text
                    = CalibrationFormat.FormatToDisplayValue(calibration.CalibrationValueX) + " " + calibration.CalibrationUnit;
            }
        }

        //--------------------------------------------------------------------------
        //  イベントハンドラメソッド
        //--------------------------------------------------------------------------

        /// <summary>
        /// 入力された焦点深度の値の妥当性を確認し、レンズ情報に設定します。
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Rows are checked in order, and each valid value is written to its lens at once; a
            // later bad entry does not undo earlier writes.
            foreach (LensInfoControl lensInfoControl in lensInfoControls)
            {
                if (lensInfoControl.Lens == null)
                {
                    continue;
                }
                string strDepthOfFocus = lensInfoControl.TxtDepthOfFocus.Text;
                strDepthOfFocus = strDepthOfFocus.Trim();
                // An empty or whitespace-only entry clears the depth of focus to NaN, the lens's
                // "not set" value.
                if (string.IsNullOrEmpty(strDepthOfFocus))
                {
                    lensInfoControl.Lens.DepthOfFocus = double.NaN;
                }
                else 
                {
                    double depthOfFocus;
                    // The text is parsed with the current culture; zero and negative values are
                    // rejected, e.g. "0" or "-1".
                    if (!double.TryParse(strDepthOfFocus, out depthOfFocus)
                        || depthOfFocus <= 0)
                    {
                        ETMessageBox.Show(this,
                           Resources.MessageResource.InvalidLensDepthOfFocus,
                            Resources.MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        lensInfoControl.TxtDepthOfFocus.Focus();
                        lensInfoControl.TxtDepthOfFocus.SelectAll();
                        // DialogResult is left unset so the form stays open for correction; if it
                        // is later closed without OK, the closing handler restores the earlier
                        // writes.
                        return;
                    }
                    lensInfoControl.Lens.DepthOfFocus = depthOfFocus;
                }
            }

            // Setting OK closes the dialog and tells the closing handler to keep all edits.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// OKボタンが押されていない場合、レンズ情報を元の値に戻します。
        /// </summary>
        private void FormLensSetting_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Calibration choices made with the reference button are written to the lenses right
            // away, so cancelling has to undo them here as well as the depth-of-focus values.
            if (this.DialogResult != DialogResult.OK)
            {
                foreach (LensInfoControl lensInfoControl in this.lensInfoControls)
                {
                    if (lensInfoControl.Lens != null)
                    {
                        lensInfoControl.Lens.CalibrationName = lensInfoControl.OldCalibrationName;
                        lensInfoControl.Lens.DepthOfFocus = lensInfoControl.OldDepthOfFocus;
                    }
                }
            }
        }

        /// <summary>
        /// [参照] ボタンが押下されたときの処理を実行します。
        /// </summary>
        private void btnCalibRef_Click(object sender, EventArgs e)
        {
            foreach (LensInfoControl lensInfoControl in this.lensInfoControls)
            {
                // Every active row shares this handler, so the sender picks out the row whose lens
                // gets the new calibration.
                if (lensInfoControl.BtnCalibRef == sender)
                {
                    // The dialog lists every calibration from the manager, starting from the row's
                    // current one; disposing it when done frees its window.
                    using (FormCalibrationSelection form = new FormCalibrationSelection(
                        calibrationManager.Calibrations, lensInfoControl.Calibration))
                    {
                        if (form.ShowDialog(this) == DialogResult.OK)
                        {
                            // The selected item is cloned before it is stored on the row.
                            CalibrationItem calibration = form.SelectedItem.Clone();
                            lensInfoControl.Calibration = calibration;
                            lensInfoControl.Lens.CalibrationName = calibration.CalibrationName;
                        }
                        else
                        {
                            // On cancel, nothing changes, so the display is left as it was.
                            break;
                        }
                    }
                    // Refreshes both the name and the value boxes from the new lens name and
                    // calibration item.
                    this.UpdateCalibrationView(lensInfoControl);
                    break;
                }
            }
        }
    }
}
