/*
 * A dialog for editing the minimum and maximum integer limits of the X, Y and Z axes held in a
 * DummyStageSettings object. The internal constructor loads the given settings into six numeric
 * controls while autoAdjust is set, so the ValueChanged handler does nothing during loading. While
 * the user edits, the handler keeps each axis's min no greater than its max by moving the partner
 * control. OK checks each pair again, writes the values back into the same settings object and
 * sets DialogResult.OK; Cancel closes without writing anything.
 */
using eTiling.CustomControls;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace eTiling.Stage
{
    public class DummyStageSettingForm : Form
    {
        /// <summary>
        /// Guard flag: true while code itself sets control values, so nudAxis_ValueChanged returns
        /// at once instead of reacting to its own changes.
        /// </summary>
        private bool autoAdjust;

        /// <summary>
        /// Edited in place: OK writes into the instance passed to the internal constructor, so the
        /// caller sees the new limits through its own reference.
        /// </summary>
        private DummyStageSettings settings;
        
        private IContainer components;

        private Label label1;
        private Button btnOK;
        private Button btnCancel;
        private CustomNumericUpDown nudXMin;
        private Label label2;
        private Label label3;
        private Label label4;
        private CustomNumericUpDown nudXMax;
        private Label label5;
        private Label label6;
        private CustomNumericUpDown nudYMin;
        private CustomNumericUpDown nudYMax;
        private Label label7;
        private Label label8;
        private CustomNumericUpDown nudZMin;
        private CustomNumericUpDown nudZMax;

        public DummyStageSettingForm()
        {
            this.InitializeComponent();

            ApplicationUIControlFont.SetApplicationFont(this);
            ApplicationScale.AutoFormScale(this);

            // Widening every control to the full int range before any value is loaded lets any int
            // limit from the settings be shown, and keeps the later (int) casts in btnOK_Click
            // within range.
            this.nudXMin.Minimum = int.MinValue;
            this.nudXMin.Maximum = int.MaxValue;
            this.nudXMax.Minimum = int.MinValue;
            this.nudXMax.Maximum = int.MaxValue;

            this.nudYMin.Minimum = int.MinValue;
            this.nudYMin.Maximum = int.MaxValue;
            this.nudYMax.Minimum = int.MinValue;
            this.nudYMax.Maximum = int.MaxValue;

            this.nudZMin.Minimum = int.MinValue;
            this.nudZMin.Maximum = int.MaxValue;
            this.nudZMax.Minimum = int.MinValue;
            this.nudZMax.Maximum = int.MaxValue;

            // Default instance for the parameterless path; the internal constructor replaces it
            // with the caller's object.
            this.settings = new DummyStageSettings();

        }

        internal DummyStageSettingForm(DummyStageSettings _settings) : this()
        {
            this.settings = _settings;
            // Loading bypasses the min/max adjustment, so stored values arrive unchanged even when
            // a stored min exceeds its max.
            this.autoAdjust = true;
            try
            {
                this.nudXMin.Value = this.settings.XAxisMin;
                this.nudXMax.Value = this.settings.XAxisMax;

                this.nudYMin.Value = this.settings.YAxisMin;
                this.nudYMax.Value = this.settings.YAxisMax;

                this.nudZMin.Value = this.settings.ZAxisMin;
                this.nudZMax.Value = this.settings.ZAxisMax;
            }
            finally
            {
                // Reset in finally so the adjustment handler works again even if loading throws.
                autoAdjust = false;                
            }
        }              

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Needed despite the handler because loaded values skip it: stored XMin 10 and XMax 5
            // show this message, focus XMin and keep the dialog open.
            if (this.nudXMin.Value > this.nudXMax.Value)
            {
                ETMessageBox.Show("Please reinput");
                nudXMin.Focus();
                return;
            }

            if (this.nudYMin.Value > this.nudYMax.Value)
            {
                ETMessageBox.Show("Please reinput");
                nudYMin.Focus();
                return;
            }

            if (this.nudZMin.Value > this.nudZMax.Value)
            {
                ETMessageBox.Show("Please reinput");
                nudZMin.Focus();
                return;
            }

            this.settings.XAxisMin = (int)this.nudXMin.Value;
            this.settings.XAxisMax = (int)this.nudXMax.Value;

            this.settings.YAxisMin = (int)this.nudYMin.Value;
            this.settings.YAxisMax = (int)this.nudYMax.Value;

            this.settings.ZAxisMin = (int)this.nudZMin.Value;
            this.settings.ZAxisMax = (int)this.nudZMax.Value;

            // Setting DialogResult on a modal form closes it and reports OK to the caller.
            this.DialogResult = DialogResult.OK;
        }

        private void nudAxis_ValueChanged(object sender, EventArgs e)
        {
            if (this.autoAdjust)
            {
                return;
            }
            
            // Set before moving the partner control so that change does not run this handler
            // again.
            this.autoAdjust = true;
            try
            {
                if (sender == nudXMin)
                {
                    // Example: XMax 5, user sets XMin to 8, so XMax becomes 8; if XMin were 3,
                    // XMax would stay 5.
                    this.nudXMax.Value = Math.Max(nudXMax.Value, nudXMin.Value);
                }
                else if (sender == this.nudXMax)
                {
                    // Example: XMin 8, user sets XMax to 3, so XMin drops to 3.
                    this.nudXMin.Value = Math.Min(nudXMax.Value, nudXMin.Value);
                }
                else if (sender == nudYMin)
                {
                    this.nudYMax.Value = Math.Max(nudYMax.Value, nudYMin.Value);
                }
                else if (sender == this.nudYMax)
                {
                    this.nudYMin.Value = Math.Min(nudYMax.Value, nudYMin.Value);
                }
                else if (sender == nudZMin)
                {
                    this.nudZMax.Value = Math.Max(nudZMax.Value, nudZMin.Value);
                }
                else if (sender == this.nudZMax)
                {
                    this.nudZMin.Value = Math.Min(nudZMax.Value, nudZMin.Value);
                }                
            }
            finally
            {
                this.autoAdjust = false;
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            label1 = new Label();
            btnOK = new Button();
            btnCancel = new Button();
            nudXMin = new CustomNumericUpDown();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            nudXMax = new CustomNumericUpDown();
            label5 = new Label();
            label6 = new Label();
            nudYMin = new CustomNumericUpDown();
            nudYMax = new CustomNumericUpDown();
            label7 = new Label();
            label8 = new Label();
            nudZMin = new CustomNumericUpDown();
            nudZMax = new CustomNumericUpDown();
            ((System.ComponentModel.ISupportInitialize)nudXMin).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudXMax).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudYMin).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudYMax).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudZMin).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudZMax).BeginInit();
            SuspendLayout();
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(23, 38);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(35, 12);
            label1.TabIndex = 0;
            label1.Text = "XAxis";
            btnOK.Location = new System.Drawing.Point(180, 126);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 23);
            btnOK.TabIndex = 6;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += new EventHandler(btnOK_Click);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(261, 126);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            nudXMin.Location = new System.Drawing.Point(72, 34);
            nudXMin.Name = "nudXMin";
            nudXMin.Size = new System.Drawing.Size(120, 19);
            nudXMin.TabIndex = 0;
            nudXMin.TextAlign = HorizontalAlignment.Right;
            nudXMin.ValueChanged += new EventHandler(nudAxis_ValueChanged);
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(113, 17);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(23, 12);
            label2.TabIndex = 0;
            label2.Text = "Min";
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(200, 38);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(11, 12);
            label3.TabIndex = 0;
            label3.Text = "-";
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(259, 17);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(26, 12);
            label4.TabIndex = 0;
            label4.Text = "Max";
            nudXMax.Location = new System.Drawing.Point(218, 34);
            nudXMax.Name = "nudXMax";
            nudXMax.Size = new System.Drawing.Size(120, 19);
            nudXMax.TabIndex = 1;
            nudXMax.TextAlign = HorizontalAlignment.Right;
            nudXMax.ValueChanged += new EventHandler(nudAxis_ValueChanged);
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(23, 63);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(35, 12);
            label5.TabIndex = 0;
            label5.Text = "YAxis";
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(200, 63);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(11, 12);
            label6.TabIndex = 0;
            label6.Text = "-";
            nudYMin.Location = new System.Drawing.Point(72, 59);
            nudYMin.Name = "nudYMin";
            nudYMin.Size = new System.Drawing.Size(120, 19);
            nudYMin.TabIndex = 2;
            nudYMin.TextAlign = HorizontalAlignment.Right;
            nudYMin.ValueChanged += new EventHandler(nudAxis_ValueChanged);
            nudYMax.Location = new System.Drawing.Point(218, 59);
            nudYMax.Name = "nudYMax";
            nudYMax.Size = new System.Drawing.Size(120, 19);
            nudYMax.TabIndex = 3;
            nudYMax.TextAlign = HorizontalAlignment.Right;
            nudYMax.ValueChanged += new EventHandler(nudAxis_ValueChanged);
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(23, 88);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(35, 12);
            label7.TabIndex = 0;
            label7.Text = "ZAxis";
            label8.AutoSize = true;
            label8.Location = new System.Drawing.Point(200, 88);
            label8.Name = "label8";
            label8.Size = new System.Drawing.Size(11, 12);
            label8.TabIndex = 0;
            label8.Text = "-";
            nudZMin.Location = new System.Drawing.Point(72, 84);
            nudZMin.Name = "nudZMin";
            nudZMin.Size = new System.Drawing.Size(120, 19);
            nudZMin.TabIndex = 4;
            nudZMin.TextAlign = HorizontalAlignment.Right;
            nudZMin.ValueChanged += new EventHandler(nudAxis_ValueChanged);
            nudZMax.Location = new System.Drawing.Point(218, 84);
            nudZMax.Name = "nudZMax";
            nudZMax.Size = new System.Drawing.Size(120, 19);
            nudZMax.TabIndex = 5;
            nudZMax.TextAlign = HorizontalAlignment.Right;
            nudZMax.ValueChanged += new EventHandler(nudAxis_ValueChanged);
            AutoScaleMode = AutoScaleMode.None;
            base.ClientSize = new System.Drawing.Size(355, 161);
            Controls.Add(nudZMax);
            Controls.Add(nudYMax);
            Controls.Add(nudXMax);
            Controls.Add(nudZMin);
            Controls.Add(nudYMin);
            Controls.Add(nudXMin);
            Controls.Add(label8);
            Controls.Add(btnCancel);
            Controls.Add(label6);
            Controls.Add(btnOK);
            Controls.Add(label3);
            Controls.Add(label7);
            Controls.Add(label4);
            Controls.Add(label5);
            Controls.Add(label2);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DummyStageSettingForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "DummyStageSettingForm";
            ((System.ComponentModel.ISupportInitialize)nudXMin).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudXMax).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudYMin).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudYMax).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudZMin).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudZMax).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
