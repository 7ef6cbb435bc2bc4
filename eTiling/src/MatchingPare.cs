using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MiraTo;
using MiraTo.Imaging;

namespace eTiling
{
	/// <summary>
	/// Grey component used to make the matching edge images; Max takes the native default.
	/// </summary>
	internal enum GrayScaleElement
	{
		Max,
		Avg,
		R,
		G,
		B
	}

	/// <summary>
	/// A pair of neighbouring tiles (the previous, fixed one and the recent one) with their overlap
	/// rectangles in each tile's own coordinates. It matches the pair and shows both overlaps side
	/// by side, with the template areas when VisibleOverlay is set.
	/// </summary>
	internal class MatchingPare : UserControl
	{
		private FlexibleResizeImageData previousImage;
		private FlexibleResizeImageData recentImage;
		private Rectangle recentTemplate;
		private int autoScaleCount;

		public MatchingPare()
		{
			this.DoubleBuffered = true;
		}

		public TilingProperty TilingProp { get; set; } = new TilingProperty();

		public FlexibleResizeImageData PreviousImage
		{
			get { return this.previousImage; }
			set
			{
				this.previousImage = value;
				this.Invalidate();
			}
		}

		public FlexibleResizeImageData RecentImage
		{
			get { return this.recentImage; }
			set
			{
				this.recentImage = value;
				this.Invalidate();
			}
		}

		public Rectangle PreviousOverlap { get; set; }

		public Rectangle RecentOverlap { get; set; }

		/// <summary>Where the recent tile's origin lies in the previous tile's coordinates.</summary>
		public Point DetailMatchingPoint { get; set; }

		public bool VisibleOverlay { get; set; }

		public int Quality { get { return this.TilingProp.MatchingQuality; } }

		public int SearchWidth { get { return this.TilingProp.SearchSize; } }

		public int TemplateSize { get { return this.TilingProp.TemplateSize; } }

		public GrayScaleElement GrayScaleElement
		{
			get { return (GrayScaleElement)(int)this.TilingProp.GrayScaleComponent; }
		}

		public JaldanixGrayScaleComponent JaldanixGrayScaleElement
		{
			get { return TilingProperty.ConvertGrayScaleComponent(this.TilingProp.GrayScaleComponent); }
		}

		public void BeginAutoScale()
		{
			this.autoScaleCount++;
		}

		public void EndAutoScale()
		{
			this.autoScaleCount--;
			this.Invalidate();
		}

		public void SearchTemplateArea(BackgroundWorkerET bgw)
		{
			this.SearchTemplateArea();
		}

		/// <summary>
		/// Picks the most textured TemplateSize square of the recent overlap.
		/// </summary>
		public void SearchTemplateArea()
		{
			IntPtr sobel = this.CreateSobel(this.recentImage, this.RecentOverlap);
			try
			{
				Point p;
				ImageMatchingTemplateAreaDecider.Decide(sobel, this.RecentOverlap, this.TemplateSize, this.Quality, out p);
				this.recentTemplate = new Rectangle(p, new Size(this.TemplateSize, this.TemplateSize));
			}
			finally
			{
				JaldanixCommon.JaldanixFreeImageData(sobel);
			}
		}

		/// <summary>
		/// Finds the recent template in the previous tile within SearchWidth of its expected place
		/// and sets DetailMatchingPoint. Returns 1, or -1 when nothing matched.
		/// </summary>
		public int DetailMatching()
		{
			Rectangle previousTemplate = this.recentTemplate;
			previousTemplate.Offset(this.PreviousOverlap.X - this.RecentOverlap.X, this.PreviousOverlap.Y - this.RecentOverlap.Y);
			Point offset;
			double correlation;
			double[,] map;
			if (!this.Match(this.previousImage, this.recentImage, previousTemplate, this.recentTemplate, this.SearchWidth,
				out offset, out correlation, out map))
			{
				return -1;
			}
			this.DetailMatchingPoint = new Point(previousTemplate.X + offset.X - this.recentTemplate.X,
				previousTemplate.Y + offset.Y - this.recentTemplate.Y);
			this.Invalidate();
			return 1;
		}

		/// <summary>
		/// Finds the previous tile's template at basePoint in the recent tile within searchWidth.
		/// The result's Offset is the shift of the recent tile; null when nothing matched.
		/// </summary>
		public ImageMapMatchingResult DetailMatching(Point basePoint, int searchWidth)
		{
			Rectangle template = Rectangle.Intersect(new Rectangle(basePoint, new Size(this.TemplateSize, this.TemplateSize)),
				this.PreviousOverlap);
			Rectangle expected = template;
			expected.Offset(this.RecentOverlap.X - this.PreviousOverlap.X, this.RecentOverlap.Y - this.PreviousOverlap.Y);
			Point offset;
			double correlation;
			double[,] map;
			if (!this.Match(this.recentImage, this.previousImage, expected, template, searchWidth, out offset, out correlation, out map))
			{
				return null;
			}
			return new ImageMapMatchingResult(0, 0)
			{
				Correlation = correlation, Offset = new Point(-offset.X, -offset.Y), CorrelationMap = map
			};
		}

