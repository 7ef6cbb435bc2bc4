/*
 * Lets the user choose a low/high display range for a grayscale image while showing a histogram of
 * its levels and a live preview. The range slider and the two numeric text boxes mirror each
 * other; whenever one is written from code, the slider's ChangedSlider handler is detached or the
 * text watchers are set to Abort, so the write does not echo back. Every accepted change flows
 * through SetRangeToData, which copies the slider values into range, repaints the graph and, with
 * auto preview on, redraws the image. The image comes from the constructor's pointer or from a
 * chosen 16-bit grayscale TIFF; with no image the controls stay disabled until a file is loaded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MiraTo;
using MiraTo.D2Figure;
using MiraTo.Imaging;
using MiraTo.Imaging.Forms;
using MiraTo.VsEx.Imaging;
using eTiling.CustomControls;
using eTiling.Imaging;

namespace eTiling
{
	public partial class FormImageDisplayRange : Form
	{
		/// <summary>
		/// Keyed by text box so the handlers can find the watcher for their sender and set Abort on
		/// it.
		/// </summary>
		private Dictionary<TextBox, TextChangeWatcher> txtWatchers = new Dictionary<TextBox, TextChangeWatcher>();
		private int rangeMin;
		private int rangeMax;
		private IJaldanixImage jaldanixImageData;
		/// <summary>
		/// 256 drawing bins; each holds the largest count among the image levels that map to it.
		/// </summary>
		private long[] drawHistram = new long[256];
		private long histgramMax;
		/// <summary>
		/// Lowest and highest levels present in the histogram, applied by the optimization button.
		/// </summary>
		private uint optLo;
		private uint optHi;
		private ETImageData etImageData;
		private VsRange range;

		public FormImageDisplayRange(IntPtr pImageData, VsRange range)
		{
			InitializeComponent();

			this.range = range;

			// Fixed to the 16-bit range that the slider and both text boxes are checked against.
			rangeMin = 0;
			rangeMax = 65535;

			sldRange.Minimum = rangeMin;
			sldRange.Maximum = rangeMax;

			TextChangeWatcher lowWatcher = new TextChangeWatcher(txtLo);
			lowWatcher.TextChanged += txtLoWatcher_TextChanged;
			txtWatchers.Add(txtLo, lowWatcher);

			TextChangeWatcher hiWatcher = new TextChangeWatcher(txtHi);
			hiWatcher.TextChanged += txtHiWatcher_TextChanged;
			txtWatchers.Add(txtHi, hiWatcher);

			sldRange.ChangedSlider += sldRange_ChangedSlider;

			// Runs after the handlers are wired; at this point etImageData is still null, so no
			// preview is drawn yet.
			SetRangeToControl(range.Lo, range.Hi);

			imagePanel.AutoZoom = 1;

			// Without image data there is nothing to adjust, so editing and OK stay disabled until
			// btnImageFile_Click loads a file and enables them.
			if (pImageData == IntPtr.Zero)
			{
				pnlControl.Enabled = false;
				btnOK.Enabled = false;
			}
			else
			{
				jaldanixImageData = new JaldanixImageData(pImageData, false);
				etImageData = new ETImageData(pImageData, false);

				// Needs jaldanixImageData, so it must follow its creation.
				CreateHistgramData();

				imagePanel.pImageData = etImageData.DisplayImage;

				UpdatePreview();
			}

			ApplicationUIControlFont.SetApplicationFont(this);
			ApplicationScale.AutoFormScale(this);
		}

		protected override void Dispose(bool disposing)
		{
			// The image wrappers are released whatever the value of disposing.
			if(jaldanixImageData != null){
				jaldanixImageData.Dispose();
				jaldanixImageData = null;
			}

			if (etImageData != null)
			{
				etImageData.Dispose();
				etImageData = null;
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public VsRange DisplayRange
		{
			get { return range; }
		}

		private void FormImageDisplayRange_Load(object sender, EventArgs e)
		{
			var bounds = this.Bounds;
			WindowPositioning.SetBounds(this, bounds);

			var minimumSize = this.MinimumSize;
			minimumSize = ApplicationScale.ScaleControlSize(minimumSize);
			this.MinimumSize = ApplicationScale.AdjustNonClientSize(minimumSize);
		}

		private void btnPreview_Click(object sender, EventArgs e)
		{
			UpdatePreview();
		}

		private void chkAutoPreview_CheckedChanged(object sender, EventArgs e)
		{
			if (chkAutoPreview.Checked) UpdatePreview();
			// Manual preview is offered only while auto preview is off.
			btnPreview.Enabled = !chkAutoPreview.Checked;
		}

		private void btnRangeOptimization_Click(object sender, EventArgs e)
		{
			SetRangeToControl((int)optLo, (int)optHi);
		}

		private void btnRangeReset_Click(object sender, EventArgs e)
		{
			SetRangeToControl(rangeMin, rangeMax);
		}

		private void sldRange_ChangedSlider(object sender, EventArgs e)
		{
			// If the thumbs have crossed, swap them with the handler detached so the swap does not
			// re-enter this method.
			if (sldRange.LowValue > sldRange.HiValue)
			{
				sldRange.ChangedSlider -= sldRange_ChangedSlider;
				try
				{
					int reserve = sldRange.LowValue;
					sldRange.LowValue = sldRange.HiValue;
					sldRange.HiValue = reserve;
				}
				finally
				{
					sldRange.ChangedSlider += sldRange_ChangedSlider;
				}
			}

			// Abort keeps these text writes from being handled as user typing and pushed back into
			// the slider.
			txtWatchers[txtLo].Abort = true;
			txtWatchers[txtHi].Abort = true;
			try
			{
				txtLo.Text = sldRange.LowValue.ToString();
				txtHi.Text = sldRange.HiValue.ToString();
			}
			finally
			{
				txtWatchers[txtLo].Abort = false;
				txtWatchers[txtHi].Abort = false;
			}

			SetRangeToData();
		}

		private void txtLo_Validated(object sender, EventArgs e)
		{
			TextBox tb = (TextBox)sender;
			TextChangeWatcher watch = txtWatchers[tb];
			int value;
			// Accepted only if it parses and lies between rangeMin and the current high thumb;
			// e.g. with HiValue 1000, typing 1200 is rejected and the box reverts to the committed
			// range.Lo.
			if (int.TryParse(tb.Text, out value) && value >= rangeMin && value <= sldRange.HiValue)
			{
				sldRange.ChangedSlider -= sldRange_ChangedSlider;
				try
				{
					sldRange.LowValue = value;
				}
				finally
				{
					sldRange.ChangedSlider += sldRange_ChangedSlider;
				}
				SetRangeToData();
			}
			else
			{
				try
				{
					watch.Abort = true;

					tb.Text = range.Lo.ToString();
				}
				finally
				{
					watch.Abort = false;
				}
			}
		}

		/// <summary>
		/// Fires while typing; text that is not yet valid is ignored here and reverted only on
		/// validation.
		/// </summary>
		private void txtLoWatcher_TextChanged(object sender, ValuedEventArgs<Control> e)
		{
			int value;
			if (int.TryParse(((TextBox)e.Value).Text, out value) && value >= rangeMin && value <= sldRange.HiValue)
			{
				sldRange.ChangedSlider -= sldRange_ChangedSlider;
				try
				{
					sldRange.LowValue = value;
				}
				finally
				{
					sldRange.ChangedSlider += sldRange_ChangedSlider;
				}
				SetRangeToData();
			}
		}

		private void txtHi_Validated(object sender, EventArgs e)
		{
			TextBox tb = (TextBox)sender;
			TextChangeWatcher watch = txtWatchers[tb];
			int value;
			// Mirror of the low check: the value must lie between the low thumb and rangeMax,
			// otherwise the box reverts to range.Hi.
			if (int.TryParse(tb.Text, out value) && value <= rangeMax && value >= sldRange.LowValue)
			{
				sldRange.ChangedSlider -= sldRange_ChangedSlider;
				try
				{
					sldRange.HiValue = value;
				}
				finally
				{
					sldRange.ChangedSlider += sldRange_ChangedSlider;
				}
				SetRangeToData();
			}
			else
			{
				try
				{
					watch.Abort = true;

					tb.Text = range.Hi.ToString();
				}
				finally
				{
					watch.Abort = false;
				}
			}
		}

		private void txtHiWatcher_TextChanged(object sender, ValuedEventArgs<Control> e)
		{
			int value;
			if (int.TryParse(((TextBox)e.Value).Text, out value) && value <= rangeMax && value >= sldRange.LowValue)
			{
				sldRange.ChangedSlider -= sldRange_ChangedSlider;
				try
				{
					sldRange.HiValue = value;
				}
				finally
				{
					sldRange.ChangedSlider += sldRange_ChangedSlider;
				}
				SetRangeToData();
			}
		}

		private void graph_Paint(object sender, PaintEventArgs e)
		{
			Rectangle bounds = new Rectangle(0, 0, graph.Width, graph.Height);
			// One pixel is taken off the width and height so the outline's right and bottom edges
			// stay inside the panel.
			Rectangle border = new Rectangle(bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);

			using (Pen p = new Pen(Color.Black))
				e.Graphics.DrawRectangle(p, border);

			// Plot area inset 1 pixel left and right and 2 pixels top and bottom inside the
			// border.
			Rectangle graphArea = new Rectangle(border.Left + 1, border.Top + 2, border.Width - 2, border.Height - 4);

			using (Pen p = new Pen(Color.Red))
			{
				if (histgramMax != 0)
				{
					// Dividing by 255 puts bin 255 on the right edge; e.g. with a 200-pixel area,
					// bin 128 lands at 128/255*200 = 100 pixels from the left.
					double xScale = this.drawHistram.Length - 1;
					double yScale = this.histgramMax;

					Point last = Point.Empty;

					for (int i = 0; i < drawHistram.Length; i++)
					{
						double xVal = i / xScale;
						int x = (int)(graphArea.Width * xVal) + graphArea.Left;

						double yVal = this.drawHistram[i] / yScale;
						int y = graphArea.Bottom - (int)(graphArea.Height * yVal);

						if (i == 0)
							last = new Point(x, y);
						else
						{
							Point now = new Point(x, y);
							e.Graphics.DrawLine(p, last, now);
							last = now;
						}
					}
				}
				else e.Graphics.DrawLine(p, graphArea.Left, graphArea.Bottom, graphArea.Right, graphArea.Bottom);
			}

			if (jaldanixImageData != null)
			{
				using (Pen p = new Pen(Color.Black))
				{
					// Marker positions scale by Depth - 1, so a Hi of 65535 with Depth 65536 falls
					// on the right edge of the plot area.
					double loVal = (double)range.Lo / (double)(jaldanixImageData.Depth - 1);
					int loX = (int)(graphArea.Width * loVal) + graphArea.Left;

					double hiVal = (double)range.Hi / (double)(jaldanixImageData.Depth - 1);
					int hiX = (int)(graphArea.Width * hiVal) + graphArea.Left;

					e.Graphics.DrawLine(p, loX, border.Top, loX, border.Bottom);
					e.Graphics.DrawLine(p, hiX, border.Top, hiX, border.Bottom);
				}
			}
		}

		private void btnImageFile_Click(object sender, EventArgs e)
		{
			if (openFileDialog.ShowDialog() != DialogResult.OK)
				return;

			using (var tiff = new TiffImageData(openFileDialog.FileName))
			{
				// Only 16-bit grayscale files are accepted; anything else shows a warning and
				// leaves the current image in place.
				if (tiff.ImagePixelFormat != JaldanixPixelFormat.Gray16U)
				{
					ETMessageBox.Show(Resources.MessageResource.ImageIsNot16bitGrayscale, Resources.MessageResource.Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				// The panel's pointer is cleared before the old wrappers are disposed so it is not
				// left pointing at released data.
				imagePanel.pImageData = IntPtr.Zero;

				if (jaldanixImageData != null)
				{
					jaldanixImageData.Dispose();
					jaldanixImageData = null;
				}
				if (etImageData != null)
				{
					etImageData.Dispose();
					etImageData = null;
				}

				tiff.LoadImageData();

				var imageData = tiff.ExtractImageData();
				this.jaldanixImageData = imageData;
				etImageData = new ETImageData(imageData.ImageDataPointer, false);

				imagePanel.pImageData = etImageData.DisplayImage;

				UpdatePreview();

				// The histogram, its Min/Max and the graph are refreshed for the new image; the
				// preview just above uses the unchanged range.
				CreateHistgramData();

				graph.Invalidate();

				txtImageFile.Text = tiff.FilePath;

				pnlControl.Enabled = true;
				btnOK.Enabled = true;
			}
		}

		private void CreateHistgramData()
		{
			IRoi roi = new RectangleRoi(new D2Rectangle(0, 0, jaldanixImageData.Width, jaldanixImageData.Height));

			using (JaldanixHistgram histgram = new JaldanixHistgram())
			{
				histgram.GetHistgram(jaldanixImageData, roi, JaldanixChannel.Gray, false);

				Array.Clear(this.drawHistram, 0, this.drawHistram.Length);
				histgramMax = 0;
				for (int i = 0; i < jaldanixImageData.Depth; i++)
				{
					uint val = histgram.GetHistgram(i);
					histgramMax = Math.Max(histgramMax, val);
					// Maps a level to a drawing bin; e.g. with Depth 65536, level 300 gives
					// 300*256/65536 = 1.
					int pos = i * this.drawHistram.Length / jaldanixImageData.Depth;
					if (val > this.drawHistram[pos]) this.drawHistram[pos] = val;
				}

				optLo = histgram.Min;
				optHi = histgram.Max;
			}
		}

		private void SetRangeToControl(int low, int hi)
		{
			// Nothing is written when the slider already shows these values, so no redundant
			// preview is triggered.
			if (sldRange.LowValue != low
				|| sldRange.HiValue != hi)
			{
				sldRange.ChangedSlider -= sldRange_ChangedSlider;
				txtWatchers[txtLo].Abort = true;
				txtWatchers[txtHi].Abort = true;
				try
				{
					sldRange.HiValue = hi;
					sldRange.LowValue = low;
					txtHi.Text = hi.ToString();
					txtLo.Text = low.ToString();
				}
				finally
				{
					sldRange.ChangedSlider += sldRange_ChangedSlider;
					txtWatchers[txtLo].Abort = false;
					txtWatchers[txtHi].Abort = false;
				}

				// Because both sources of echo are suppressed above, this is the single place the
				// new range is committed.
				SetRangeToData();
			}
		}

		private void SetRangeToData()
		{
			// Acts only on a real change, so the many callers can invoke it without repeated
			// repaints or previews.
			if (range.Hi != sldRange.HiValue
					|| range.Lo != sldRange.LowValue)
			{
				range.Hi = sldRange.HiValue;
				range.Lo = sldRange.LowValue;
				graph.Invalidate();
				if (chkAutoPreview.Checked) UpdatePreview();
			}
		}

		private void UpdatePreview()
		{
			// Skipped while no image is loaded.
			if (etImageData != null)
			{
				etImageData.DisplayRange = range;

				etImageData.UpdateImage();

				imagePanel.Invalidate();
			}
		}
	}
}
