/*
 * Shows and drives an epi lamp device: a checkbox switches the lamp on and off, and a numeric box,
 * a slider and step and preset buttons set its voltage. The owner passes in the device with
 * SetDevice, subscribes with SetDeviceEventHandller(false), loads units and ranges with
 * UpdateEpiLampInformation, then shows the current state with UpdateEpiLampStatus. Device events
 * rerun UpdateEpiLampStatus. User actions are sent straight to the device, and the display changes
 * only when the device reports back. The isUpdating flag is set while code writes to the controls,
 * so the change handlers ignore those writes instead of sending them back to the device.
 */
using eTiling.CustomControls;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using eTiling.Properties;

namespace eTiling.Microscope
{
    /// <summary>
    /// 落射ランプ制御コントロール
    /// </summary>
    public class MicEpiLampControl : UserControl
    {
        /// <summary>
        /// True while code, not the user, is writing control values; every input handler returns
        /// early while it is set.
        /// </summary>
        private bool isUpdating = false;
        /// <summary>
        /// Shared by all instances and scaled to the display once, by the first constructor.
        /// </summary>
        static private Bitmap onImage = null;
        static private Bitmap offImage = null;

        private IContainer components = null;
        private GroupBox grpEpiLamp;
        private Button btnEpiVoltageInc;
        private Label lblEpiVoltageUnit;
        private Button btnEpiVoltagePreset;
        private Button btnEpiVoltageDec;
        private CustomNumericUpDown nmrEpiVoltage;
        private CustomHorizontalTrackBar trcEpiVoltage;
        private CustomCheckBox chkEpiLamp;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MicEpiLampControl()
        {
            InitializeComponent();
            // Only onImage is tested, so both bitmaps must always be assigned together.
            if (onImage == null)
            {
                onImage = ApplicationScale.ScaleImage(Properties.Resources.epi_on) as Bitmap;
                offImage = ApplicationScale.ScaleImage(Properties.Resources.epi_off) as Bitmap;
            }
        }

        /// <summary>
        /// エピ照明デバイスインターフェース
        /// </summary>
        private IEpiLamp EpiLamp { get; set; }

        #region Function

        /// <summary>
        /// デバイスを設定します。
        /// </summary>
        /// <param name="device">エピ照明デバイス</param>
        internal void SetDevice(IEpiLamp device)
        {
            // Only stores the device; handlers are attached separately through
            // SetDeviceEventHandller, which must be called with true on the old device before it
            // is replaced, or the old device keeps refreshing this control.
            EpiLamp = device;
        }

        /// <summary>
        /// エピ照明デバイスイベントハンドラーを設定・解除します。
        /// </summary>
        /// <param name="_isDelete">解除はTrue、登録はFalse</param>
        public void SetDeviceEventHandller(bool _isDelete)
        {
            // With no device set, both subscribing and unsubscribing do nothing.
            if (EpiLamp != null)
            {
                var _device = EpiLamp;
                if (_isDelete == false)
                {
                    _device.EpiLampStateChanged += new EventHandler(EpiLampStateChanged);
                    _device.EpiVoltageChanged += new EventHandler(EpiVoltageChanged);
                }
                else
                {
                    // Removal works with a new delegate because delegates for the same method on
                    // the same instance compare equal; each call with false adds one more
                    // subscription, so calls have to be paired.
                    _device.EpiLampStateChanged -= new EventHandler(EpiLampStateChanged);
                    _device.EpiVoltageChanged -= new EventHandler(EpiVoltageChanged);
                }
            }
        }

        /// <summary>
        /// エピ照明デバイス情報を更新します。
        /// </summary>
        public void UpdateEpiLampInformation()
        {
            // The previous flag value is saved and restored rather than cleared, so a call nested
            // inside another update leaves the outer update still suppressing the handlers.
            bool saveIsUpdating = isUpdating;
            try
            {
                isUpdating = true;

                var device = this.EpiLamp;
                // A missing or disabled device greys out the whole group and skips range setup;
                // the finally block still restores the flag.
                if (device == null || !device.EpiEnabled)
                {
                    grpEpiLamp.Enabled = false;
                    return;
                }
                grpEpiLamp.Enabled = true;

                // The unit label shows the device's unit text in parentheses.
                lblEpiVoltageUnit.Text = string.Format("({0})", device.EpiVoltageUnit);
                trcEpiVoltage.TickFrequency = device.EpiVoltageSliderTickFrequency;
                // The slider works in raw device steps while the numeric box works in real units,
                // so the two ranges come from separate device properties; any ValueChanged raised
                // while they are rewritten is ignored because isUpdating is set.
                trcEpiVoltage.Minimum = device.EpiVoltageLower;
                trcEpiVoltage.Maximum = device.EpiVoltageUpper;
                nmrEpiVoltage.Minimum = device.EpiVoltageLowerReal;
                nmrEpiVoltage.Maximum = device.EpiVoltageUpperReal;
                nmrEpiVoltage.DecimalPlaces = device.EpiVoltageDecimalPlaces;
                // One click of the numeric box moves one device step: with EpiValuePerUnit 10,
                // Increment is 1.0 / 10 = 0.1. A zero EpiValuePerUnit throws a decimal division
                // error here.
                nmrEpiVoltage.Increment = 1.0m / device.EpiValuePerUnit;
            }
            finally
            {
                isUpdating = saveIsUpdating;
            }
        }

