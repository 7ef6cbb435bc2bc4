/*
 * Provides the object-size input for the background-removal dialog: a track bar holding the size
 * in pixels and a numeric box showing that size multiplied by the image calibration. Initialize
 * must be called before use. It sets both ranges, the starting value, the decimal places and the
 * min/max labels, and attaches a watcher so typed text is applied after a pause. Moving the track
 * bar updates the numeric box and raises ValueChanged, and a change in the numeric box is
 * converted back to pixels and pushed into the track bar. The valueChanging flag stops a
 * programmatic update of the numeric box from being fed back into the track bar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace eTiling
{
    public class FormBackRemoveObjectSizeControl : UserControl
    {
        /// <summary>
        /// Set while code writes the numeric box, so nudObjectSize_ValueChanged returns early
        /// instead of writing the change back.
        /// </summary>
        private bool valueChanging;
        private TextChangeWatcher textChangeWatcher;

        /// <summary>
        /// Size of one pixel in the displayed unit: numeric value = pixels × calibration.
        /// </summary>
        private double calibration = 1;

        private System.ComponentModel.IContainer components;
        private Label lblObjectSizeMax;
        private Label lblObjectSizeMin;
        private Label label1;
        private Label lblUnit;
        private CustomControls.CustomNumericUpDown nudObjectSize;
        private CustomControls.CustomHorizontalTrackBar trackBarSize;
        private Label lblSizePixel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormBackRemoveObjectSizeControl()
        {
            InitializeComponent();

            if (!UIDesignMode.IsDesignMode)
            {
                // Raised from the designer's limit of 1024; Initialize sets the range it is given.
                this.trackBarSize.Maximum = int.MaxValue;
                this.nudObjectSize.Maximum = Decimal.MaxValue;
            }
        }

        /// <summary>
        /// 後始末
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (this.textChangeWatcher != null)
            {
                this.textChangeWatcher.Dispose();
                this.textChangeWatcher = null;
            }

            base.Dispose(disposing);
        }

        #region イベント
        /// <summary>
        /// 値変更イベント
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// 値
        /// </summary>
        public int Value
        {
            // Always the pixel count from the track bar, never the calibrated number.
            get { return this.trackBarSize.Value; }
        }

        #endregion

        /// <summary>
        /// リソースデータを基に各コントロールを初期化します。
        /// </summary>
        /// <param name="calibration">画像のキャリブレーション</param>
        /// <param name="calibrationUnit">画像のキャリブレーション単位</param>
        /// <param name="maxValue">変更可能な最大値</param>
        /// <param name="defaultValue">初期値</param>
        public void Initialize(double calibration, string calibrationUnit, int maxValue, int defaultValue)
        {
            if (UIDesignMode.IsDesignMode)
            {
                return;
            }

            this.valueChanging = true;
            try
            {
                // An out-of-range default falls back to the middle of 1..maxValue, e.g. maxValue
                // 800 gives (799 / 2) + 1 = 400.
                if (defaultValue < 1 || defaultValue > maxValue)
                {
                    defaultValue = ((maxValue - 1) / 2) + 1;
                }

                // TrackBar
                this.lblUnit.Text = calibrationUnit;

                this.calibration = calibration;

                // The limits come before the values: setting the track bar's value updates the
                // numeric box, which must already take the calibrated range.
                this.nudObjectSize.Minimum = Convert.ToDecimal(this.calibration);
                // E.g. calibration 0.5 and maxValue 640 give a numeric range of 0.5 to 320.
                this.nudObjectSize.Maximum = Convert.ToDecimal(this.calibration * maxValue);
                this.trackBarSize.Minimum = 1;
                this.trackBarSize.Maximum = maxValue;

                this.trackBarSize.Value = defaultValue;
                this.nudObjectSize.Value = Convert.ToDecimal(this.calibration * defaultValue);

                // Adds decimal places until one calibration step is visible. Calibration 0.0005
                // with 2 places goes to 3 (0.0005 < 0.01), then 4 (0.0005 < 0.001), then stops
                // because 0.0005 is not below 0.0001. Places are only added, never removed.
                while (this.calibration < Math.Pow(0.1, this.nudObjectSize.DecimalPlaces))
                {
                    this.nudObjectSize.DecimalPlaces++;
                }
                // Each arrow step moves by exactly one pixel's worth.
                this.nudObjectSize.Increment = Convert.ToDecimal(this.calibration);

                // Labels use at least three decimals and show the pixel count in brackets, e.g.
                // calibration 0.5 over 1..640 gives "0.500(1)" and "320.000(640)".
                int decimalPlaces = Math.Max(3, this.nudObjectSize.DecimalPlaces);
                String formatString = "{0:F" + decimalPlaces.ToString() + "}" + "({1})";
                this.lblObjectSizeMin.Text = string.Format(formatString, this.trackBarSize.Minimum * this.calibration, this.trackBarSize.Minimum);
                this.lblObjectSizeMax.Text = string.Format(formatString, this.trackBarSize.Maximum *this.calibration, this.trackBarSize.Maximum);
            }
            finally
            {
                this.valueChanging = false;
            }

            // 指定時間の間にキー入力が無かった場合、内容を即時反映させる
            if (textChangeWatcher == null)
            {
                // Created on the first call only, so a later Initialize does not attach a second
                // handler.
                this.textChangeWatcher = new TextChangeWatcher(this.nudObjectSize);
                this.textChangeWatcher.Timeout = 500;
                this.textChangeWatcher.TextChanged += new EventHandler<ValuedEventArgs<Control>>(this.nudObjectSize_ValueChanged);
            }
        }

        private void UpdateSizePixelLabel()
        {
            this.lblSizePixel.Text = this.trackBarSize.Value.ToString();
        }

        /// <summary>
        /// TracBarの値変更
        /// </summary>
        private void trackBarSize_ValueChanged(object sender, EventArgs e)
        {
            if (UIDesignMode.IsDesignMode)
            {
                return;
            }

            // The flag makes the numeric box's own change handler return instead of setting the
            // track bar again.
            this.valueChanging = true;
            try
            {
                this.UpdateSizePixelLabel();
                // E.g. 7 pixels at calibration 0.5 gives 3.5; the box is written only when it
                // differs.
                Decimal val = Convert.ToDecimal(this.trackBarSize.Value * this.calibration);
                if (this.nudObjectSize.Value != val)
                {
                    this.nudObjectSize.Value = val;
                }
            }
            finally
            {
                this.valueChanging = false;
            }

            // Raised for every track bar change, including changes that start in the numeric box.
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 値変更
        /// </summary>
        private void nudObjectSize_ValueChanged(object sender, EventArgs e)
        {
            if (UIDesignMode.IsDesignMode)
            {
                return;
            }

            if (this.valueChanging)
            {
                return;
            }
            // Converts back to pixels, rounding halves away from zero: 3.75 at calibration 0.5
            // gives 7.5, which rounds to 8.
            int val = (int)Math.Round((double)this.nudObjectSize.Value / this.calibration, MidpointRounding.AwayFromZero);

            // Clamps to the track bar range, so 0 becomes 1 and anything above the maximum becomes
            // the maximum.
            val = Math.Max(this.trackBarSize.Minimum, val);
            val = Math.Min(this.trackBarSize.Maximum, val);

            // When the pixel value changes, trackBarSize_ValueChanged runs, resets the box to the
            // exact multiple (8 × 0.5 = 4.0 in the example) and raises ValueChanged.
            this.trackBarSize.Value = val;

        }

        private void InitializeComponent()
        {
            this.lblObjectSizeMax = new System.Windows.Forms.Label();
            this.lblObjectSizeMin = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblUnit = new System.Windows.Forms.Label();
            this.nudObjectSize = new eTiling.CustomControls.CustomNumericUpDown();
            this.trackBarSize = new eTiling.CustomControls.CustomHorizontalTrackBar();
            this.lblSizePixel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.nudObjectSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSize)).BeginInit();
            this.SuspendLayout();
            // 
            // lblObjectSizeMax
            // 
            this.lblObjectSizeMax.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblObjectSizeMax.Location = new System.Drawing.Point(157, 49);
            this.lblObjectSizeMax.Name = "lblObjectSizeMax";
            this.lblObjectSizeMax.Size = new System.Drawing.Size(116, 12);
            this.lblObjectSizeMax.TabIndex = 11;
            this.lblObjectSizeMax.Text = "1.024(1024)";
            this.lblObjectSizeMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblObjectSizeMin
            // 
            this.lblObjectSizeMin.AutoSize = true;
            this.lblObjectSizeMin.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblObjectSizeMin.Location = new System.Drawing.Point(4, 49);
            this.lblObjectSizeMin.Name = "lblObjectSizeMin";
            this.lblObjectSizeMin.Size = new System.Drawing.Size(45, 12);
            this.lblObjectSizeMin.TabIndex = 12;
            this.lblObjectSizeMin.Text = "0.001(1)";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(375, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 12);
            this.label1.TabIndex = 10;
            this.label1.Text = "(pixel)";
            // 
            // lblUnit
            // 
            this.lblUnit.AutoSize = true;
            this.lblUnit.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblUnit.Location = new System.Drawing.Point(375, 7);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(20, 12);
            this.lblUnit.TabIndex = 9;
            this.lblUnit.Text = "um";
            // 
            // nudObjectSize
            // 
            this.nudObjectSize.DecimalPlaces = 2;
            this.nudObjectSize.Location = new System.Drawing.Point(279, 4);
            this.nudObjectSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudObjectSize.Name = "nudObjectSize";
            this.nudObjectSize.Size = new System.Drawing.Size(90, 19);
            this.nudObjectSize.TabIndex = 8;
            this.nudObjectSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.nudObjectSize.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.nudObjectSize.ValueChanged += new System.EventHandler(this.nudObjectSize_ValueChanged);
            // 
            // trackBarSize
            // 
            this.trackBarSize.AutoSize = false;
            this.trackBarSize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.trackBarSize.LargeChange = 1;
            this.trackBarSize.Location = new System.Drawing.Point(4, 4);
            this.trackBarSize.Maximum = 1024;
            this.trackBarSize.Minimum = 1;
            this.trackBarSize.Name = "trackBarSize";
            this.trackBarSize.Size = new System.Drawing.Size(269, 32);
            this.trackBarSize.TabIndex = 7;
            this.trackBarSize.TickFrequency = 20;
            this.trackBarSize.Value = 1;
            this.trackBarSize.ValueChanged += new System.EventHandler(this.trackBarSize_ValueChanged);
            // 
            // lblSizePixel
            // 
            this.lblSizePixel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblSizePixel.Location = new System.Drawing.Point(279, 30);
            this.lblSizePixel.Name = "lblSizePixel";
            this.lblSizePixel.Size = new System.Drawing.Size(90, 12);
            this.lblSizePixel.TabIndex = 10;
            this.lblSizePixel.Text = "1024";
            this.lblSizePixel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // FormBackRemoveObjectSizeControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.lblObjectSizeMax);
            this.Controls.Add(this.lblObjectSizeMin);
            this.Controls.Add(this.lblSizePixel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.nudObjectSize);
            this.Controls.Add(this.trackBarSize);
            this.Name = "FormBackRemoveObjectSizeControl";
            this.Size = new System.Drawing.Size(425, 73);
            ((System.ComponentModel.ISupportInitialize)(this.nudObjectSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
