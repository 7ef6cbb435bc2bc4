/*
 * Runs a camera-driven tiling session. On first show it loads settings and starts the camera,
 * falling back to an emulator camera if that fails. It then builds a TiledImageMap sized to the
 * camera frame and adds a live image source to it. Each snap takes a frame from the display
 * control, saves it as a numbered BMP in the temporary folder, optionally aligns it to the
 * previous snap by detailed matching, and adds it to the map. Cancel, clear, recovery and save all
 * act on that shared map and on the control's LastSnapImage. The auto-snap choice is written back
 * to the XD properties when the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using eTiling.Resources;
using Logging;
using MiraTo;
using MiraTo.Camera;
using MiraTo.Imaging;
using MiraTo.Profile;

namespace eTiling.XD
{
	public class XDMainForm : Form
	{
		/// <summary>
		/// Zoom applied by the large-magnification radio button, read once from the View section of
		/// ProfileXd.ini with 1.0 as default.
		/// </summary>
		private static readonly double LargeMagnification;

		/// <summary>
		/// When true, cancelling a snap also turns off matching in the display control; read once
		/// from ProfileXd.ini, default true.
		/// </summary>
		private static readonly bool StopMatchingWhenCancel;

		private string _strVcamFileName = string.Empty;

		private string _strVcamFolderPat = string.Empty;

		private const string EmulatorFileName = "Emulator.vcam";

		private const double TrackbarBlockAve = 0.1;

		private const string saveFileNmae = "result";

		/// <summary>
		/// Counter for temporary snap file names: each snap uses it and then increments it, and
		/// Clear sets it back to 0, so names run 00000.bmp, 00001.bmp and so on.
		/// </summary>
		private int fileNum;

		private VcamHelperEx _vcamHelper;

		/// <summary>
		/// Camera frame size in pixels, filled by SetLiveImageSetting; it sizes the map, each new
		/// file source and the small-magnification zoom.
		/// </summary>
		private Size liveImageSize;

		/// <summary>
		/// Holds the live source and every snapped file source; it is created in Shown, so the
		/// handlers that use it depend on Shown having run.
		/// </summary>
		private TiledImageMap imageMap;

		private CommonProperties commonProps;

		private MouseOperationManager mouseOpManager;

		/// <summary>
		/// Folder where End writes numbered result BMPs; it is created on demand.
		/// </summary>
		private string saveFolderPath = string.Empty;

		private IContainer components;

		private MultiImageControl multiImageControl1;

		private Button btnCameraSetting;

		private Button btnTilingSetting;

		private Button btnDiscontinue;

		private Button btnClear;

		private Button btnEnd;

		private Button btnSnap;

		private Panel pnlBottomBase;

		private CheckBox chkAutoSnap;

		private Button btnRecovery;

		private Button btnCancelSnap;

		private RadioButton radLargeMagnification;

		private RadioButton radSmallMagnification;

		/// <summary>
		/// Reads both static settings once, before any instance exists, so later edits to the ini
		/// are not seen by this class.
		/// </summary>
		static XDMainForm()
		{
			Ini ini = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileXd.ini"));
			LargeMagnification = ini.GetValue("View", "LargeMagnification", 1.0);
			StopMatchingWhenCancel = ini.GetValue("View", "StopMatchingWhenCancel", defaultValue: true);
		}

		/// <summary>
		/// Cleans and then re-creates the temporary folder, so each session starts with no snap
		/// files from a previous run.
		/// </summary>
		public XDMainForm(string saveFolderPath)
		{
			InitializeComponent();
			this.saveFolderPath = saveFolderPath;
			TemporaryFolder.Clean();
			TemporaryFolder.Create();
		}

		/// <summary>
		/// If this is not called before the form is shown, Shown loads its own CommonProperties;
		/// Recovery starts disabled.
		/// </summary>
		public void Initialize(CommonProperties _commonProps)
		{
			commonProps = _commonProps;
			btnRecovery.Enabled = false;
		}

		/// <summary>
		/// The map size comes from the camera's reported frame size, so this must run after the
		/// camera helper exists.
		/// </summary>
		private void SetTiledImageMap()
		{
			SetLiveImageSetting();
			imageMap = new TiledImageMap(new Size(liveImageSize.Width, liveImageSize.Height));
		}

		/// <summary>
		/// Builds the camera helper from the .vcam name in the XD section of ProfileXd.ini,
		/// resolved against the application start folder. If CamInit does not return 1, or anything
		/// throws, it shows a message, switches to the emulator camera and returns false. Shown
		/// carries on with whichever camera is then in place.
		/// </summary>
		private bool CameraReset()
		{
			Ini ini = new Ini(ApplicationSetting.CombineAppDataFolder("ProfileXd.ini"));
			string strVcamfilePath = ini.GetValue("XD", "VCam", "XDSeries.vcam");
			string str = $"{Application.StartupPath}\\{strVcamfilePath}";
			_vcamHelper = new VcamHelperEx(str);
			try
			{
				if (_vcamHelper == null)
				{
					ETMessageBox.Show(MessageResource.StringCamInitFailed);
					BootEmulatirCamera();
					return false;
				}
				if (_vcamHelper.CamInit() != 1)
				{
					ETMessageBox.Show(MessageResource.StringCamInitFailed);
					BootEmulatirCamera();
					return false;
				}
				return true;
			}
			catch
			{
				ETMessageBox.Show(MessageResource.StringCamInitFailed);
				BootEmulatirCamera();
				return false;
			}
		}

		/// <summary>
		/// Disposes the current helper and replaces it with one built from the emulator camera
		/// description.
		/// </summary>
		private void BootEmulatirCamera()
		{
			_vcamHelper.Dispose();
			_vcamHelper = null;
			_vcamHelper = new VcamHelperEx(_strVcamFolderPat + "Emulator.vcam");
			_vcamHelper.CamInit();
		}

		public void SetLiveImageSetting()
		{
			// Only width and height are kept; the other two outputs are discarded.
			_vcamHelper.CamGetFrameSize(out var width, out var height, out var _, out var _);
			liveImageSize = new Size(width, height);
		}

		public void AddLiveImage()
		{
			LiveImageSource item = new LiveImageSource(_vcamHelper);
			// Centers the view on the live image's midpoint; for example, a 640x480 frame gives
			// (320, 240).
			multiImageControl1.CenterImageLocation = new Point(item.Size.Width / 2, item.Size.Height / 2);
			imageMap.Add(item);
		}

		/// <summary>
		/// Turns the snap button red while it works and restores the form's back colour afterwards;
		/// the time taken by each stage goes to the trace log.
		/// </summary>
		private void SnapLiveImage(object sender, EventArgs e)
		{
			TraceLog.WriteLine("■撮影");
			btnSnap.BackColor = Color.Red;
			btnSnap.Refresh();
			int tickCount = Environment.TickCount;
			int tickCount2 = Environment.TickCount;
			// Re-creates the temporary folder if it has gone, since the BMP is written there.
			if (!Directory.Exists(TemporaryFolder.Path))
			{
				TemporaryFolder.Create();
			}
			// Native frame buffer that is both saved to file and used as the new image in
			// matching; it is freed only in the finally block, after both uses.
			nint ladImgBuf = multiImageControl1.GetCapJaldanixImageData();
			try
			{
				TraceLog.WriteLine("撮影 {0}ms", Environment.TickCount - tickCount2);
				tickCount2 = Environment.TickCount;
				// D5 pads to five digits, so fileNum 7 gives 00007.bmp.
				string text = $"{fileNum:D5}.bmp";
				fileNum++;
				string fileName = Path.Combine(TemporaryFolder.Path, text);
				JaldanixCommon.JaldanixSaveImageDataToBmp(ladImgBuf, fileName);
				TraceLog.WriteLine("撮影画像をBMPファイルに保存 {0}ms", Environment.TickCount - tickCount2);
				tickCount2 = Environment.TickCount;
				// The new snap starts at the live image's current location in the map.
				FileImageSource fileImageSource = new FileImageSource(fileName, liveImageSize, imageMap.GetLiveImageSource().Location);
				TraceLog.WriteLine("イメージソース生成 {0}ms", Environment.TickCount - tickCount2);
				tickCount2 = Environment.TickCount;
				// Properties are reloaded on every snap, so a MatchAfterSnap value saved just
				// before, as recovery does, takes effect at once.
				XdProperties xdProperties = new XdProperties();
				xdProperties.Load();
				// Matching needs a previous snap; without one the snap keeps the live location.
				if (multiImageControl1.LastSnapImage != null && xdProperties.MatchAfterSnap)
				{
					FileImageSource lastSnapImage = multiImageControl1.LastSnapImage;
					nint imageData = lastSnapImage.GetImageData();
					try
					{
						// Replaces the location with the one found by matching the new frame
						// against the last snap, using the tiling settings.
						fileImageSource.Location = DetailMatching.DoMatch(new FlexibleResizeImageData(imageData, false), lastSnapImage.GetImageBounds(), new FlexibleResizeImageData(ladImgBuf, false), fileImageSource.GetImageBounds(), commonProps.TilingProperty);
					}
					finally
					{
						// The last snap's image data is released even if matching throws.
						lastSnapImage.ReleaseImageData(imageData);
					}
					TraceLog.WriteLine("詳細マッチング {0}ms", Environment.TickCount - tickCount2);
					tickCount2 = Environment.TickCount;
				}
				// With transparent preview on, snaps are drawn at alpha 128 (half of 255).
				if (commonProps.TilingProperty.PreviewTransparent)
				{
					fileImageSource.Alpha = 128;
				}
				TraceLog.WriteLine("半透明設定を適用 {0}ms", Environment.TickCount - tickCount2);
				tickCount2 = Environment.TickCount;
				imageMap.Add(fileImageSource);
				TraceLog.WriteLine("イメージソースをマップに追加 {0}ms", Environment.TickCount - tickCount2);
				tickCount2 = Environment.TickCount;
				// Becomes the reference for the next snap's matching and for recovery.
				multiImageControl1.LastSnapImage = fileImageSource;
				multiImageControl1.MatchingEnabled = true;
			}
			finally
			{
				JaldanixCommon.JaldanixFreeImageData(ladImgBuf);
			}
			btnSnap.BackColor = BackColor;
			TraceLog.WriteLine("スクロール {0}ms", Environment.TickCount - tickCount2);
			tickCount2 = Environment.TickCount;
			TraceLog.WriteLine("■撮影完了 {0}ms", Environment.TickCount - tickCount);
		}

		/// <summary>
		/// Fits the live frame into a third of the control's shorter side. For a 900-wide,
		/// 1200-high control: 900 / 3 = 300, and with a 640-pixel-wide frame the zoom is 300 / 640
		/// ≈ 0.47.
		/// </summary>
		private void radSmallMagnification_CheckedChanged(object sender, EventArgs e)
		{
			if (radSmallMagnification.Checked)
			{
				if (multiImageControl1.Height > multiImageControl1.Width)
				{
					double num = (double)multiImageControl1.Width / 3.0;
					multiImageControl1.Magnification = num / (double)liveImageSize.Width;
				}
				else
				{
					double num2 = (double)multiImageControl1.Height / 3.0;
					multiImageControl1.Magnification = num2 / (double)liveImageSize.Height;
				}
			}
		}

		private void radLargeMagnification_CheckedChanged(object sender, EventArgs e)
		{
			if (radLargeMagnification.Checked)
			{
				multiImageControl1.Magnification = LargeMagnification;
			}
		}

		/// <summary>
		/// The order matters: properties, then camera, then the map (which reads the frame size),
		/// then the small zoom (which reads liveImageSize through the CheckedChanged handler), then
		/// control setup and the live source, and last the dragging operation, which uses the map.
		/// </summary>
		private void XDMainForm_Shown(object sender, EventArgs e)
		{
			if (commonProps == null)
			{
				commonProps = new CommonProperties();
				commonProps.Load();
			}
			XdProperties xdProperties = new XdProperties();
			xdProperties.Load();
			chkAutoSnap.Checked = xdProperties.AutoSnap;
			CameraReset();
			SetTiledImageMap();
			radSmallMagnification.Checked = true;
			multiImageControl1.Setup(_vcamHelper, imageMap);
			AddLiveImage();
			mouseOpManager = new MouseOperationManager(multiImageControl1);
			mouseOpManager.SetOperation(new ImageDraggingOperation(imageMap, multiImageControl1, commonProps));
		}

		private void btnSnap_Click(object sender, EventArgs e)
		{
			SnapLiveImage(this, e);
		}

		/// <summary>
		/// Runs only when the map reports a snap; after the last snap is removed, the control's
		/// reference snap is taken from the map again.
		/// </summary>
		private void btnCancelSnap_Click(object sender, EventArgs e)
		{
			if (imageMap.Snapped)
			{
				imageMap.ClearLastStapImage();
				multiImageControl1.LastSnapImage = imageMap.LastSnapImage;
				if (StopMatchingWhenCancel)
				{
					multiImageControl1.MatchingEnabled = false;
				}
			}
		}

		/// <summary>
		/// Posted to the form's message queue and run as a button click, so an automatic snap goes
		/// through the same handler as a manual one.
		/// </summary>
		private void multiImageControl1_AutoSnapSatisfied(object sender, EventArgs e)
		{
			if (chkAutoSnap.Checked)
			{
				BeginInvoke(new MethodInvoker(delegate
				{
					btnSnap.PerformClick();
				}));
			}
		}

		private void btnCameraSetting_Click(object sender, EventArgs e)
		{
			if (_vcamHelper != null)
			{
				_vcamHelper.CamShowControlProperty(IntPtr.Zero, string.Empty);
			}
		}

		/// <summary>
		/// Live display is paused while ConfigureXD runs and is restored in finally. Afterwards
		/// every snapped file source gets alpha 128 if transparent preview is on and 255 otherwise;
		/// the live source is left unchanged.
		/// </summary>
		private void btnTilingSetting_Click(object sender, EventArgs e)
		{
			multiImageControl1.LiveEnabled = false;
			try
			{
				XdProperties xdProperties = new XdProperties();
				xdProperties.Load();
				commonProps.ConfigureXD(xdProperties);
				int num = ((!commonProps.TilingProperty.PreviewTransparent) ? 255 : 128);
				IImageSource[] imageSourceList = imageMap.ImageSourceList;
				foreach (IImageSource imageSource in imageSourceList)
				{
					if (imageSource is FileImageSource)
					{
						imageSource.Alpha = num;
					}
				}
				multiImageControl1.Invalidate();
			}
			finally
			{
				multiImageControl1.LiveEnabled = true;
			}
		}

		/// <summary>
		/// Any answer other than No clears everything: the map, the temporary files, the reference
		/// snap and the counter are reset, and a live source is added again.
		/// </summary>
		private void btnClear_Click(object sender, EventArgs e)
		{
			if (ETMessageBox.Show(MessageResource.DeleteSnapImages, MessageResource.Confirm, MessageBoxButtons.YesNo) != DialogResult.No)
			{
				imageMap.Reset();
				TemporaryFolder.Clean();
				multiImageControl1.LastSnapImage = null;
				fileNum = 0;
				multiImageControl1.SetScrollStatus();
				AddLiveImage();
			}
		}

		/// <summary>
		/// Stops the camera, then writes back only the auto-snap state, loading first so the other
		/// XD settings stay as they are on disk.
		/// </summary>
		private void XDMainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			_vcamHelper.CamQuit();
			XdProperties xdProperties = new XdProperties();
			xdProperties.Load();
			xdProperties.AutoSnap = chkAutoSnap.Checked;
			xdProperties.Save();
		}

		private void btnEnd_Click(object sender, EventArgs e)
		{
			multiImageControl1.LiveEnabled = false;
			try
			{
				if (!Directory.Exists(saveFolderPath))
				{
					Directory.CreateDirectory(saveFolderPath);
				}
				// Finds the next result number. It scans file names that start with result
				// followed by an integer, whatever their extension, takes the largest and adds 1,
				// or uses 0 if none is found. For example, result00003.bmp and result00010.bmp
				// give result00011.bmp.
				string[] files = Directory.GetFiles(saveFolderPath);
				int num = 0;
				int num2 = int.MinValue;
				string[] array = files;
				string text;
				foreach (string path in array)
				{
					text = Path.GetFileNameWithoutExtension(path);
					if (text.Length >= "result".Length && string.Equals(text.Substring(0, "result".Length), "result") && int.TryParse(text.Substring("result".Length), out int number))
					{
						if (num2 < number)
						{
							num2 = number;
						}
						num++;
					}
				}
				if (num2 == int.MinValue)
				{
					num2 = 0;
				}
				else
				{
					num2++;
				}
				text = $"{saveFolderPath}\\result{num2:D5}.bmp";
				imageMap.Save(text);
			}
			finally
			{
				multiImageControl1.LiveEnabled = true;
			}
		}

		private void btnDiscontinue_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Needs at least one map source and a reference snap. On OK, the live source moves to the
		/// last snap's location plus the shift chosen in the dialog. A snap is then taken with
		/// MatchAfterSnap turned off, so that placement is kept rather than re-matched.
		/// </summary>
		private void btnRecovery_Click(object sender, EventArgs e)
		{
			if (imageMap.ImageSourceList.Length == 0)
			{
				return;
			}
			FileImageSource lastSnapImage = multiImageControl1.LastSnapImage;
			if (lastSnapImage == null)
			{
				return;
			}
			using RecoveryForm recoveryForm = new RecoveryForm(lastSnapImage, imageMap.GetLiveImageSource());
			multiImageControl1.LiveEnabled = false;
			try
			{
				if (recoveryForm.ShowDialog() == DialogResult.OK)
				{
					LiveImageSource liveImageSource = imageMap.GetLiveImageSource();
					FileImageSource fileImageSource = multiImageControl1.LastSnapImage;
					liveImageSource.Location = fileImageSource.Location + recoveryForm.ShiftSize;
					XdProperties xdProperties = new XdProperties();
					xdProperties.Load();
					bool matchAfterSnap = xdProperties.MatchAfterSnap;
					// Saved to disk because SnapLiveImage reloads the properties from storage; the
					// finally block restores and saves the old value even if the snap fails.
					xdProperties.MatchAfterSnap = false;
					xdProperties.Save();
					try
					{
						btnSnap.PerformClick();
					}
					finally
					{
						xdProperties.MatchAfterSnap = matchAfterSnap;
						xdProperties.Save();
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions are logged and not rethrown, and live display is still restored.
				TraceLog.WriteExceptionInfo(ex);
			}
			finally
			{
				multiImageControl1.LiveEnabled = true;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XD.XDMainForm));
			this.btnCameraSetting = new System.Windows.Forms.Button();
			this.btnTilingSetting = new System.Windows.Forms.Button();
			this.btnDiscontinue = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.btnEnd = new System.Windows.Forms.Button();
			this.btnSnap = new System.Windows.Forms.Button();
			this.pnlBottomBase = new System.Windows.Forms.Panel();
			this.radLargeMagnification = new System.Windows.Forms.RadioButton();
			this.radSmallMagnification = new System.Windows.Forms.RadioButton();
			this.btnCancelSnap = new System.Windows.Forms.Button();
			this.chkAutoSnap = new System.Windows.Forms.CheckBox();
			this.btnRecovery = new System.Windows.Forms.Button();
			this.multiImageControl1 = new eTiling.XD.MultiImageControl();
			this.pnlBottomBase.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCameraSetting
			// 
			resources.ApplyResources(this.btnCameraSetting, "btnCameraSetting");
			this.btnCameraSetting.Name = "btnCameraSetting";
			this.btnCameraSetting.UseVisualStyleBackColor = true;
			this.btnCameraSetting.Click += new System.EventHandler(this.btnCameraSetting_Click);
			// 
			// btnTilingSetting
			// 
			resources.ApplyResources(this.btnTilingSetting, "btnTilingSetting");
			this.btnTilingSetting.Name = "btnTilingSetting";
			this.btnTilingSetting.UseVisualStyleBackColor = true;
			this.btnTilingSetting.Click += new System.EventHandler(this.btnTilingSetting_Click);
			// 
			// btnDiscontinue
			// 
			resources.ApplyResources(this.btnDiscontinue, "btnDiscontinue");
			this.btnDiscontinue.Name = "btnDiscontinue";
			this.btnDiscontinue.UseVisualStyleBackColor = true;
			this.btnDiscontinue.Click += new System.EventHandler(this.btnDiscontinue_Click);
			// 
			// btnClear
			// 
			resources.ApplyResources(this.btnClear, "btnClear");
			this.btnClear.Name = "btnClear";
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// btnEnd
			// 
			resources.ApplyResources(this.btnEnd, "btnEnd");
			this.btnEnd.Name = "btnEnd";
			this.btnEnd.UseVisualStyleBackColor = true;
			this.btnEnd.Click += new System.EventHandler(this.btnEnd_Click);
			// 
			// btnSnap
			// 
			resources.ApplyResources(this.btnSnap, "btnSnap");
			this.btnSnap.Name = "btnSnap";
			this.btnSnap.UseVisualStyleBackColor = true;
			this.btnSnap.Click += new System.EventHandler(this.btnSnap_Click);
			// 
			// pnlBottomBase
			// 
			resources.ApplyResources(this.pnlBottomBase, "pnlBottomBase");
			this.pnlBottomBase.Controls.Add(this.radLargeMagnification);
			this.pnlBottomBase.Controls.Add(this.radSmallMagnification);
			this.pnlBottomBase.Controls.Add(this.btnCancelSnap);
			this.pnlBottomBase.Controls.Add(this.btnCameraSetting);
			this.pnlBottomBase.Controls.Add(this.btnTilingSetting);
			this.pnlBottomBase.Controls.Add(this.chkAutoSnap);
			this.pnlBottomBase.Controls.Add(this.btnRecovery);
			this.pnlBottomBase.Controls.Add(this.btnSnap);
			this.pnlBottomBase.Controls.Add(this.btnDiscontinue);
			this.pnlBottomBase.Controls.Add(this.btnEnd);
			this.pnlBottomBase.Controls.Add(this.btnClear);
			this.pnlBottomBase.Name = "pnlBottomBase";
			// 
			// radLargeMagnification
			// 
			resources.ApplyResources(this.radLargeMagnification, "radLargeMagnification");
			this.radLargeMagnification.Name = "radLargeMagnification";
			this.radLargeMagnification.UseVisualStyleBackColor = true;
			this.radLargeMagnification.CheckedChanged += new System.EventHandler(this.radLargeMagnification_CheckedChanged);
			// 
			// radSmallMagnification
			// 
			resources.ApplyResources(this.radSmallMagnification, "radSmallMagnification");
			this.radSmallMagnification.Name = "radSmallMagnification";
			this.radSmallMagnification.UseVisualStyleBackColor = true;
			this.radSmallMagnification.CheckedChanged += new System.EventHandler(this.radSmallMagnification_CheckedChanged);
			// 
			// btnCancelSnap
			// 
			resources.ApplyResources(this.btnCancelSnap, "btnCancelSnap");
			this.btnCancelSnap.Name = "btnCancelSnap";
			this.btnCancelSnap.UseVisualStyleBackColor = true;
			this.btnCancelSnap.Click += new System.EventHandler(this.btnCancelSnap_Click);
			// 
			// chkAutoSnap
			// 
			resources.ApplyResources(this.chkAutoSnap, "chkAutoSnap");
			this.chkAutoSnap.Checked = true;
			this.chkAutoSnap.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAutoSnap.Name = "chkAutoSnap";
			this.chkAutoSnap.UseVisualStyleBackColor = true;
			// 
			// btnRecovery
			// 
			resources.ApplyResources(this.btnRecovery, "btnRecovery");
			this.btnRecovery.Name = "btnRecovery";
			this.btnRecovery.UseVisualStyleBackColor = true;
			this.btnRecovery.Click += new System.EventHandler(this.btnRecovery_Click);
			// 
			// multiImageControl1
			// 
			resources.ApplyResources(this.multiImageControl1, "multiImageControl1");
			this.multiImageControl1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.multiImageControl1.CenterImageLocation = new System.Drawing.Point(0, 0);
			this.multiImageControl1.LastSnapImage = null;
			this.multiImageControl1.LiveEnabled = false;
			this.multiImageControl1.Magnification = 1D;
			this.multiImageControl1.MatchingEnabled = true;
			this.multiImageControl1.MinimumSize = new System.Drawing.Size(0, 272);
			this.multiImageControl1.Name = "multiImageControl1";
			this.multiImageControl1.AutoSnapSatisfied += new System.EventHandler(this.multiImageControl1_AutoSnapSatisfied);
			// 
			// XDMainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlBottomBase);
			this.Controls.Add(this.multiImageControl1);
			this.Name = "XDMainForm";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Shown += new System.EventHandler(this.XDMainForm_Shown);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.XDMainForm_FormClosed);
			this.pnlBottomBase.ResumeLayout(false);
			this.pnlBottomBase.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