        /// <summary>
        /// エピ照明の状態を更新します。
        /// </summary>
        public void UpdateEpiLampStatus()
        {
            var device = this.EpiLamp;
            // Without a device the controls keep whatever they last showed.
            if (device == null) return;

            bool saveIsUpdating = isUpdating;
            try
            {
                isUpdating = true;
                grpEpiLamp.Enabled = device.EpiEnabled;
                bool isOn = device.IsEpiLampOn;
                // Written while isUpdating is true, so chkEpiLamp_CheckedChanged does not send
                // this back to the device as a switch command.
                chkEpiLamp.Checked = isOn;
                if (isOn)
                {
                    chkEpiLamp.Checked = true;
                    chkEpiLamp.Image = onImage;
                    // While the lamp is on, every voltage control is enabled first; the step
                    // buttons are then narrowed below.
                    nmrEpiVoltage.Enabled = true;
                    lblEpiVoltageUnit.Enabled = true;
                    trcEpiVoltage.Enabled = true;
                    btnEpiVoltageDec.Enabled = true;
                    btnEpiVoltagePreset.Enabled = true;
                    btnEpiVoltageInc.Enabled = true;

                    // Slider bar & NumericUpDown
                    int deviceValue = device.EpiVoltage;
                    // The raw device value is divided by steps per unit: EpiVoltage 57 with
                    // EpiValuePerUnit 10 gives 5.7.
                    decimal realValue = (decimal)deviceValue / (decimal)device.EpiValuePerUnit;
                    // Both values are clamped into their control's range, because the standard
                    // NumericUpDown and TrackBar reject out-of-range values; for example, 12.5
                    // against a Maximum of 12 shows 12.
                    nmrEpiVoltage.Value = Math.Max(Math.Min(realValue, nmrEpiVoltage.Maximum), nmrEpiVoltage.Minimum);
                    trcEpiVoltage.Value = Math.Max(Math.Min(deviceValue, trcEpiVoltage.Maximum), trcEpiVoltage.Minimum);

                    // Increment & Decrement button
                    btnEpiVoltageDec.Enabled = trcEpiVoltage.Value > trcEpiVoltage.Minimum;
                    // The step buttons turn off at the ends of the slider range: at Minimum the
                    // decrease button is greyed, and at Maximum the increase button is.
                    btnEpiVoltageInc.Enabled = trcEpiVoltage.Value < trcEpiVoltage.Maximum;
                }
                else
                {
                    chkEpiLamp.Checked = false;
                    // While the lamp is off, the off image is shown and every voltage control,
                    // including the preset button, is disabled.
                    chkEpiLamp.Image = offImage;
                    nmrEpiVoltage.Enabled = false;
                    lblEpiVoltageUnit.Enabled = false;
                    trcEpiVoltage.Enabled = false;
                    btnEpiVoltageDec.Enabled = false;
                    btnEpiVoltagePreset.Enabled = false;
                    btnEpiVoltageInc.Enabled = false;
                }
            }
            finally
            {
                isUpdating = saveIsUpdating;
            }
        }

        #endregion Function

        #region Event

