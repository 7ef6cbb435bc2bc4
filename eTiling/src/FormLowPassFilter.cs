/*
 * Previews a filtered copy of a background image and lets the user save that copy. The constructor
 * allocates a destination image with the source's size, pixel format and palette. It sizes the
 * track bar from the source width and runs a first pass. Static fields hold both images, the
 * filter size, the region and the preview panel, so the static DoProcessing can run JaldanixSpline
 * from source into destination and show the result. Track bar drags only record the size;
 * processing reruns on mouse release. OK asks for a file, writes the destination in the chosen
 * format and exposes the path through BackGroundFilePath.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MiraTo;
using MiraTo.Imaging;
using eTiling.Imaging;
using eTiling.CustomControls;

namespace eTiling
{
	public class FormLowPassFilter : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private MiraTo.Imaging.ImagePanel imagePanel;
		private System.Windows.Forms.GroupBox groupDisplay;
		private eTiling.CustomControls.CustomCheckBox checkAutoSize;
		private System.Windows.Forms.GroupBox groupFilePath;
		private System.Windows.Forms.TextBox textBase;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button buttonBasePath;
		private eTiling.CustomControls.CustomHorizontalTrackBar trackObject;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.Label labelNoize;
		private System.Windows.Forms.TextBox textNoize;
		private eTiling.CustomControls.CustomRadioButton radioSource;
		private eTiling.CustomControls.CustomRadioButton radioLowPass;
		private ControlAlignment controlAlignment1 ;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The source image belongs to the caller; the destination is created in the constructor
		/// and released in Dispose.
		/// </summary>
		private static ETImageData _pBgImageData = null;
		private static ETImageData _pDstImageData = null;
		/// <summary>
		/// X and Y stay at zero, and DoProcessing sets the size to the whole image, so the filter
		/// covers every pixel.
		/// </summary>
		private static Rectangle _roi = new Rectangle();
		/// <summary>
		/// Static so the static DoProcessing can reach the panel of the most recently constructed
		/// form.
		/// </summary>
		private static ImagePanel _staticImagePanel = null;
		private static int _objectSize = 0;

		private string _strBgFilePath = "";

		internal FormLowPassFilter(ETImageData pBgImageData, string strBgFilePath)
		{
			InitializeComponent();

			//Set Application Icon
			if (TilingConfig.ApplicationIcon != null) this.Icon = TilingConfig.ApplicationIcon;

			_strBgFilePath = strBgFilePath;
			textBase.Text = strBgFilePath;

			_pBgImageData	= pBgImageData;
			if (_pBgImageData != null)
			{
				// The marshalled header supplies width, height, pixel format and palette for
				// building a matching destination.
				ImageData srcImageData = Utility.MarshalPtrToImageData(_pBgImageData.SrcImage);
				ETColorPalette palette = null;
                // A palette is copied only when the source has one (non-zero pointer); otherwise
                // the destination gets null.
                if (srcImageData.Palette != IntPtr.Zero)
                {
                    palette = ETColorPalette.CreateFromVisColorPalette(srcImageData.Palette);
                }
                _pDstImageData = new ETImageData((int)srcImageData.Width, (int)srcImageData.Height, srcImageData.PixelFormat, palette);
				// Copying the display range makes both previews render pixel values the same way.
				_pDstImageData.DisplayRange	= _pBgImageData.DisplayRange;
				_pDstImageData.UpdateImage();

				// The size ranges from 2 up to the image width and starts at a quarter of it, for
				// example 256 for a 1024-pixel-wide image.
				trackObject.Minimum = 2;
				trackObject.Maximum	= (int)srcImageData.Width;
				trackObject.Value	= (int)srcImageData.Width/4;
				_objectSize = (int)srcImageData.Width/4;
				textNoize.Text = _objectSize.ToString();
			}

			textBase.SelectionStart = textBase.Text.Length;
			textBase.Focus();
			textBase.ScrollToCaret();

			imagePanel.AutoZoom	= 1;
			_staticImagePanel = imagePanel;

			// The first result is computed before the form is shown; the filtered radio button is
			// checked by default, so that result is what appears.
			DoProcessing();

			ApplicationUIControlFont.SetApplicationFont(this);
			ApplicationScale.AutoFormScale(this);
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Released whatever the value of disposing, because this form created it; nulling it
			// makes DoProcessing skip its work afterwards.
			if (_pDstImageData != null)
			{
				_pDstImageData.Dispose();
				_pDstImageData = null;
			}
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormLowPassFilter));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.imagePanel = new MiraTo.Imaging.ImagePanel();
			this.groupDisplay = new System.Windows.Forms.GroupBox();
			this.radioLowPass = new eTiling.CustomControls.CustomRadioButton();
			this.radioSource = new eTiling.CustomControls.CustomRadioButton();
			this.checkAutoSize = new eTiling.CustomControls.CustomCheckBox();
			this.groupFilePath = new System.Windows.Forms.GroupBox();
			this.textNoize = new System.Windows.Forms.TextBox();
			this.labelNoize = new System.Windows.Forms.Label();
			this.trackObject = new eTiling.CustomControls.CustomHorizontalTrackBar();
			this.buttonBasePath = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBase = new System.Windows.Forms.TextBox();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.controlAlignment1 = new eTiling.ControlAlignment();
			this.groupDisplay.SuspendLayout();
			this.groupFilePath.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackObject)).BeginInit();
			this.SuspendLayout();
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
			// imagePanel
			// 
			resources.ApplyResources(this.imagePanel, "imagePanel");
			this.imagePanel.AutoZoom = 0;
			this.imagePanel.BackColor = System.Drawing.SystemColors.ControlDark;
			this.imagePanel.FrameColor = System.Drawing.Color.Red;
			this.imagePanel.GridLineHorizontalInterval = 100;
			this.imagePanel.GridLinesVisible = false;
			this.imagePanel.GridLineVerticalInterval = 100;
			this.imagePanel.HighSpeedDrawMode = false;
			this.imagePanel.Name = "imagePanel";
			this.imagePanel.OverlapRectangle = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.imagePanel.ResizeScale = 1;
			this.imagePanel.ROI = new System.Drawing.Rectangle(0, 0, 0, 0);
			this.imagePanel.RoiColor = System.Drawing.Color.Orange;
			this.imagePanel.RoiWidth = 0;
			this.imagePanel.ScaleAppear = null;
			this.imagePanel.SourceImageCalibration = 1;
			this.imagePanel.VisibleFrame = false;
			this.imagePanel.VisibleScale = false;
			this.imagePanel.Zoom = 1F;
			// 
			// groupDisplay
			// 
			resources.ApplyResources(this.groupDisplay, "groupDisplay");
			this.groupDisplay.Controls.Add(this.radioLowPass);
			this.groupDisplay.Controls.Add(this.radioSource);
			this.groupDisplay.Controls.Add(this.checkAutoSize);
			this.groupDisplay.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupDisplay.Name = "groupDisplay";
			this.groupDisplay.TabStop = false;
			// 
			// radioLowPass
			// 
			this.radioLowPass.Checked = true;
			resources.ApplyResources(this.radioLowPass, "radioLowPass");
			this.radioLowPass.Name = "radioLowPass";
			this.radioLowPass.TabStop = true;
			this.radioLowPass.CheckedChanged += new System.EventHandler(this.radioLowPass_CheckedChanged);
			// 
			// radioSource
			// 
			resources.ApplyResources(this.radioSource, "radioSource");
			this.radioSource.Name = "radioSource";
			this.radioSource.CheckedChanged += new System.EventHandler(this.radioSource_CheckedChanged);
			// 
			// checkAutoSize
			// 
			resources.ApplyResources(this.checkAutoSize, "checkAutoSize");
			this.checkAutoSize.Checked = true;
			this.checkAutoSize.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkAutoSize.Name = "checkAutoSize";
			this.checkAutoSize.CheckedChanged += new System.EventHandler(this.checkAutoSize_CheckedChanged);
			// 
			// groupFilePath
			// 
			resources.ApplyResources(this.groupFilePath, "groupFilePath");
			this.groupFilePath.Controls.Add(this.textNoize);
			this.groupFilePath.Controls.Add(this.labelNoize);
			this.groupFilePath.Controls.Add(this.trackObject);
			this.groupFilePath.Controls.Add(this.buttonBasePath);
			this.groupFilePath.Controls.Add(this.label2);
			this.groupFilePath.Controls.Add(this.textBase);
			this.groupFilePath.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupFilePath.Name = "groupFilePath";
			this.groupFilePath.TabStop = false;
			// 
			// textNoize
			// 
			resources.ApplyResources(this.textNoize, "textNoize");
			this.textNoize.Name = "textNoize";
			this.textNoize.ReadOnly = true;
			// 
			// labelNoize
			// 
			resources.ApplyResources(this.labelNoize, "labelNoize");
			this.labelNoize.Name = "labelNoize";
			// 
			// trackObject
			// 
			resources.ApplyResources(this.trackObject, "trackObject");
			this.trackObject.Maximum = 100;
			this.trackObject.Minimum = 2;
			this.trackObject.Name = "trackObject";
			this.trackObject.Value = 2;
			this.trackObject.ValueChanged += new System.EventHandler(this.trackObject_ValueChanged);
			this.trackObject.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackObject_MouseUp);
			// 
			// buttonBasePath
			// 
			resources.ApplyResources(this.buttonBasePath, "buttonBasePath");
			this.buttonBasePath.Name = "buttonBasePath";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
            // 
            // textBase
            // 
            resources.ApplyResources(this.textBase, "textBase");
            this.textBase.Name = "textBase";
            this.textBase.ReadOnly = true;
			// 
			// controlAlignment1
			// 
			this.controlAlignment1.Align = ControlAlign.VerticalCenter;
			this.controlAlignment1.Components = new System.ComponentModel.Component[] {this.textBase};
			this.controlAlignment1.Reference = this.buttonBasePath;
			// 
			// FormLowPassFilter
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.groupFilePath);
			this.Controls.Add(this.groupDisplay);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.imagePanel);
			this.MinimizeBox = false;
			this.Name = "FormLowPassFilter";
			this.Load += new System.EventHandler(this.FormLowPassFilter_Load);
			this.groupDisplay.ResumeLayout(false);
			this.groupFilePath.ResumeLayout(false);
			this.groupFilePath.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackObject)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		public string BackGroundFilePath
		{
			get { return _strBgFilePath; }
		}

		private static void DoProcessing()
		{
			if (_pBgImageData != null && _pDstImageData != null)
			{
				ImageData bgImageData = Utility.MarshalPtrToImageData(_pBgImageData.SrcImage);
				_roi.Width  = (int)bgImageData.Width;
				_roi.Height = (int)bgImageData.Height;
				// The display image is refreshed only on a nonzero return; otherwise the
				// destination keeps its previous contents.
				if (JaldanixProcessing.JaldanixSpline(_pBgImageData.SrcImage, _pDstImageData.SrcImage, 1, _objectSize, _objectSize, _roi) != 0)
				{
					_pDstImageData.UpdateImage();
				}
			}

			// Reached even when no source image was given, so the destination image is checked
			// first.
			if (_pDstImageData != null)
			{
				_staticImagePanel.pImageData = _pDstImageData.DisplayImage;
				_staticImagePanel.UpdateImage();
			}
		}
		
		private void UpdatePreview()
		{
			if (radioSource.Checked)
			{
				imagePanel.pImageData		= _pBgImageData.DisplayImage;
			}
			else
			{
				imagePanel.pImageData		= _pDstImageData.DisplayImage;
			}

			imagePanel.UpdateImage();
			// Auto zoom is turned back on after every switch, whatever the check box shows.
			imagePanel.AutoZoom = 1;
		}

		private void checkAutoSize_CheckedChanged(object sender, System.EventArgs e)
		{
			if (checkAutoSize.Checked)
			{
				this.imagePanel.AutoZoom = 1;
			}
			else
			{
				this.imagePanel.AutoZoom = 0;
			}
			imagePanel.UpdateImage();
		}

		private void checkSource_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdatePreview();
		}

		private void trackObject_ValueChanged(object sender, System.EventArgs e)
		{
			// Only records the size while dragging; the filter runs once, in trackObject_MouseUp.
			_objectSize = trackObject.Value;
			textNoize.Text = _objectSize.ToString();
		}

		private void trackObject_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			DoProcessing();
			// If the filtered view is already checked, no CheckedChanged fires, but DoProcessing
			// has already refreshed the panel.
			radioLowPass.Checked = true;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			radioLowPass.Checked = true;

			if (_pDstImageData == null) return ;

			if (System.IO.File.Exists(_strBgFilePath))
			{
				saveFileDialog.InitialDirectory	= System.IO.Path.GetDirectoryName(_strBgFilePath);
			}
			
			saveFileDialog.Filter = "Bitmap Image|*.bmp|Jpeg Image|*.jpg|Tiff Image|*.tif";
			saveFileDialog.Title = "Save an Image File";
			if (saveFileDialog.ShowDialog() != DialogResult.OK)
			{
				// Keeps the form open instead of closing with the OK result set on the button.
				this.DialogResult = DialogResult.None;
				return ;
			}
			
			string fileName = saveFileDialog.FileName;
			
			// FilterIndex is 1-based: 1 is BMP, 2 JPEG, 3 TIFF. BMP writes the raw data for RGB
			// images and the display-range rendering for others. JPEG always writes the rendering
			// at quality 90, and TIFF always writes the raw data.
			if (saveFileDialog.FilterIndex == 1)
			{
				if (_pDstImageData.SrcImagePixelFormat == JaldanixPixelFormat.JALDANIX_PIXEL_FORMAT_RGB)
				{
					JaldanixCommon.JaldanixSaveImageDataToBmp(_pDstImageData.SrcImage, fileName);
				}
				else
				{
					JaldanixCommon.JaldanixSaveImageDataToBmp( _pDstImageData.DisplayImage, fileName);
				}
			}
			else if (saveFileDialog.FilterIndex == 2)
			{
				JaldanixCommon.JaldanixSaveImageDataToJpeg(_pDstImageData.DisplayImage, fileName, 90);
			}
			else if (saveFileDialog.FilterIndex == 3)
			{
				JaldanixCommon.JaldanixSaveImageDataToTiff(_pDstImageData.SrcImage, fileName);
			}

			// The caller reads the saved path through BackGroundFilePath.
			_strBgFilePath = fileName;
		}

		private void radioLowPass_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdatePreview();
		}

		private void radioSource_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdatePreview();
		}

        private void FormLowPassFilter_Load(object sender, EventArgs e)
        {
            Rectangle rect = this.Bounds;
            WindowPositioning.SetBounds(this, rect); //Only used to prevent from moving away from screen.

            Size sz = this.MinimumSize;
            // The minimum size is scaled for the system setting first, then adjusted for the
            // non-client area.
            sz = ApplicationScale.ScaleControlSize(sz); //This method should be used when the current system scale is not applied yet.
            this.MinimumSize = ApplicationScale.AdjustNonClientSize(sz);
        }
    }
}