		/// <summary>
		/// Places the recent tile over the previous one, searching the whole image size around
		/// initialOffset, and sets DetailMatchingPoint. Returns 1 or -1.
		/// </summary>
		public int RoughMatching(BackgroundWorkerET bgw, Point initialOffset)
		{
			if (this.previousImage == null || this.recentImage == null)
			{
				return -1;
			}
			Size size = new Size(Math.Min(this.previousImage.Size.Width, this.recentImage.Size.Width),
				Math.Min(this.previousImage.Size.Height, this.recentImage.Size.Height));
			bool edge = this.TilingProp.ImageType == 0;
			IntPtr previous = edge
				? this.CreateSobel(this.previousImage, new Rectangle(Point.Empty, this.previousImage.Size))
				: this.previousImage.SrcImagePtr;
			IntPtr recent = edge
				? this.CreateSobel(this.recentImage, new Rectangle(Point.Empty, this.recentImage.Size))
				: this.recentImage.SrcImagePtr;
			IntPtr map = IntPtr.Zero;
			try
			{
				Point offset;
				int ret = JaldanixProcessing.JaldanixAutoOverlapDetectNCM(previous, recent, initialOffset,
					size.Width, size.Height,
					this.TilingProp.HorizontalVerticalOnly ? 0.7 : 0.1, this.TilingProp.EdgeThreshold, out offset, out map);
				if (ret == 0)
				{
					return -1;
				}
				this.DetailMatchingPoint = offset;
				return 1;
			}
			finally
			{
				if (map != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(map);
				}
				if (edge)
				{
					JaldanixCommon.JaldanixFreeImageData(previous);
					JaldanixCommon.JaldanixFreeImageData(recent);
				}
			}
		}

		/// <summary>
		/// Normalised cross-correlation of template (in b) searched around expected (in a).
		/// offset is the template's shift from expected; map is indexed [y, x].
		/// </summary>
		private bool Match(FlexibleResizeImageData a, FlexibleResizeImageData b, Rectangle expected, Rectangle template, int searchWidth,
			out Point offset, out double correlation, out double[,] map)
		{
			offset = Point.Empty;
			correlation = double.NaN;
			map = null;
			if (a == null || b == null || template.Width <= 0 || template.Height <= 0)
			{
				return false;
			}
			IntPtr pMap;
			int ret = (this.GrayScaleElement == GrayScaleElement.Max)
				? JaldanixProcessing.JaldanixPatternMatchingNCM(a.SrcImagePtr, b.SrcImagePtr, expected, template, searchWidth, 1,
					out offset, out pMap, out correlation)
				: JaldanixProcessing.JaldanixPatternMatchingNCMEx(a.SrcImagePtr, b.SrcImagePtr, expected, template, searchWidth, 1,
					out offset, out pMap, out correlation, this.JaldanixGrayScaleElement);
			if (pMap != IntPtr.Zero)
			{
				int n = searchWidth * 2 + 1;
				double[] values = new double[n * n];
				Marshal.Copy(pMap, values, 0, values.Length);
				Marshal.FreeHGlobal(pMap);
				map = new double[n, n];
				Buffer.BlockCopy(values, 0, map, 0, values.Length * sizeof(double));
			}
			return ret != 0;
		}

		/// <summary>
		/// Sobel edge image of rect (8-bit, 16-bit for 16-bit images), the size of the whole image.
		/// </summary>
		private IntPtr CreateSobel(FlexibleResizeImageData image, Rectangle rect)
		{
			JaldanixPixelFormat format = (image.PixelFormat == JaldanixPixelFormat.Gray16 || image.PixelFormat == JaldanixPixelFormat.Bgr48)
				? JaldanixPixelFormat.Gray16 : JaldanixPixelFormat.Gray8;
			IntPtr sobel = JaldanixCommon.JaldanixAllocImageData(image.Size.Width, image.Size.Height, format);
			if (this.GrayScaleElement == GrayScaleElement.Max)
			{
				JaldanixProcessing.JaldanixFilteringSobel(image.SrcImagePtr, sobel, rect);
			}
			else
			{
				JaldanixProcessing.JaldanixFilteringSobelEx(image.SrcImagePtr, sobel, rect, this.JaldanixGrayScaleElement);
			}
			return sobel;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (this.autoScaleCount > 0)
			{
				return;
			}
			int half = this.ClientSize.Width / 2;
			DrawOverlap(e.Graphics, this.previousImage, this.PreviousOverlap, new Rectangle(0, 0, half, this.ClientSize.Height),
				Rectangle.Empty);
			Rectangle template = this.recentTemplate;
			template.Offset(-this.RecentOverlap.X, -this.RecentOverlap.Y);
			DrawOverlap(e.Graphics, this.recentImage, this.RecentOverlap,
				new Rectangle(half, 0, this.ClientSize.Width - half, this.ClientSize.Height),
				this.VisibleOverlay ? template : Rectangle.Empty);
		}

		private static void DrawOverlap(Graphics g, FlexibleResizeImageData image, Rectangle overlap, Rectangle area, Rectangle template)
		{
			if (image == null || image.ImageData == null || overlap.Width <= 0 || overlap.Height <= 0)
			{
				return;
			}
			float scale = Math.Min((float)area.Width / overlap.Width, (float)area.Height / overlap.Height);
			RectangleF dest = new RectangleF(area.X, area.Y, overlap.Width * scale, overlap.Height * scale);
			using (Bitmap bitmap = image.ImageData.GetDisplayBitmap())
			{
				g.DrawImage(bitmap, dest, overlap, GraphicsUnit.Pixel);
			}
			if (!template.IsEmpty)
			{
				g.DrawRectangle(Pens.Red, dest.X + template.X * scale, dest.Y + template.Y * scale,
					template.Width * scale, template.Height * scale);
			}
		}
	}
}