        /// <summary>
        /// エピ照明の電圧変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EpiVoltageChanged(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from the refresh are discarded so they do not propagate into the
                // device code that raised the event.
                UpdateEpiLampStatus();
            }
            catch { }
        }

        /// <summary>
        /// エピ照明ランプの状態変更イベント（電源ON/OFF）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EpiLampStateChanged(object sender, EventArgs e)
        {
            try
            {
                // Runs the same refresh as a voltage change, because on/off also decides which
                // voltage controls are enabled.
                UpdateEpiLampStatus();
            }
            catch { }
        }

        /// <summary>
        /// ランプのスイッチイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkEpiLamp_CheckedChanged(object sender, EventArgs e)
        {
            var device = EpiLamp;
            if (device == null) return;
            // Skipped while UpdateEpiLampStatus sets Checked, so only user clicks reach the
            // device.
            if (isUpdating) return;

            Cursor preWaitCursor = Cursor.Current;
            // The wait cursor covers the device call; the finally block restores the previous
            // cursor even when the call throws.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (chkEpiLamp.Checked)
                {
                    device.TurnOnEpiLamp();
                }
                else
                {
                    device.TurnOffEpiLamp();
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
                // After a failed switch, the checkbox is reset to the device's actual state; a
                // second failure here is ignored.
                try { UpdateEpiLampStatus(); }
                catch { }
            }
            finally
            {
                Cursor.Current = preWaitCursor;
            }
        }

        /// <summary>
        /// 光強度変更イベント (NumericUpDown)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nmrEpiVoltage_ValueChanged(object sender, EventArgs e)
        {
            var device = EpiLamp;
            if (device == null) return;
            if (isUpdating) return;

            try
            {
                // Sends the value in real units. Setting Value in code also raises this event,
                // which is why the isUpdating guard above is needed.
                device.EpiVoltageReal = nmrEpiVoltage.Value;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
                try { UpdateEpiLampStatus(); } catch { }
            }
        }

        /// <summary>
        /// 光強度変更イベント (TrackBar)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void trcEpiVoltage_Scroll(object sender, EventArgs e)
        {
            var device = EpiLamp;
            if (device == null) return;
            if (isUpdating) return;

            try
            {
                // Slider values are raw device steps, so they go to EpiVoltage rather than
                // EpiVoltageReal; the display is refreshed only when the device raises
                // EpiVoltageChanged.
                device.EpiVoltage = trcEpiVoltage.Value;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
                return;
            }
        }

        /// <summary>
        /// 光強度を減らすイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEpiVoltageDec_Click(object sender, EventArgs e)
        {
            var device = EpiLamp;
            if (device == null) return;
            if (isUpdating) return;

            Cursor preWaitCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // The step size is decided by the device; the control updates later from the
                // device's change event.
                device.DecreaseEpiVoltage();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = preWaitCursor;
            }
        }

        /// <summary>
        /// 光強度を増やすイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEpiVoltageInc_Click(object sender, EventArgs e)
        {
            var device = EpiLamp;
            if (device == null) return;
            if (isUpdating) return;

            Cursor preWaitCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                device.IncreaseEpiVoltage();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = preWaitCursor;
            }
        }

        /// <summary>
        /// 光強度を登録値にするイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEpiVoltagePreset_Click(object sender, EventArgs e)
        {
            var device = EpiLamp;
            if (device == null) return;
            if (isUpdating) return;

            Cursor preWaitCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                device.PresetEpiVoltage();
            }
            catch (Exception ex)
            {
                ShowErrorMessage(ex.Message);
            }
            finally
            {
                Cursor.Current = preWaitCursor;
            }
        }

        /// <summary>
        /// エラーメッセージを表示します。
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
		private void ShowErrorMessage(string message)
        {
            // The owning form serves as both the dialog owner and the source of the caption.
            var window = this.FindForm();
            ETMessageBox.Show(window, message, window.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        #endregion Event

        #region Designer

        /// <summary>
        /// 使用中のリソースを解放します。
        /// </summary>
        /// <param name="disposing">マネージリソースを破棄する場合はTrue</param>
        protected override void Dispose(bool disposing)
        {
            // Standard designer disposal; the static bitmaps are shared across instances and are
            // not released here.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout; ApplyResources supplies positions, sizes and text. The ranges
        /// set here (numeric box 0 to 12 with one decimal place, slider 0 to 120 with a tick every
        /// 10) are only defaults until UpdateEpiLampInformation replaces them with the device's
        /// values.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MicEpiLampControl));
            this.grpEpiLamp = new GroupBox();
            this.btnEpiVoltageInc = new Button();
            this.lblEpiVoltageUnit = new Label();
            this.btnEpiVoltagePreset = new Button();
            this.btnEpiVoltageDec = new Button();
            this.nmrEpiVoltage = new CustomNumericUpDown();
            this.trcEpiVoltage = new CustomHorizontalTrackBar();
            this.chkEpiLamp = new CustomCheckBox();
            this.grpEpiLamp.SuspendLayout();
            ((ISupportInitialize)(this.nmrEpiVoltage)).BeginInit();
            ((ISupportInitialize)(this.trcEpiVoltage)).BeginInit();
            this.SuspendLayout();
            // 
            // grpEpiLamp
            // 
            this.grpEpiLamp.Controls.Add(this.btnEpiVoltageInc);
            this.grpEpiLamp.Controls.Add(this.lblEpiVoltageUnit);
            this.grpEpiLamp.Controls.Add(this.btnEpiVoltagePreset);
            this.grpEpiLamp.Controls.Add(this.btnEpiVoltageDec);
            this.grpEpiLamp.Controls.Add(this.nmrEpiVoltage);
            this.grpEpiLamp.Controls.Add(this.trcEpiVoltage);
            this.grpEpiLamp.Controls.Add(this.chkEpiLamp);
            resources.ApplyResources(this.grpEpiLamp, "grpEpiLamp");
            this.grpEpiLamp.Name = "grpEpiLamp";
            this.grpEpiLamp.TabStop = false;
            // 
            // btnEpiVoltageInc
            // 
            resources.ApplyResources(this.btnEpiVoltageInc, "btnEpiVoltageInc");
            this.btnEpiVoltageInc.Name = "btnEpiVoltageInc";
            this.btnEpiVoltageInc.UseVisualStyleBackColor = true;
            this.btnEpiVoltageInc.Click += new EventHandler(this.btnEpiVoltageInc_Click);
            // 
            // lblEpiVoltageUnit
            // 
            resources.ApplyResources(this.lblEpiVoltageUnit, "lblEpiVoltageUnit");
            this.lblEpiVoltageUnit.Name = "lblEpiVoltageUnit";
            // 
            // btnEpiVoltagePreset
            // 
            resources.ApplyResources(this.btnEpiVoltagePreset, "btnEpiVoltagePreset");
            this.btnEpiVoltagePreset.Name = "btnEpiVoltagePreset";
            this.btnEpiVoltagePreset.UseVisualStyleBackColor = true;
            this.btnEpiVoltagePreset.Click += new EventHandler(this.btnEpiVoltagePreset_Click);
            // 
            // btnEpiVoltageDec
            // 
            resources.ApplyResources(this.btnEpiVoltageDec, "btnEpiVoltageDec");
            this.btnEpiVoltageDec.Name = "btnEpiVoltageDec";
            this.btnEpiVoltageDec.UseVisualStyleBackColor = true;
            this.btnEpiVoltageDec.Click += new EventHandler(this.btnEpiVoltageDec_Click);
            // 
            // nmrEpiVoltage
            // 
            this.nmrEpiVoltage.DecimalPlaces = 1;
            resources.ApplyResources(this.nmrEpiVoltage, "nmrEpiVoltage");
            this.nmrEpiVoltage.Maximum = new decimal(new int[] { 12, 0, 0, 0 });
            this.nmrEpiVoltage.Name = "nmrEpiVoltage";
            this.nmrEpiVoltage.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nmrEpiVoltage.ValueChanged += new EventHandler(this.nmrEpiVoltage_ValueChanged);
            // 
            // trcEpiVoltage
            // 
            resources.ApplyResources(this.trcEpiVoltage, "trcEpiVoltage");
            this.trcEpiVoltage.Maximum = 120;
            this.trcEpiVoltage.Name = "trcEpiVoltage";
            this.trcEpiVoltage.TickFrequency = 10;
            this.trcEpiVoltage.Scroll += new EventHandler(this.trcEpiVoltage_Scroll);
            // 
            // chkEpiLamp
            // 
            resources.ApplyResources(this.chkEpiLamp, "chkEpiLamp");
            this.chkEpiLamp.ForeColor = SystemColors.ControlText;
            this.chkEpiLamp.Name = "chkEpiLamp";
            this.chkEpiLamp.UseVisualStyleBackColor = true;
            this.chkEpiLamp.CheckedChanged += new EventHandler(this.chkEpiLamp_CheckedChanged);
            // 
            // MicEpiLampControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.grpEpiLamp);
            this.Name = "MicEpiLampControl";
            resources.ApplyResources(this, "$this");
            this.grpEpiLamp.ResumeLayout(false);
            this.grpEpiLamp.PerformLayout();
            ((ISupportInitialize)(this.nmrEpiVoltage)).EndInit();
            ((ISupportInitialize)(this.trcEpiVoltage)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion Designer
    }
}
