/*
 * This dialog derives a length-per-pixel calibration from a reference line the user draws on an
 * image and from the real length the user types for that line. The constructor gives the image
 * pointer to a CalibrationPanel, fills in the suggested name and the default unit, and keeps the
 * list of names already in use. The zoom, snap, line colour and auxiliary line length controls
 * only pass their settings on to that panel. While the mouse moves, the line's pixel length and a
 * provisional value are shown. On OK the name, both end points and the typed length are checked,
 * and only after every check passes are the three public properties set. Each failed check resets
 * DialogResult to None, so the dialog stays open.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using MiraTo.Imaging;
using eTiling.Calibration;
using eTiling.Resources;
using eTiling.CustomControls;

namespace eTiling
{
	/// <summary>
	/// Calibration ダイアログの概要です。
	/// </summary>
	public class FormCalibration : Form
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupXequalY;
		private System.Windows.Forms.TextBox textLength;
		private CustomComboBox comboUnit;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Label labelLength;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.TextBox textName;
		private CustomCheckBox checkAutoFit;
		private CustomHorizontalTrackBar trackMagnification;
		private System.Windows.Forms.Button buttonMinus;
		private System.Windows.Forms.Button buttonPlus;
		private CalibrationPanel imagePanel;
		private System.Windows.Forms.Label labelUnit;
		private System.Windows.Forms.GroupBox groupLine;
		private System.Windows.Forms.Panel panelColor;
		private System.Windows.Forms.Label labelColor;
		private System.Windows.Forms.Label labelLineLength;
		private CustomNumericUpDown numericLength;
		private System.Windows.Forms.Label labelPixelLength;
		private System.Windows.Forms.Label labelLengthPerPixel;
		private System.Windows.Forms.TextBox textValue;
		private System.Windows.Forms.TextBox textPixelLength;
		private CustomCheckBox checkAutoSnap;
		private double _calibrationValue = 0;
		private string _calibrationName;
		private int _calibrationUnitIndex;
		/// <summary>
		/// This holds the names already in use; buttonOK_Click rejects a name only on an exact,
		/// case-sensitive match. It must not be null, since Array.IndexOf throws on a null array.
		/// </summary>
		private string[] _calibrationNameList;

		#region 公開プロパティ
		/// <summary>
		/// This is the reference length divided by the line's pixel length, in the unit chosen in
		/// comboUnit; it stays 0 until OK succeeds.
		/// </summary>
		public double CalibrationValue
		{
			get { return _calibrationValue; }
		}
		/// <summary>
		/// This is null until OK succeeds, because the field has no initializer.
		/// </summary>
		public string CalibrationName
		{
			get { return _calibrationName; }
		}
		/// <summary>
		/// This is 0 until OK succeeds. After that it is comboUnit's index at the moment OK was
		/// accepted.
		/// </summary>
		public int CalibrationUnitIndex
		{
			get { return _calibrationUnitIndex; }
		}
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FormCalibration(IntPtr pImageData, string strCalibrationName, string[] calibrationNameList)
		{
			// This must run first, because every control used below is created here.
			InitializeComponent();

			//画像表示
			imagePanel.pImageData = pImageData;
			imagePanel.UpdateImage();
			// An AutoZoom of 0 matches checkAutoFit, which starts unchecked and maps unchecked to
			// 0 in its handler.
			imagePanel.AutoZoom = 0;
			// This syncs the line colour with the swatch, replacing the Black set in the designer.
			imagePanel.LineRoiColor = panelColor.BackColor;

			// If the suggested name is already in the name list, OK keeps failing until the user
			// edits it.
			textName.Text = strCalibrationName;
			// The selected index is returned unchanged as CalibrationUnitIndex.
			comboUnit.SelectedIndex = 0;
			_calibrationNameList = calibrationNameList;

			//アプリケーション初期化
			ApplicationUIControlFont.SetApplicationFont(this);
			ApplicationScale.AutoFormScale(this);
		}
		#endregion

		#region プロテクト メソッド
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The container is disposed only on an explicit Dispose, not when the finalizer calls
			// with false.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormCalibration));
            this.groupXequalY = new System.Windows.Forms.GroupBox();
            this.labelUnit = new System.Windows.Forms.Label();
            this.textName = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.comboUnit = new eTiling.CustomControls.CustomComboBox();
            this.labelLength = new System.Windows.Forms.Label();
            this.textLength = new System.Windows.Forms.TextBox();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.checkAutoFit = new eTiling.CustomControls.CustomCheckBox();
            this.trackMagnification = new eTiling.CustomControls.CustomHorizontalTrackBar();
            this.buttonMinus = new System.Windows.Forms.Button();
            this.buttonPlus = new System.Windows.Forms.Button();
            this.groupLine = new System.Windows.Forms.GroupBox();
            this.numericLength = new eTiling.CustomControls.CustomNumericUpDown();
            this.labelLineLength = new System.Windows.Forms.Label();
            this.labelColor = new System.Windows.Forms.Label();
            this.panelColor = new System.Windows.Forms.Panel();
            this.labelPixelLength = new System.Windows.Forms.Label();
            this.labelLengthPerPixel = new System.Windows.Forms.Label();
            this.textValue = new System.Windows.Forms.TextBox();
            this.textPixelLength = new System.Windows.Forms.TextBox();
            this.checkAutoSnap = new eTiling.CustomControls.CustomCheckBox();
            this.imagePanel = new CalibrationPanel();
            this.groupXequalY.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackMagnification)).BeginInit();
            this.groupLine.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericLength)).BeginInit();
            this.SuspendLayout();
            // 
            // groupXequalY
            // 
            resources.ApplyResources(this.groupXequalY, "groupXequalY");
            this.groupXequalY.Controls.Add(this.labelUnit);
            this.groupXequalY.Controls.Add(this.textName);
            this.groupXequalY.Controls.Add(this.labelName);
            this.groupXequalY.Controls.Add(this.comboUnit);
            this.groupXequalY.Controls.Add(this.labelLength);
            this.groupXequalY.Controls.Add(this.textLength);
            this.groupXequalY.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupXequalY.Name = "groupXequalY";
            this.groupXequalY.TabStop = false;
            // 
            // labelUnit
            // 
            this.labelUnit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelUnit, "labelUnit");
            this.labelUnit.Name = "labelUnit";
            // 
            // textName
            // 
            resources.ApplyResources(this.textName, "textName");
            this.textName.Name = "textName";
            // 
            // labelName
            // 
            this.labelName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // comboUnit
            // 
            this.comboUnit.Items.AddRange(new object[] {
            resources.GetString("comboUnit.Items"),
            resources.GetString("comboUnit.Items1"),
            resources.GetString("comboUnit.Items2"),
            resources.GetString("comboUnit.Items3"),
            resources.GetString("comboUnit.Items4"),
            resources.GetString("comboUnit.Items5"),
            resources.GetString("comboUnit.Items6"),
            resources.GetString("comboUnit.Items7"),
            resources.GetString("comboUnit.Items8")});
            resources.ApplyResources(this.comboUnit, "comboUnit");
            this.comboUnit.Name = "comboUnit";
            // 
            // labelLength
            // 
            this.labelLength.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.labelLength, "labelLength");
            this.labelLength.Name = "labelLength";
            // 
            // textLength
            // 
            resources.ApplyResources(this.textLength, "textLength");
            this.textLength.Name = "textLength";
            this.textLength.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textLength_KeyPress);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // checkAutoFit
            // 
            resources.ApplyResources(this.checkAutoFit, "checkAutoFit");
            this.checkAutoFit.Name = "checkAutoFit";
            this.checkAutoFit.CheckedChanged += new System.EventHandler(this.checkAutoFit_CheckedChanged);
            // 
            // trackMagnification
            // 
            resources.ApplyResources(this.trackMagnification, "trackMagnification");
            this.trackMagnification.Maximum = 20;
            this.trackMagnification.Minimum = -20;
            this.trackMagnification.Name = "trackMagnification";
            this.trackMagnification.ValueChanged += new System.EventHandler(this.trackMagnification_ValueChanged);
            // 
            // buttonMinus
            // 
            resources.ApplyResources(this.buttonMinus, "buttonMinus");
            this.buttonMinus.Name = "buttonMinus";
            this.buttonMinus.Click += new System.EventHandler(this.buttonMinus_Click);
            // 
            // buttonPlus
            // 
            resources.ApplyResources(this.buttonPlus, "buttonPlus");
            this.buttonPlus.Name = "buttonPlus";
            this.buttonPlus.Click += new System.EventHandler(this.buttonPlus_Click);
            // 
            // groupLine
            // 
            resources.ApplyResources(this.groupLine, "groupLine");
            this.groupLine.Controls.Add(this.numericLength);
            this.groupLine.Controls.Add(this.labelLineLength);
            this.groupLine.Controls.Add(this.labelColor);
            this.groupLine.Controls.Add(this.panelColor);
            this.groupLine.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupLine.Name = "groupLine";
            this.groupLine.TabStop = false;
            // 
            // numericLength
            // 
            resources.ApplyResources(this.numericLength, "numericLength");
            this.numericLength.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericLength.Name = "numericLength";
            this.numericLength.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.numericLength.ValueChanged += new System.EventHandler(this.numericLength_ValueChanged);
            // 
            // labelLineLength
            // 
            resources.ApplyResources(this.labelLineLength, "labelLineLength");
            this.labelLineLength.Name = "labelLineLength";
            // 
            // labelColor
            // 
            resources.ApplyResources(this.labelColor, "labelColor");
            this.labelColor.Name = "labelColor";
            // 
            // panelColor
            // 
            this.panelColor.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.panelColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.panelColor, "panelColor");
            this.panelColor.Name = "panelColor";
            this.panelColor.Click += new System.EventHandler(this.panelColor_Click);
            // 
            // labelPixelLength
            // 
            resources.ApplyResources(this.labelPixelLength, "labelPixelLength");
            this.labelPixelLength.Name = "labelPixelLength";
            // 
            // labelLengthPerPixel
            // 
            resources.ApplyResources(this.labelLengthPerPixel, "labelLengthPerPixel");
            this.labelLengthPerPixel.Name = "labelLengthPerPixel";
            // 
            // textValue
            // 
            resources.ApplyResources(this.textValue, "textValue");
            this.textValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textValue.Name = "textValue";
            this.textValue.ReadOnly = true;
            // 
            // textPixelLength
            // 
            resources.ApplyResources(this.textPixelLength, "textPixelLength");
            this.textPixelLength.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textPixelLength.Name = "textPixelLength";
            this.textPixelLength.ReadOnly = true;
            // 
            // checkAutoSnap
            // 
            resources.ApplyResources(this.checkAutoSnap, "checkAutoSnap");
            this.checkAutoSnap.Checked = true;
            this.checkAutoSnap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkAutoSnap.Name = "checkAutoSnap";
            this.checkAutoSnap.CheckedChanged += new System.EventHandler(this.checkAutoSnap_CheckedChanged);
            // 
            // imagePanel
            // 
            this.imagePanel.AdditionalLineLength = 50;
            resources.ApplyResources(this.imagePanel, "imagePanel");
            this.imagePanel.AutoSnap = true;
            this.imagePanel.AutoZoom = 0;
            this.imagePanel.BackColor = System.Drawing.SystemColors.ControlDark;
            this.imagePanel.Cursor = System.Windows.Forms.Cursors.Cross;
            this.imagePanel.FrameColor = System.Drawing.Color.Red;
            this.imagePanel.GridLineHorizontalInterval = 100;
            this.imagePanel.GridLinesVisible = false;
            this.imagePanel.GridLineVerticalInterval = 100;
            this.imagePanel.HighSpeedDrawMode = false;
            this.imagePanel.LineRoiColor = System.Drawing.Color.Black;
            this.imagePanel.Name = "imagePanel";
            this.imagePanel.OverlapRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.imagePanel.ResizeScale = 1D;
            this.imagePanel.ROI = new System.Drawing.Rectangle(0, 0, 0, 0);
            this.imagePanel.RoiColor = System.Drawing.Color.Orange;
            this.imagePanel.RoiWidth = 0;
            this.imagePanel.ScaleAppear = null;
            this.imagePanel.SourceImageCalibration = 1D;
            this.imagePanel.VisibleFrame = false;
            this.imagePanel.VisibleScale = false;
            this.imagePanel.Zoom = 1D;
            this.imagePanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.imagePanel_MouseMove);
            // 
            // FormCalibration
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.checkAutoSnap);
            this.Controls.Add(this.textPixelLength);
            this.Controls.Add(this.textValue);
            this.Controls.Add(this.labelLengthPerPixel);
            this.Controls.Add(this.labelPixelLength);
            this.Controls.Add(this.groupLine);
            this.Controls.Add(this.imagePanel);
            this.Controls.Add(this.buttonPlus);
            this.Controls.Add(this.buttonMinus);
            this.Controls.Add(this.trackMagnification);
            this.Controls.Add(this.checkAutoFit);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupXequalY);
            this.Name = "FormCalibration";
            this.Load += new System.EventHandler(this.FormCalibration_Load);
            this.groupXequalY.ResumeLayout(false);
            this.groupXequalY.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackMagnification)).EndInit();
            this.groupLine.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericLength)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region イベント処理

		/// <summary>
		/// 自動フィットボタン、Checkedプロパティが変化したとき
		/// </summary>
		private void checkAutoFit_CheckedChanged(object sender, EventArgs e)
		{
			//自動フィット
			if (checkAutoFit.Checked) {
				imagePanel.AutoZoom = 1; //倍率をパネルに合わせる
			} else {
				imagePanel.AutoZoom = 0; //倍率を固定にする
			}
			// The image is redrawn in both branches, so switching auto fit off also refreshes at
			// the fixed zoom.
			imagePanel.UpdateImage();

		}

		/// <summary>
		/// トラックバー、値が変化したとき
		/// </summary>
		private void trackMagnification_ValueChanged(object sender, EventArgs e)
		{
			//自動フィットを解除
			checkAutoFit.Checked = false;	
			//トラックバーの値から倍率を算出
			if (trackMagnification.Value == 0) {
				imagePanel.Zoom = 1;
			} else if (0 < trackMagnification.Value) {
				// Positive steps grow the zoom quadratically: value 5 gives (1 + 1)² = 4 and the
				// maximum 20 gives 25.
				imagePanel.Zoom = Math.Pow(1 + (double)trackMagnification.Value / 5, 2);
			} else if (trackMagnification.Value < 0) {
				// Negative steps shrink the zoom as a reciprocal, so -1 gives 0.5 and the minimum
				// -20 gives 1/21; both branches meet at 1 around zero.
				imagePanel.Zoom = -1.0 / (trackMagnification.Value - 1);
			}
		}

		/// <summary>
		/// -ボタン
		/// </summary>
		private void buttonMinus_Click(object sender, EventArgs e)
		{
			// The guard keeps Value inside Minimum..Maximum, since TrackBar throws when set out of
			// range.
			if (trackMagnification.Minimum < trackMagnification.Value) {
				// Changing Value raises ValueChanged, which also turns auto fit off.
				trackMagnification.Value -= 1;
			}
		}


		/// <summary>
		/// +ボタン
		/// </summary>
		private void buttonPlus_Click(object sender, EventArgs e)
		{
			if (trackMagnification.Value < trackMagnification.Maximum) {
				// Like the minus button, each click raises ValueChanged, so this also clears auto
				// fit and recomputes the zoom.
				trackMagnification.Value += 1;
			}
		}

		/// <summary>
		/// イベント処理:マウス移動
		/// </summary>
		private void imagePanel_MouseMove(object sender, MouseEventArgs e)
		{
			// A coordinate of -1 means no reference line has been drawn yet, so there is nothing
			// to measure.
			if (imagePanel.StartPoint.X == (-1) || 
				imagePanel.StartPoint.Y == (-1) || 
				imagePanel.EndPoint.X == (-1) ||
				imagePanel.EndPoint.Y == (-1) 
				)
			{
				// The text boxes keep whatever values they last showed.
				return;
			}
			int w = imagePanel.EndPoint.X - imagePanel.StartPoint.X;
			int h = imagePanel.EndPoint.Y - imagePanel.StartPoint.Y;
			// The pixel length is the Euclidean distance between the end points; for example, w =
			// 30 and h = 40 give 50.
			double length = Math.Sqrt((double)(w * w + h * h));
			// This holds the typed reference length; for example, 10 over a 50-pixel line gives
			// 0.2 per pixel, which FormatToDisplayValue then formats.
			double user;
			// InvariantInfo makes '.' the decimal separator on every culture, matching the only
			// separator the key filter lets through.
			if ((double.TryParse(textLength.Text, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out user) == false) ||
				length <= 0)
			{
				// A parse failure, such as an empty box or "1.2.3", leaves the displayed values
				// unchanged. Length can only be 0 here, when the two points coincide, since a
				// square root is never negative.
				return;
			}
			//１ピクセル毎の長さの計算
		    double calibration = user / length;
            // This shows up to six decimals with no padding, so 50 displays as "50" and 12.5 as
            // "12.5".
            textPixelLength.Text = length.ToString("#.######");
			//表示形式に合わせる
			textValue.Text = CalibrationFormat.FormatToDisplayValue(calibration);
		}

		/// <summary>
		/// 補助線の色
		/// </summary>
		private void panelColor_Click(object sender, EventArgs e)
		{
			// The dialog opens on the current swatch colour, so Cancel leaves both colours as they
			// were.
			CustomColorDialog colorDialog = new CustomColorDialog();
			colorDialog.Color = panelColor.BackColor;
			if (colorDialog.ShowDialog((Control)sender) == DialogResult.OK)
			{
				panelColor.BackColor = colorDialog.Color;
				// The swatch and the panel's line colour are updated together, and Invalidate
				// repaints the line in its new colour.
				imagePanel.LineRoiColor = panelColor.BackColor;
				imagePanel.Invalidate();
			}
			// The dialog is disposed whatever result ShowDialog returned.
			colorDialog.Dispose();
		}

		/// <summary>
		/// 補助線の長さ
		/// </summary>
		private void numericLength_ValueChanged(object sender, EventArgs e)
		{
			// numericLength runs from 0 to 1000 and starts at 50, the same as the designer's
			// AdditionalLineLength. The cast drops any fraction.
			imagePanel.AdditionalLineLength = (int)numericLength.Value;
			imagePanel.Invalidate();
		}

		/// <summary>
		/// 基準線の長さ、キー入力時処理
		/// </summary>
		private void textLength_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only digits, '.' and backspace (char 8) reach the text box; every other key is
			// swallowed.
			if ((e.KeyChar < '0') || ('9' < e.KeyChar))
			{
				if ((e.KeyChar != '.') && (e.KeyChar != (char)8))
				{
					// Handled stops the character from reaching the text box. Pasted text is not
					// filtered by this handler, so both parsers still rely on TryParse.
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// 「OK」ボタンクリック時
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			//同じキャリブレーション名があった時
			if (Array.IndexOf(_calibrationNameList, textName.Text) >= 0) {
				// This check runs first, so a duplicate name is reported even when no line has
				// been drawn yet.
				ETMessageBox.Show(this, MessageResource.SameCalibrationName, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// buttonOK carries DialogResult.OK, so without resetting to None the dialog would
				// close despite the error.
				this.DialogResult = DialogResult.None;
				return;
			}
			//始点終点
			if (imagePanel.EndPoint.X == (-1) || 
				imagePanel.StartPoint.X == (-1) || 
				imagePanel.EndPoint.Y == (-1) || 
				imagePanel.StartPoint.Y == (-1))
			{
				ETMessageBox.Show(this, MessageResource.InputCorrectValue, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.DialogResult = DialogResult.None;
				return;
			}
			double length;
			//変換できるかチェック
			if (double.TryParse(textLength.Text, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out length) == false) {
				ETMessageBox.Show(this, MessageResource.InputCorrectValue, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.DialogResult = DialogResult.None;
				return;
			}
            // Despite its name, markPixel is the horizontal difference, and w below is the
            // Euclidean line length, computed the same way as in imagePanel_MouseMove.
            int markPixel = imagePanel.EndPoint.X - imagePanel.StartPoint.X;
			int h = imagePanel.EndPoint.Y - imagePanel.StartPoint.Y;
			double w = Math.Sqrt((double)(markPixel * markPixel + h * h));
			double referenceLength = length;
			// A line with the same start and end point has no length and cannot yield a length per
			// pixel.
			if (w == 0)
			{
				// For example, a click with no drag gives matching start and end points, w = 0,
				// and this message.
				ETMessageBox.Show(this, MessageResource.InputCorrectValue, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.DialogResult = DialogResult.None;
				return;
			}
			//１ピクセル毎の長さの計算
            double calibration = referenceLength / w;
            // A reference length of zero would store a zero calibration, so it is rejected as
            // well.
            if (calibration == 0)
			{
				// A '-' cannot be typed, so with w greater than 0 this rejects only a reference
				// length of exactly 0.
				ETMessageBox.Show(this, MessageResource.InputCorrectValue, MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.DialogResult = DialogResult.None;
				return;
			}
            // The results are stored only after every check passes; otherwise the properties keep
            // their previous values.
            _calibrationName = textName.Text;
            _calibrationValue = calibration;
			_calibrationUnitIndex = comboUnit.SelectedIndex;
			// With OK left in place, the modal dialog closes after this handler returns.
			this.DialogResult = DialogResult.OK;
			return;
		}

		/// <summary>
		/// 自動スナップボタンがクリックされたとき
		/// </summary>
		private void checkAutoSnap_CheckedChanged(object sender, EventArgs e)
		{
			if (checkAutoSnap.Checked)
			{
				imagePanel.AutoSnap = true;
				return;
			}
			// The panel's AutoSnap follows the check box; both start as true in the designer.
			imagePanel.AutoSnap = false;
		}

		#endregion

		/// <summary>
		/// This runs when the form first loads, after the constructor has applied the font and
		/// scaling.
		/// </summary>
		private void FormCalibration_Load(object sender, EventArgs e)
		{
			// ウィンドウの設定
			Rectangle bounds = this.Bounds;
			WindowPositioning.SetBounds(this, bounds);

			//最小化のサイズを覚えておく
			Size minimunSize = this.MinimumSize;

			//サイズを拡大する
			minimunSize = ApplicationScale.ScaleControlSize(minimunSize);
			// AutoScaleMode is None, so the designer's minimum size is scaled here by hand to
			// match the scaled form.
			this.MinimumSize = ApplicationScale.AdjustNonClientSize(minimunSize);
		}

	}
}
