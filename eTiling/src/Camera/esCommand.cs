/*
 * CameraList gathers camera entries from one or more setting folders, keeps one entry per device
 * name, and offers them as a pop-up menu that hands the chosen camera file to a callback.
 * FormAdjustBrightness needs Initialize before it is shown, because its Load handler and the
 * display range depend on the profile and on the pixel depth set there. "Get value" captures one
 * frame, averages its gray levels and scales the mean into the display range; for example, a mean
 * of 2048 at depth 4096 with display maximum 255 becomes 2048 * 256 / 4096 = 128. "Execute"
 * repeats the camera's lightness adjustment toward the target while VsCamera_CalculatedBrightness
 * copies each intermediate frame into the shared live image, writes the measured brightness back
 * to the loop and ticks the progress dialog. The loop ends on tolerance, on lack of improvement or
 * after the try limit, and the resulting exposure is then reported as seconds or as a frame rate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using MiraTo.Imaging.Filter;
using MiraTo.Profile;
using eTiling.Resources;
using eTiling.CustomControls;

namespace eTiling.Camera
{
	/// <summary>
	///  Vcam情報一覧クラス
	/// </summary>
	internal static class CameraList
	{
		#region プロパティ
		/// <summary>
		/// Vcam情報一覧の取得
		/// </summary>
		public static VsCameraInfo[] Items
		{
			// Returns a new array, so callers cannot change the list, which only Load rebuilds.
			get	{ return items.ToArray(); }
		}
		#endregion

		#region メソッド
		/// <summary>
		/// Vcam情報一覧生成
		/// </summary>
		/// <param name="strVcamFolderPath">Vcam設定ファイル格納フォルダ</param>
		public static void Load(string[] strVcamFolderPath)
		{
			// Each Load starts from an empty list, so the result reflects only the folders passed
			// this time.
			items.Clear();
			foreach (string currentPath in strVcamFolderPath)
			{
				//Vcam設定ファイルフォルダ読み込み
				VsCameraInfoList list = new VsCameraInfoList();
				list.Load(currentPath);
				foreach (VsCameraInfo info in list.List)
				{
					bool existCamera = false;
					string deviceName = info.DeviceName;
					// Duplicates are matched by device name and the first folder wins: if two
					// folders both hold a camera with the same device name, the entry from the
					// earlier folder is kept.
					foreach (VsCameraInfo item in items)
					{
						if (deviceName == item.DeviceName)
						{
							existCamera = true;
							break;
						}
					}
					if (existCamera)
					{
						// The duplicate entry is disposed because it is not kept; entries added to
						// items stay held by the list.
						info.Dispose();
						continue;
					}
					items.Add(info);
				}
			}
		}

		/// <summary>
		/// Shows the listed cameras as a menu at the cursor, the current one checked; a click
		/// hands its camera file to select.
		/// </summary>
		public static void ShowSelectionMenu(string currentFile, Action<string> select)
		{
			var menu = new ContextMenuStrip();
			// The callback rides on the menu's Tag so that one static click handler serves every
			// menu.
			menu.Tag = select;
			foreach (VsCameraInfo info in items)
			{
				var item = (ToolStripMenuItem)menu.Items.Add(info.DeviceName);
				// The check mark compares file paths, not device names.
				item.Checked = info.FilePath == currentFile;
				item.Tag = info.FilePath;
				item.Click += new EventHandler(selectionMenuItem_Click);
			}
			menu.Show(Cursor.Position);
		}

		/// <summary>
		/// Hands the camera file of the clicked item to the select of its menu.
		/// </summary>
		private static void selectionMenuItem_Click(object sender, EventArgs e)
		{
			// Owner is the ContextMenuStrip built in ShowSelectionMenu, whose Tag holds the
			// callback, while the item's Tag holds the camera file path.
			ToolStripMenuItem item = (ToolStripMenuItem)sender;
			((Action<string>)item.Owner.Tag)((string)item.Tag);
		}
		#endregion

		#region フィールド
		/// <summary>
		/// Shared by all callers: filled only by Load, read by Items and ShowSelectionMenu.
		/// </summary>
		private static List<VsCameraInfo> items = new List<VsCameraInfo>();
		#endregion
	}

	/// <summary>
	/// FormAdjustBrightnessのコードビハインドクラス。
	/// </summary>
	public class FormAdjustBrightness : Form
	{
		#region フィールド
		// Public
		#region Events
		// 明るさ調整開始イベント
		public event EventHandler BrightnessAdjusting;

		// 明るさ調整完了イベント
		public event EventHandler BrightnessAdjusted;

		// 明るさ変更イベントハンドラ
		public event EventHandler BrightnessChanged;
		#endregion

		// Private
		#region カメラコントロール
		private VcamHelperEx camera;					// 今回使用するカメラコントロールをローカル変数に退避しておく変数
		#endregion


		#region ダイアログ
		/// <summary>
		/// Set only while btnExecute_Click runs and cleared in its finally, so the brightness
		/// handler ticks progress only during an adjustment.
		/// </summary>
		private FormAdjustBrightnessProgress dlgProgress;		// プログレスダイアログ
		#endregion

		#region プロファイルオブジェクト
		private Profile profile;							// Profileオブジェクト
		#endregion

		#region その他
		/// <summary>
		/// Buffer passed in by Initialize: GetBrightness captures into it, and the brightness
		/// handler overwrites it with intermediate frames that the caller then sees.
		/// </summary>
		private IntPtr liveImageData = IntPtr.Zero;		// ライブ画像

		/// <summary>
		/// Found once in Initialize; it only chooses which trace line the brightness handler
		/// writes.
		/// </summary>
		private bool exposureValueEnable;				// 取込調整値プロパティの有無
		#endregion

		#region コントロール
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnExecute;
		private System.Windows.Forms.Button btnOK;
		private eTiling.CustomControls.CustomHorizontalTrackBar trcBrightness;
		private System.Windows.Forms.Button btnGetValue;
		private eTiling.CustomControls.CustomNumericUpDown nudBrightness;
		private System.Windows.Forms.GroupBox groupBox1;
		private eTiling.CustomControls.NumericValueComponent numericValBrightness;
		#endregion
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FormAdjustBrightness()
		{
			InitializeComponent();

			ApplicationUIControlFont.SetApplicationFont(this);

			ApplicationScale.AutoFormScale(this);
		}
		#endregion

		#region メソッド
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="camera">カメラ・コントロール・オブジェクト</param>
		/// <param name="liveImageData">ライブ画像・データ</param>
		/// <param name="profile">プロファイル</param>
		public void Initialize(VcamHelperEx camera, IntPtr liveImageData, Profile profile)
		{
			//----パラメータを退避しておく。
			this.camera = camera;
			// Must run before the form is shown, because the Load handler reads profile and the
			// clamped range.
			this.liveImageData = liveImageData;
			this.profile = profile;

			//----最大輝度値はビット深度から計算する。
			int width, height, channels;
			JaldanixPixelFormat pixelFormat;
			// Only pixelFormat is used here; the size and channel outputs are discarded.
			this.camera.CamGetOneShotSize(out width, out height, out channels, out pixelFormat);

			//----取込調整値プロパティの有無を調べる。
			double dblValue;
			// Only the success flag is kept; the returned range value is discarded.
			exposureValueEnable = this.camera.CamGetProperty(VsCameraPropertyIDs.ExposureValueRange, out dblValue);

			//----最大輝度値はビット深度から計算する。
			numericValBrightness.Minimum = 0;
			// The display range becomes 0 to depth - 1 and replaces the designer default of 255.
			// If JaldanixGetDepth returns 4096, the range is 0..4095.
			numericValBrightness.Maximum = ((int)VSImaginDLL.JaldanixGetDepth(pixelFormat)) - 1;
		}

		/// <summary>
		/// Loadイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FormAdjustBrightness_Load(object sender, EventArgs e)
		{
			//---- Profile から明るさの目標値を取得する。
			int brightness = profile.GetValue("Camera","Brightness", 0);

			// Minimum,Max の範囲に収める。
			brightness = Math.Min(Math.Max(brightness, numericValBrightness.Minimum), numericValBrightness.Maximum);

			// 値を表示する。
			numericValBrightness.Value = brightness;
		}

		/// <summary>
		/// 明るさを取得して表示する
		/// </summary>
		private void GetBrightness()
		{
			//----カメラからキャプチャする。
			if (camera.CamCapture(liveImageData) != 0)
			{
				//----イメージデータを ImageDataオブジェクトに変換。
				ImageData imageData = Utility.MarshalPtrToImageData(liveImageData);

				//----輝度計算
				JaldanixDensityFeatures densityFeatures = new JaldanixDensityFeatures();

				//----キャプチャ画像は ColorBGRフォーマットである可能性があるので
				//----グレースケールに変換してから計算する。
				double average; // 平均値

				//---カラー画像 
				if (VSImaginDLL.JaldanixIsFormatBgr(imageData.PixelFormat))
				{
					//----グレースケールに変換する。
					FilterGrayscale filter = new FilterGrayscale();
					// The gray buffer takes the filter's output format but the source width and
					// height.
					JaldanixPixelFormat outputPixelFormat = filter.GetGrayTransformPixelFormat(imageData.PixelFormat);
					IntPtr grayImageData = IntPtr.Zero;
					try
					{
						//----Grayscale 画像の領域を確保する。
						grayImageData = JaldanixCommon.JaldanixAllocImageData((int)imageData.Width, (int)imageData.Height, outputPixelFormat);

						//----Grayscaleに変換する
						filter.Do(liveImageData, grayImageData);

						//----濃度特徴量を算出する。
						densityFeatures.GetDensityFeatures(grayImageData);

						//----平均値を取得する
						average = densityFeatures.Statistics.Average;
					}
					finally
					{
						//----グレースケール用の作業用バッファを解放する。
						if (grayImageData != IntPtr.Zero)
						{
							// Freed in finally, so a throw from the filter or the feature
							// calculation does not keep the buffer.
							JaldanixCommon.JaldanixFreeImageData(grayImageData);
						}
					}
				}
				//---モノクロ画像
				else
				{
					//----濃度値の平均値を算出する。
					densityFeatures.GetDensityFeatures(liveImageData);

					//----平均値を取得する
					average = densityFeatures.Statistics.Average;
				}

				//----輝度計算ができた？
				if (!double.IsNaN(average))
				{
					// ビット深度を取得
					int maxValue = (int)VSImaginDLL.JaldanixGetDepth(imageData.PixelFormat);

					//----表示値の範囲に換算する。
					average = average * (numericValBrightness.Maximum + 1) / maxValue;

					//----四捨五入する
					int rounded = (int)Math.Floor(average + 0.5);

					//----範囲内に丸める。
					rounded = Math.Max(Math.Min(numericValBrightness.Maximum, rounded), numericValBrightness.Minimum);

					//----画面に表示する。
					numericValBrightness.Value = rounded;
				}
			}
		}

		/// <summary>
		/// 明るさ取得ボタンClickイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnGetValue_Click(object sender, EventArgs e)
		{
			//----カーソルを待ち時間にしておく
			Cursor.Current = Cursors.WaitCursor;

			// BrightnessAdjusted is raised in finally, so a throw while capturing still follows
			// this event with its matching one.
			if (this.BrightnessAdjusting != null)
			{
				this.BrightnessAdjusting(this, EventArgs.Empty);
			}
			try
			{
				// When CamCapture returns 0, nothing is computed and the shown value stays as it
				// was.
				this.GetBrightness();
			}
			finally
			{
				if (this.BrightnessAdjusted != null)
				{
					this.BrightnessAdjusted(this, EventArgs.Empty);
				}

				//----カーソルをもとに戻す
				Cursor.Current = Cursors.Default;
			}
		}



		/// <summary>
		/// 明るさ調整実行ボタンClickイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnExecute_Click(object sender, EventArgs e)
		{
			//----カーソルを待ち時間にしておく
			Cursor.Current = Cursors.WaitCursor;

			// The outer finally re-enables the form, disposes the dialog and raises
			// BrightnessAdjusted, also when the adjustment throws.
			try
			{
				//----One-Shotの場合の、待ち時間を設定する。
				int oneShotWaitExposureTime = profile.GetValue("Camera", "OneShotWaitExposureTime", -1);
				// Only a positive profile value is applied; the default of -1 leaves the camera's
				// sleep time untouched.
				if (0 < oneShotWaitExposureTime)
				{
					camera.VsCamera.SetProperty(VsCameraPropertyIDs.SleepExposureTime, (double)oneShotWaitExposureTime);
				}

				// Without profile entries this gives 5 tries and a tolerance of 1 display unit.
				int tryCount = profile.GetValue("Camera", "BrightnessTryCount", 5);
				int allowableError = profile.GetValue("Camera", "BrightnessAllowableError", 1);

				// The target is in display units, whose range Initialize derived from the pixel
				// depth.
				int target = this.numericValBrightness.Value;
				Logging.TraceLog.WriteLine("Begin adjust brightness. target={0}", target);
				Logging.TraceLog.WriteLine("{");

				//-----明るさ調整開始イベント
				if (this.BrightnessAdjusting != null)
				{
					this.BrightnessAdjusting(this, EventArgs.Empty);
				}

				//----プログレスバー表示
				dlgProgress = new FormAdjustBrightnessProgress();
				// Disabling the form stops both buttons from starting another run while the loop
				// is busy.
				this.Enabled = false;
				dlgProgress.Show();
				dlgProgress.Refresh();
				// NaN marks that no earlier miss has been recorded yet.
				double diff = double.NaN;

				//----試行回数
				int i;

				// An 8-byte unmanaged block holds one double for each try's measured brightness;
				// the handler is subscribed inside the following try so that its finally always
				// removes it and frees the block.
				IntPtr ptrBrightness = IntPtr.Zero;
				try
				{
					//----CalculatedBrightness イベントに、イベントハンドラを追加する
					this.camera.VsCamera.CalculatedBrightness += new EventHandler<VsCamera.CalculatedBrightnessEventArgs>(this.VsCamera_CalculatedBrightness);

					//----明るさを受け取る領域
					ptrBrightness = Marshal.AllocHGlobal(8);

					// diff is stored only on the first miss, so later tries are compared with that
					// first miss. With target 128 and tolerance 1: try 1 reads 120 (miss 8,
					// stored); try 2 reads 125 (miss 3, which improves on 8 by 5, so it
					// continues); try 3 reads 127 (miss 1, within tolerance, so it stops).
					for (i = 1; i <= tryCount; i++)
					{
						Logging.TraceLog.WriteLine("Adjust brightness. try {0} /////////////////////////", i);

						//----引数領域を初期化する。
						unsafe
						{
							// Zeroed before each try so that the value from the previous try is
							// never read again.
							double* bg = ((double*)ptrBrightness.ToPointer());
							*bg = 0;
						}

						//---- Lightnessによる明るさ調整

						Logging.TraceLog.WriteLine("Begin - AdjustBrightnessByLightness");
						// The value read next is the one VsCamera_CalculatedBrightness wrote into
						// this buffer through e.Args.
						this.camera.VsCamera.AdjustBrightnessByLightness(target, ptrBrightness, false);
						Logging.TraceLog.WriteLine("End - AdjustBrightnessByLightness");

						//----結果を判定する。
						unsafe
						{
							double* bg = ((double*)ptrBrightness.ToPointer());
							double brightness = *bg;

							Logging.TraceLog.WriteLine("Judge brightness.");

							//----目標値との差
							double tmpDiff = Math.Abs(brightness - target);

							//----許容誤差以内に収まっている
							if (tmpDiff <= allowableError)
							{
								//----許容誤差以内に収まれば、おわりにする。
								break;
							}
							else
							{
								//----前回の差分がない場合
								if (double.IsNaN(diff))
								{
									//----初回は今回の差分を保存しておく。
									diff = tmpDiff;
								}
								else
								{
									//----前回の差分より改善していない
									if (tmpDiff >= diff)
									{
										//----ループを終わる
										break;
									}
									//----前回との差が1以下だったらおわる。
									else if (Math.Abs(tmpDiff - diff) <= 1)
									{
										// Stops when the gain over the first miss is 1 or less.
										break;
									}
								}
							}
						}
					}
				}
				finally
				{
					Logging.TraceLog.WriteLine("Finalize - AdjustBrightnessByLightness");
					// A new delegate instance removes the earlier one, because delegates compare
					// equal by target and method.
					this.camera.VsCamera.CalculatedBrightness -= new EventHandler<VsCamera.CalculatedBrightnessEventArgs>(this.VsCamera_CalculatedBrightness);

					//---引数領域を解放する。
					if (ptrBrightness != IntPtr.Zero)
					{
						// Cleared after freeing so the pointer no longer refers to released
						// memory.
						Marshal.FreeHGlobal(ptrBrightness);
						ptrBrightness = IntPtr.Zero;
					}
				}

				//----Profileに保存
				profile.SetValue("Camera", "Brightness", target);

				//----結果を表示する
				double msec;
				// The success flag is ignored here; msec is the exposure time in milliseconds.
				this.camera.CamGetProperty(VsCameraPropertyIDs.ExposureMsec, out msec);

				//----表示文字列を作成する。
				string msecStr = "";
				// Exposures of one second or longer are shown in seconds, for example 2500 ms
				// gives "2.5s".
				if (1000.0 <= msec)
				{
					msec /= 1000;
					msecStr = string.Format("{0}s", msec);
				}
				else
				{
					// Shorter exposures are shown as a frame rate rounded to the nearest of floor,
					// ceiling and floor + 0.5; 33 ms gives 30.30 fps, whose distances are 0.30,
					// 0.70 and 0.20, so "30.5" is shown.
					double fps, fpsFloor, fpsCeil;

					//----フレームレート
					fps = 1000 / msec;

					//----切り捨て・切り上げ
					fpsFloor = Math.Floor(fps);
					fpsCeil = Math.Ceiling(fps);
					double sc_half = fpsFloor + 0.5;

					//----切り捨て・切り上げ・中間値のうち最も近いものを選ぶ。
					double d0 = Math.Abs(fpsFloor - fps);
					double d1 = Math.Abs(fpsCeil - fps);
					double d2 = Math.Abs(sc_half - fps);
					// Ties go to the floor first and then to the ceiling, so an exact 25 fps from
					// 40 ms shows "25".
					if ((d0 <= d2) && (d0 <= d1))
					{
						msecStr = ((int)fpsFloor).ToString();
					}
					else if ((d1 <= d2) && (d1 <= d0))
					{
						msecStr = ((int)fpsCeil).ToString();
					}
					else
					{
						msecStr = sc_half.ToString("F1");
					}
				}

				//----プログレスを閉じる。
				Logging.TraceLog.WriteLine("Close progress.");
				// The dialog gives up TopMost and this form is activated before the dialog closes,
				// so this form holds focus when the result box opens.
				dlgProgress.TopMost = false;
				this.Activate();
				dlgProgress.Close();
				// msecStr holds either seconds with an "s" suffix or a plain frame rate.
				string messageBoxText = string.Format(MessageResource.AdjustCameraBrightnessResult, msecStr);
				ETMessageBox.Show(this, messageBoxText, TilingConfig.ApplicationTitle);
			}
			finally
			{
				// Runs even after a throw, so dlgProgress is null again once the run is over.
				if (dlgProgress != null)
				{
					dlgProgress.Dispose();
					dlgProgress = null;
				}
				this.Enabled = true;

				//----カーソルをもとに戻す
				Cursor.Current = Cursors.Default;

				if (this.BrightnessAdjusted != null)
				{
					Logging.TraceLog.WriteLine("Begin - BrightnessAdjusted");
					this.BrightnessAdjusted(this, EventArgs.Empty);
					Logging.TraceLog.WriteLine("End - BrightnessAdjusted");
				}

				Logging.TraceLog.WriteLine("End adjust brightness");
				Logging.TraceLog.WriteLine("}");
			}
		}

		/// <summary>
		/// 明るさ計算イベントハンドラ。
		/// 明るさ調整途中の画像をライブ画像に反映し、明るさを引数に返す。
		/// </summary>
		/// <param name="sender">イベント発生元のオブジェクト。</param>
		/// <param name="e">イベント引数。</param>
		private void VsCamera_CalculatedBrightness(object sender, VsCamera.CalculatedBrightnessEventArgs e)
		{
			Logging.TraceLog.WriteLine("Begin - VsCamera_CalculatedBrightness =========================");

			try
			{
				//----キャプチャした画像を、ライブ画像にコピーして表示する。

				//----ライブ画像
				ImageData destImageData = Utility.MarshalPtrToImageData(this.liveImageData);

				//----キャプチャ画像
				ImageData srcImageData = Utility.MarshalPtrToImageData(e.ImageData);

				//---- ピクセルフォーマットが一致する時のみ処理する。
				if (srcImageData.PixelFormat == destImageData.PixelFormat)
				{
					//---- ImageData サイズ一致なら直接コピー
					if (destImageData.Width == srcImageData.Width && destImageData.Height == srcImageData.Height)
					{
						 // ライブ画像の ImageData を更新
						 JaldanixCommon.JaldanixCopyImageData(e.ImageData, this.liveImageData);
					}
					//---- ImageData サイズ不一致なら、リサイズしてコピー
					else
					{
						// A frame of another size is resized into the live buffer; with differing
						// pixel formats the live image is left as it was, but the brightness is
						// still reported.
						TilingUtility.ResizeImageData(e.ImageData, this.liveImageData);
					}
				}

				Logging.TraceLog.WriteLine("Draw live image.");

				//----明るさを引数に保存する。
				unsafe
				{
					// The brightness is written as a double to the memory e.Args points to, which
					// the adjustment loop reads back from its buffer.
					double* bg = ((double*)(((IntPtr)e.Args).ToPointer()));
					*bg = e.Brightness;
				}

				Logging.TraceLog.WriteLine("Set brightness to args.");

				//----ログ出力。
				if (Logging.TraceLog.IsOutput)
				{
					// The camera is queried here only for the trace log, and only when trace
					// output is on.
					if (this.camera.CamGetProperty(VsCameraPropertyIDs.ExposureMsec, out var msec))
					{
						if (this.exposureValueEnable)
						{
							this.camera.CamGetProperty(VsCameraPropertyIDs.ExposureValue, out var value);
							Logging.TraceLog.WriteLine("ExpValue={0:F0}, ExpMsec={1}, Brightness={2}", value, msec, e.Brightness);
						}
						else
						{
							Logging.TraceLog.WriteLine("ExpMsec={0}, Brightness={1}", msec, e.Brightness);
						}
					}
					else
					{
						Logging.TraceLog.WriteLine("Exp=NaN, Brightness={0}", e.Brightness);
					}
				}
			}
			finally
			{
				// In finally, so listeners are notified and the dialog ticks even when copying the
				// frame throws.
				if (this.BrightnessChanged != null)
				{
					Logging.TraceLog.WriteLine("Begin - BrightnessChanged");
					BrightnessChanged(this, EventArgs.Empty);
					Logging.TraceLog.WriteLine("End - BrightnessChanged");
				}

				//----プログレス表示を更新する
				if (this.dlgProgress != null)
				{
					Logging.TraceLog.WriteLine("Begin - dlgProgress.UpdateStatus");
					// The dialog advances once for each calculated brightness, so the dots track
					// the camera's steps.
					this.dlgProgress.UpdateStatus();
				}

				Logging.TraceLog.WriteLine("End - VsCamera_CalculatedBrightness =========================");
			}
		}
		#endregion

		#region プログラム・ハンドラー
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAdjustBrightness));
			this.btnExecute = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnGetValue = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.trcBrightness = new eTiling.CustomControls.CustomHorizontalTrackBar();
			this.nudBrightness = new eTiling.CustomControls.CustomNumericUpDown();
			this.numericValBrightness = new eTiling.CustomControls.NumericValueComponent(this.components);
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trcBrightness)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudBrightness)).BeginInit();
			this.SuspendLayout();
			// 
			// btnExecute
			// 
			resources.ApplyResources(this.btnExecute, "btnExecute");
			this.btnExecute.Name = "btnExecute";
			this.btnExecute.UseVisualStyleBackColor = true;
			this.btnExecute.Click += new System.EventHandler(this.btnExecute_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// btnGetValue
			// 
			resources.ApplyResources(this.btnGetValue, "btnGetValue");
			this.btnGetValue.Name = "btnGetValue";
			this.btnGetValue.UseVisualStyleBackColor = true;
			this.btnGetValue.Click += new System.EventHandler(this.btnGetValue_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.trcBrightness);
			this.groupBox1.Controls.Add(this.nudBrightness);
			this.groupBox1.Controls.Add(this.btnExecute);
			this.groupBox1.Controls.Add(this.btnGetValue);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// trcBrightness
			// 
			resources.ApplyResources(this.trcBrightness, "trcBrightness");
			this.trcBrightness.Maximum = 255;
			this.trcBrightness.Name = "trcBrightness";
			this.trcBrightness.TickFrequency = 10;
			// 
			// nudBrightness
			// 
			resources.ApplyResources(this.nudBrightness, "nudBrightness");
			this.nudBrightness.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.nudBrightness.Name = "nudBrightness";
			// 
			// numericValBrightness
			// 
			this.numericValBrightness.Maximum = 255;
			this.numericValBrightness.Minimum = 0;
			this.numericValBrightness.NumericUpDown = this.nudBrightness;
			this.numericValBrightness.TrackBar = this.trcBrightness;
			this.numericValBrightness.Value = 0;
			// 
			// FormAdjustBrightness
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAdjustBrightness";
			this.Load += new System.EventHandler(this.FormAdjustBrightness_Load);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.trcBrightness)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudBrightness)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion プログラム・ハンドラー
	}
}
