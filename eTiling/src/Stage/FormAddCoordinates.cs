/*
 * A step-by-step form that calibrates how far the camera image moves per stage motor pulse. Each
 * call to NextStatus reads the current stage position from the main window and records it together
 * with the marker's pixel position, which gives two points (X axis only) or three points (X then
 * Y). CalculateCoordinates turns those points into four pixel-per-pulse ratios and shows the
 * naming step. The OK button validates the name and passes the ratios back through AddCoordinates
 * on the main window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using eTiling.Resources;
namespace eTiling.Stage
{
	/// <summary>
	/// Summary description for FormAddCoordinates.
	/// </summary>
	public class FormAddCoordinates : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panelStep1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panelStep2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Panel panelStep3;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panelStep4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.PictureBox ultraPictureBox1;
		private System.Windows.Forms.PictureBox ultraPictureBox2;
		private System.Windows.Forms.PictureBox ultraPictureBox3;
		private System.Windows.Forms.TextBox textCorrdinatesName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCapture;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		//
		// 0:未起動、1:基準ポケット、2:Y軸(真)方向、3:X軸(横)方向、4:座標登録完了
		//
		private int _iAddModeStatus = 0;
		/// <summary>
		/// When true, only the first two points are captured and both Y-pulse ratios are zero.
		/// </summary>
		private bool yAxisDisabled = false;

		/// <summary>
		/// Set through MainWindow. It must be assigned before NextStatus or any button runs,
		/// because every step uses it without a null check.
		/// </summary>
		private FormStageMain _mainWindow;
		// 1点目 
		private int _S1X;
		private int _S1Y;
		private int _S1Z;
		// 2点目
		private int _S2X;
		private int _S2Y;
		private int _S2Z;
		// 3点目
		private int _S3X;
		private int _S3Y;
		private int _S3Z;
		// 1点目位置でのマーカー位置
		private int _I1X;
		private int _I1Y;
		// 2点目位置でのマーカー位置
		private int _I2X;
		private int _I2Y;
		// 3点目位置でのマーカー位置
		private int _I3X;
		private int _I3Y;
		// 以下_S*、_I*を基に計算した値
		private double dPixelXPerPulseX;
		private double dPixelXPerPulseY;
		private double dPixelYPerPulseX;
		private double dPixelYPerPulseY;
		/// <summary>
		/// The form starts at step 1 with only the first panel visible. The OK button stays hidden
		/// until the calibration succeeds.
		/// </summary>
		public FormAddCoordinates(string strDefaultCoordinateName, bool liveEnabled, bool yAxisDisabled)
		{
			InitializeComponent();


            ApplicationUIControlFont.SetApplicationFont(this);

            //フォーム基準スケール変更
            ApplicationScale.AutoFormScale(this);

            // 画面の作業エリアのサイズを取得する
            Rectangle workingRectangle = Screen.PrimaryScreen.Bounds;

			// The form sits at the bottom-left of the primary screen. On a screen 1080 pixels high
			// with a 300-pixel form, Top is 1080 - 300 - 50 = 730.
			this.Left = 0;
			this.Top= workingRectangle.Height- this.Height - 50;

			_iAddModeStatus = 1;			// Start
			textCorrdinatesName.Text= strDefaultCoordinateName;

			panelStep1.Visible = true;
			panelStep2.Visible = false;
			panelStep3.Visible = false;
			panelStep4.Visible = false;
			buttonOK.Visible = false;

            // Manual capture is offered only when live video is off.
            buttonCapture.Visible = !liveEnabled;

            this.yAxisDisabled = yAxisDisabled;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources= new ComponentResourceManager(typeof(FormAddCoordinates));
			//Get resources from resource file
			// 
			this.panelStep1 = new System.Windows.Forms.Panel();
			this.ultraPictureBox1 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panelStep2 = new System.Windows.Forms.Panel();
			this.ultraPictureBox2 = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.panelStep3 = new System.Windows.Forms.Panel();
			this.ultraPictureBox3 = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.panelStep4 = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textCorrdinatesName = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCapture = new System.Windows.Forms.Button();
			this.panelStep1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraPictureBox1)).BeginInit();
			this.panelStep2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraPictureBox2)).BeginInit();
			this.panelStep3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ultraPictureBox3)).BeginInit();
			this.panelStep4.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelStep1
			// 
			this.panelStep1.Controls.Add(this.ultraPictureBox1);
			this.panelStep1.Controls.Add(this.label1);
			resources.ApplyResources(this.panelStep1, "panelStep1");
			this.panelStep1.Name = "panelStep1";
			// 
			// ultraPictureBox1
			// 
			resources.ApplyResources(this.ultraPictureBox1, "ultraPictureBox1");
			this.ultraPictureBox1.Name = "ultraPictureBox1";
			this.ultraPictureBox1.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// panelStep2
			// 
			this.panelStep2.Controls.Add(this.ultraPictureBox2);
			this.panelStep2.Controls.Add(this.label4);
			resources.ApplyResources(this.panelStep2, "panelStep2");
			this.panelStep2.Name = "panelStep2";
			// 
			// ultraPictureBox2
			// 
			resources.ApplyResources(this.ultraPictureBox2, "ultraPictureBox2");
			this.ultraPictureBox2.Name = "ultraPictureBox2";
			this.ultraPictureBox2.TabStop = false;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// panelStep3
			// 
			this.panelStep3.Controls.Add(this.ultraPictureBox3);
			this.panelStep3.Controls.Add(this.label3);
			resources.ApplyResources(this.panelStep3, "panelStep3");
			this.panelStep3.Name = "panelStep3";
			// 
			// ultraPictureBox3
			// 
			resources.ApplyResources(this.ultraPictureBox3, "ultraPictureBox3");
			this.ultraPictureBox3.Name = "ultraPictureBox3";
			this.ultraPictureBox3.TabStop = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// panelStep4
			// 
			this.panelStep4.Controls.Add(this.label6);
			this.panelStep4.Controls.Add(this.label2);
			this.panelStep4.Controls.Add(this.textCorrdinatesName);
			this.panelStep4.Controls.Add(this.label5);
			resources.ApplyResources(this.panelStep4, "panelStep4");
			this.panelStep4.Name = "panelStep4";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// textCorrdinatesName
			// 
			resources.ApplyResources(this.textCorrdinatesName, "textCorrdinatesName");
			this.textCorrdinatesName.Name = "textCorrdinatesName";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCapture
			// 
			resources.ApplyResources(this.buttonCapture, "buttonCapture");
			this.buttonCapture.Name = "buttonCapture";
			this.buttonCapture.Click += new System.EventHandler(this.buttonCapture_Click);
			// 
			// FormAddCoordinates
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.buttonCapture);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.panelStep4);
			this.Controls.Add(this.panelStep3);
			this.Controls.Add(this.panelStep2);
			this.Controls.Add(this.panelStep1);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAddCoordinates";
			this.panelStep1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraPictureBox1)).EndInit();
			this.panelStep2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraPictureBox2)).EndInit();
			this.panelStep3.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ultraPictureBox3)).EndInit();
			this.panelStep4.ResumeLayout(false);
			this.panelStep4.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// システム進行モード
		/// </summary>
		public int AddModeStatus
		{
			get{return _iAddModeStatus;}
		}
		/// <summary>
		/// Write-only; nothing in the form sets it itself.
		/// </summary>
		public FormStageMain MainWindow
		{
			set
			{
				this._mainWindow = value;
			}
		}

		/// <summary>
		/// キャリブレーション値を取得する
		/// </summary>
		public StageCalibration StageCalibration
		{
			get
			{
				// The arguments are passed in X-pulse, X-pulse, Y-pulse, Y-pulse order. The name
				// is empty here, unlike in the AddCoordinates call from the OK button.
				return new StageCalibration("", dPixelXPerPulseX, dPixelYPerPulseX, dPixelXPerPulseY, dPixelYPerPulseY);
			}
		}
		/// <summary>
		/// システムのステータスを切り替える。
		/// </summary>
		public void NextStatus()
		{
			// Each call handles the step stored in _iAddModeStatus and then moves to the next one.
			// If the stage read fails, an error is shown and the step is left unchanged, so the
			// same point can be tried again.
			int x = 0, y = 0, z = 0;

			switch (_iAddModeStatus)
			{
				case 1:// Set the first point

					if (!_mainWindow.GetStagePos( ref x, ref y, ref z)) 
					{
						ETMessageBox.Show(MessageResource.GetStageFailed, MessageResource.Error,
							           MessageBoxButtons.OK, MessageBoxIcon.Error);

						return;
					}

					panelStep1.Visible = false;
					panelStep2.Visible = true;
					panelStep3.Visible = false;
					panelStep4.Visible = false;
					_S1X = x;
					_S1Y = y;
					_S1Z = z;
					// The marker pixel is sampled right after the stage read, which pairs the two
					// as one measurement.
					this._I1X = _mainWindow.DisplayPanel.MarkerPoint.X;
					this._I1Y = _mainWindow.DisplayPanel.MarkerPoint.Y;
					_iAddModeStatus = 2;
					break;

				case 2: // Set the second point

					if (!_mainWindow.GetStagePos( ref x, ref y, ref z)) 
					{
						ETMessageBox.Show(MessageResource.GetStageFailed, MessageResource.Error,
							          MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					panelStep1.Visible = false;
					panelStep2.Visible = false;
					panelStep3.Visible = true;
					panelStep4.Visible = false;
					_S2X = x;
					_S2Y = y;
					_S2Z = z;
					this._I2X = _mainWindow.DisplayPanel.MarkerPoint.X;
					this._I2Y = _mainWindow.DisplayPanel.MarkerPoint.Y;

					// With the Y axis disabled, the calculation runs right after the second point.
					// If it fails, the status stays 2 even though step 3's panel is shown.
					if (yAxisDisabled)
					{
						CalculateCoordinates();
					}
					else
					{
						_iAddModeStatus = 3;
					}

					break;

				case 3:	// Set the third point

					if (!_mainWindow.GetStagePos( ref x, ref y, ref z)) 
					{
						ETMessageBox.Show(MessageResource.GetStageFailed, MessageResource.Error,
							           MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}

					// If CalculateCoordinates returns false here, the status stays 3, and the next
					// call captures point 3 again.
					_S3X = x;
					_S3Y = y;
					_S3Z = z;
					this._I3X = _mainWindow.DisplayPanel.MarkerPoint.X;
					this._I3Y = _mainWindow.DisplayPanel.MarkerPoint.Y;
				
					CalculateCoordinates();
					break;
			}
		}

		private bool CalculateCoordinates()
		{
			try
			{
				if (yAxisDisabled)
				{
					// The subtraction is done in int and the division in double. For example,
					// stage X moving 1000→3000 while marker X moves 200→600 gives 400/2000 = 0.2
					// pixels per pulse.
					this.dPixelXPerPulseX = (double)(this._I2X - this._I1X) / (double)(this._S2X - this._S1X);
					this.dPixelYPerPulseX = (double)(this._I2Y - this._I1Y) / (double)(this._S2X - this._S1X);

					// Zero Y ratios mean moving the stage in Y has no effect on the image.
					this.dPixelXPerPulseY = 0;
					this.dPixelYPerPulseY = 0;

					// Both operands are doubles, so a zero pulse difference gives Infinity, or NaN
					// for 0/0. These tests catch that and keep the form at its current step.
					if (double.IsInfinity(this.dPixelXPerPulseX) || double.IsNaN(this.dPixelXPerPulseX) ||
						double.IsInfinity(this.dPixelYPerPulseX) || double.IsNaN(this.dPixelYPerPulseX))
					{
						ETMessageBox.Show("Coordinates error.", "Alert");
						return false;
					}
				}
				else
				{
					// 移動補正値を計算
					this.dPixelXPerPulseX = (double)(this._I2X - this._I1X) / (double)(this._S2X - this._S1X);
					this.dPixelYPerPulseX = (double)(this._I2Y - this._I1Y) / (double)(this._S2X - this._S1X);
					// The Y ratios use the move from point 2 to point 3, so that move should be
					// along stage Y.
					this.dPixelXPerPulseY = (double)(this._I3X - this._I2X) / (double)(this._S3Y - this._S2Y);
					this.dPixelYPerPulseY = (double)(this._I3Y - this._I2Y) / (double)(this._S3Y - this._S2Y);

					if (double.IsInfinity(this.dPixelXPerPulseX) || double.IsNaN(this.dPixelXPerPulseX) ||
						double.IsInfinity(this.dPixelYPerPulseX) || double.IsNaN(this.dPixelYPerPulseX) ||
						double.IsInfinity(this.dPixelXPerPulseY) || double.IsNaN(this.dPixelXPerPulseY) ||
						double.IsInfinity(this.dPixelYPerPulseY) || double.IsNaN(this.dPixelYPerPulseY))
					{
						ETMessageBox.Show("Coordinates error.", "Alert");
						return false;
					}
				}

				this._mainWindow.GetMarkerPos();
			}
			catch (System.DivideByZeroException dbze)
			{
				// All four ratios are set to NaN so that no partial result can be read through
				// StageCalibration.
				this.dPixelXPerPulseX = double.NaN;
				this.dPixelXPerPulseY = double.NaN;
				this.dPixelYPerPulseX = double.NaN;
				this.dPixelYPerPulseY = double.NaN;
				System.Console.WriteLine("Error: Divide by Zero", dbze.Message);
				return false;
			}

			panelStep1.Visible = false;
			panelStep2.Visible = false;
			panelStep3.Visible = false;
			panelStep4.Visible = true;
			buttonOK.Visible = true;
            buttonCapture.Visible = false;
			// Status 4 marks the calibration as done. Add mode is switched off on the main window,
			// and its stage-position timer is restarted.
			_iAddModeStatus = 4;
			_mainWindow.AddCoordinatesMode = false;				// Stop when Form is end.
			_mainWindow.TimerStagePos.Start();
			return true;
		}

		/// <summary>
		/// システム情報更新
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			// This runs however the form closes, whether by OK, Cancel or Close.
			_mainWindow.FinallyAddCoordinate();

			base.OnClosed (e);
		}

		/// <summary>
		/// The checks run in this order: forbidden path characters, empty name, existing coordinate
		/// name, existing calibration name. The first one that fails stops the others.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			//特殊記号を使わないように追加
			if(textCorrdinatesName.Text.IndexOf('\\') != -1 ||
				textCorrdinatesName.Text.IndexOf('/') != -1 || 
				textCorrdinatesName.Text.IndexOf(':') != -1 || 
				textCorrdinatesName.Text.IndexOf('*') != -1 ||
				textCorrdinatesName.Text.IndexOf('?') != -1 || 
				textCorrdinatesName.Text.IndexOf('<') != -1 || 
				textCorrdinatesName.Text.IndexOf('>') != -1 || 
				textCorrdinatesName.Text.IndexOf('|') != -1 || 
				textCorrdinatesName.Text.IndexOf('"') != -1)
			{
				ETMessageBox.Show(MessageResource.InvalidNameChar, MessageResource.Error, 
					          MessageBoxButtons.OK, MessageBoxIcon.Error);
				// buttonOK carries DialogResult.OK. Resetting the result to None keeps the dialog
				// open so the name can be corrected.
				DialogResult = DialogResult.None;
				return;
			}
			// 未入力の場合は処理を中断
            if (textCorrdinatesName.Text == string.Empty)
            {
                ETMessageBox.Show(MessageResource.InputPositionName, MessageResource.Error,
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.None;
                return;
            }
            if (_mainWindow.ContainsCoordinates(textCorrdinatesName.Text) == true)
			{
				ETMessageBox.Show(MessageResource.SameCoordinates, MessageResource.Error,
					          MessageBoxButtons.OK, MessageBoxIcon.Error);
				DialogResult = DialogResult.None;
				return;
			}
            if (_mainWindow.ContainsCalibration(textCorrdinatesName.Text))
            {
                ETMessageBox.Show(MessageResource.SameCalibrationName, MessageResource.Error, 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.None;
                return;
            }
            // The ratios are passed in the same order as the StageCalibration property uses.
            _mainWindow.AddCoordinates(textCorrdinatesName.Text, dPixelXPerPulseX, dPixelYPerPulseX, dPixelXPerPulseY, dPixelYPerPulseY);
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// Cancel also turns add mode off. Unlike a successful calculation, it does not restart
			// the stage timer.
			_mainWindow.AddCoordinatesMode = false;
			Close();
		}

		private void buttonCapture_Click(object sender, System.EventArgs e)
		{
			// Grabs a single frame so the marker can be placed when there is no live view.
			_mainWindow.DisplayOneShotCaptureImage();
		}
	}
}
