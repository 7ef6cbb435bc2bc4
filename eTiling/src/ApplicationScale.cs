/*
 * Holds process-wide scale factors that Initialize sets once and that every scaling helper then
 * reads; before Initialize the helpers return their input unchanged. Scale and PrimaryScale are
 * monitor DPI over 96, Magnification is the caller's factor, and FontScale divides it by
 * PrimaryScale. AutoFormScale walks a form's control tree, rescaling fonts by FontScale and
 * positions, sizes, images and columns by Magnification, then widens the window frame by the
 * difference in system metrics between the primary and target DPI. Right- or bottom-anchored
 * controls get a ControlAutoLayout helper that recomputes their margin once their handle exists
 * and then leaves the pending list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace eTiling
{
	/// <summary>
	/// アプリケーションのスケールを制御するための静的クラスです。
	/// </summary>
	internal static class ApplicationScale
	{
		// 自動レイアウト完了後に破棄される一時的なコントロール
		private static List<ControlAutoLayout> autoLayoutControls = new List<ControlAutoLayout>();

		// dpi単位のシステムメトリックを保存するキャッシュ
		private static Dictionary<uint, SystemMetrics> systemMetricsFromDpi = new Dictionary<uint, SystemMetrics>();

		/// <summary>
		/// Gets アプリケーションのスケールを取得します。
		/// </summary>
		public static float Scale { get; private set; } = 1.0f;

		/// <summary>
		/// Gets メインディスプレイのスケールを取得します。
		/// </summary>
		public static float PrimaryScale { get; private set; } = 1.0f;

		/// <summary>
		/// Gets 倍率を取得します。アプリケーションがこの倍率でデザインされている場合に、Scale == Magnification となります。
		/// </summary>
		/// <remarks>
		/// アプリケーションのデザインが設定されている画面のスケールと実行している画面のスケールが異なる場合、
		/// レイアウトを調整して整合性を取ります。<br/>
		/// Scaleはその実行画面のスケール、Magnificationはミスマッチを引いた倍率を表します。<br/>
		/// これらの値はApplicationScale.Initializeメソッドによって初期化され、値はこのクラスの全てのメソッドで一貫して使用されます。<br/>
		/// <br/>
		/// 主な使用シナリオは、プログラムで作られたWindowsフォーム、NIKONLVLコントロールにスケールを適用する場合です。<br/>
		/// デザインで作られたWindowsフォームコントロールについては、プロジェクトのプロパティ設定で自動でスケール調整され、プログラムで調整する必要はありません。<br/>
		/// ユーザーコントロール/NIKONLVLコントロールについてはデザイン時からプログラムで調整する必要があります。その後、プロパティ設定による自動調整でスケールが二重に調整されないように注意してください。<br/>
		/// </remarks>
		public static float Magnification { get; private set; } = 1.0f;

		/// <summary>
		/// Gets フォントスケールを取得します。
		/// </summary>
		public static float FontScale { get; private set; } = 1.0f;

		/// <summary>
		/// Guards every helper: while false, scaling is a no-op. Initialize sets it before querying
		/// DPI, so a second call throws even if the first call's queries failed.
		/// </summary>
		private static bool Initialized { get; set; } = false;

		/// <summary>
		/// Both default to 96, the DPI at 100 percent, so dividing by 96 gives the scale.
		/// </summary>
		private static uint PrimaryDpi { get; set; } = 96;
		private static uint Dpi { get; set; } = 96;

		/// <summary>
		/// アプリケーションのスケールを指定のディスプレイとアプリケーションの倍率に合わせて初期化します。
		/// </summary>
		/// <param name="screen">アプリケーションのメインディスプレイ</param>
		/// <param name="magnification">アプリケーションの倍率</param>
		/// <remarks>
		/// アプリケーションスケールは、最初のフォームを表示する前にのみ初期化できます。<br/>
		/// この値はApplicationScale.Initializeメソッドによって初期化され、値はこのクラスの全てのメソッドで一貫して使用されます。
		/// </remarks>
		public static void Initialize(Screen screen, float magnification)
		{
			// A second call throws InvalidOperationException.
			if (Initialized)
				throw new InvalidOperationException();
			Initialized = true;
			uint? dpi = null;
			uint? pdpi = null;
			if (screen != null)
			{
				// A failed monitor query is swallowed and the primary DPI is used instead; a
				// failed primary query falls back to 96.
				try { dpi = GetDPI(screen); }
				catch { }
			}
			try { pdpi = GetPrimaryDPI(); }
			catch { pdpi = 96; }
			if (!dpi.HasValue)
				dpi = pdpi.Value;

			PrimaryDpi = pdpi.Value;
			Dpi = dpi.Value;
			PrimaryScale = (float)PrimaryDpi / 96.0f;
			Scale = (float)Dpi / 96.0f;
			Magnification = magnification;
			// Example: primary 144 DPI and magnification 1.5 give PrimaryScale 1.5 and FontScale
			// 1.0, so fonts stay unchanged; a target monitor at 120 DPI gives Scale 1.25.
			FontScale = magnification / PrimaryScale;
			// キャッシュに保存
			GetSystemMetrics(PrimaryDpi);
			GetSystemMetrics(Dpi);
		}

		/// <summary>
		/// 指定スクリーンのスケールを取得します。
		/// </summary>
		/// <param name="screen"></param>
		/// <returns></returns>
		public static float GetScale(Screen screen)
		{
			// Needs no Initialize: tries the monitor's DPI, then the primary DPI, and returns 1.0
			// if both throw.
			try
			{
				var pt = new Win32API.USER32.POINT();
				pt.x = screen.Bounds.X;
				pt.y = screen.Bounds.Y;
				return GetDPI(screen) / 96.0f;
			}
			catch { }
			try { return GetPrimaryDPI() / 96.0f; }
			catch { }
			return 1.0f;
		}

		private static uint GetDPI(Screen screen)
		{
			// Flag 0 asks for no fallback monitor, so a point off every monitor yields a null
			// handle and this throws, letting callers fall back.
			var handle = Win32API.USER32.MonitorFromPoint(new Win32API.USER32.POINT { x = screen.Bounds.X, y = screen.Bounds.Y }, 0);
			if (handle != IntPtr.Zero)
			{
				uint dpiX = 0, dpiY = 0;
				// Type 0 requests the effective DPI; only the horizontal value is returned.
				GetDpiForMonitor(handle, 0, ref dpiX, ref dpiY);
				return dpiX;
			}
			throw new Exception();
		}
		private static uint GetPrimaryDPI()
		{
			IntPtr hdc = IntPtr.Zero;
			try
			{
				// The screen device context reports the system DPI through LOGPIXELSX, and finally
				// always releases it.
				hdc = Win32API.USER32.GetDC(IntPtr.Zero);
				return (uint)Win32API.GDI32.GetDeviceCaps(hdc, Win32API.GDI32.LOGPIXELSX);
			}
			finally
			{
				if (hdc != IntPtr.Zero)
				{
					Win32API.USER32.ReleaseDC(IntPtr.Zero, hdc);
				}
			}
		}


		/// <summary>
		/// With PreserveSig false a failing HRESULT becomes an exception; a missing library or
		/// entry point also throws, and every caller catches it.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("SHCore.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, PreserveSig = false)]
		private static extern void GetDpiForMonitor(IntPtr hmonitor, int dpiType, ref uint dpiX, ref uint dpiY);

		/// <summary>
		/// フォントの Size プロパティを FontScale に従って調整します。
		/// </summary>
		/// <param name="font"></param>
		/// <returns></returns>
		public static Font AutoFontSize(Font font)
		{
			if (!Initialized)
				return font;
			// Returns the same Font instance when no scaling is needed, otherwise a new Font that
			// the caller owns; e.g. 9 points at FontScale 1.25 become 11.25.
			if (FontScale == 1.0)
				return font;
			return new Font(font.FontFamily, (float)(font.Size * FontScale), font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
		}

		/// <summary>
		/// フォントの Size プロパティを FontScale に従ってスケールします。
		/// </summary>
		/// <param name="font"></param>
		/// <returns></returns>
		public static Font ScaleFont(Font font)
		{
			if (!Initialized)
				return font;
			// Computes exactly what AutoFontSize does.
			if (FontScale == 1.0)
				return font;
			return new Font(font.FontFamily, (float)(font.Size * FontScale), font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
		}

		/// <summary>
		/// フォントの Size プロパティを Magnification に従ってスケールします。
		/// </summary>
		/// <param name="font"></param>
		/// <returns></returns>
		public static Font MagnifyFont(Font font)
		{
			// Unlike the FontScale helpers, this creates a new Font even when Magnification is 1.
			if (!Initialized)
				return font;
			var size = (float)(font.Size * Magnification);
			return new Font(font.FontFamily, size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
		}

		/// <summary>
		/// 指定された Size を Scale に従ってスケールします。
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		public static Size ScaleControlSize(Size src)
		{
			if (!Initialized)
				return src;
			var width = ScaleControlSize(src.Width);
			var height = ScaleControlSize(src.Height);
			return new Size(width, height);
		}

		/// <summary>
		/// 指定された幅を Scale に従ってスケールします。
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		public static int ScaleControlSize(int src)
		{
			if (!Initialized)
				return src;
			// Multiplies by Magnification, not Scale, and rounds up: 15 at 1.25 gives 18.75 and so
			// 19.
			return (int)Math.Ceiling(src * Magnification);
		}

		/// <summary>
		/// フォーム上のコントロールを AutoControlScale によって Scale に従ってスケールします。
		/// </summary>
		/// <param name="form"></param>
		internal static void AutoFormScale(Form form)
		{
			if (!Initialized)
				return;
			// The form's client area is scaled first; AdjustNonClientSize then reads the resulting
			// outer size and adds the frame difference.
			AutoControlScale(form);
			AdjustNonClientSize(form);
		}

		/// <summary>
		/// フォームの非クライアント領域のサイズを Scale に従ってスケールします。
		/// </summary>
		/// <param name="form"></param>
		internal static void AdjustNonClientSize(Form form)
		{
			if (!Initialized)
				return;
			var preferredSize = form.Size;
			var adjustedSize = AdjustNonClientSize(preferredSize);
			// Assigning only on change avoids a needless resize.
			if (adjustedSize != preferredSize)
			{
				form.Size = adjustedSize;
			}
		}

		/// <summary>
		/// 非クライアント領域のサイズを Scale に従ってスケールします。
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		internal static Size AdjustNonClientSize(Size size)
		{
			if (!Initialized)
				return size;
			// The same DPI means identical metrics, so there is nothing to add.
			if (PrimaryDpi == Dpi)
				return size;
			var dpi1 = GetSystemMetrics(PrimaryDpi);
			var dpi2 = GetSystemMetrics(Dpi);
			// The caption is added once to the height, while the frame and padded border are added
			// twice, once per side; e.g. a caption of 23 at the primary DPI and 29 at the target
			// adds 6 to the height.
			if (dpi1.CyCaption != dpi2.CyCaption)
				size.Height += dpi2.CyCaption - dpi1.CyCaption;
			if (dpi1.CyFrame != dpi2.CyFrame)
				size.Height += (dpi2.CyFrame - dpi1.CyFrame) * 2;
			if (dpi1.PaddingBorder != dpi2.PaddingBorder)
				size.Height += (dpi2.PaddingBorder - dpi1.PaddingBorder) * 2;
			if (dpi1.CxFrame != dpi2.CxFrame)
				size.Width += (dpi2.CxFrame - dpi1.CxFrame) * 2;
			if (dpi1.PaddingBorder != dpi2.PaddingBorder)
				size.Width += (dpi2.PaddingBorder - dpi1.PaddingBorder) * 2;
			return size;
		}

		/// <summary>
		/// One cached set of frame metrics for a single DPI.
		/// </summary>
		private struct SystemMetrics
		{
			public int CyCaption;
			public int CyFrame;
			public int CxFrame;
			public int PaddingBorder;
		}

		private static SystemMetrics GetSystemMetrics(uint dpi)
		{
			SystemMetrics sm;
			// Cached per DPI, so each DPI is queried only once.
			if (systemMetricsFromDpi.TryGetValue(dpi, out sm))
				return sm;
			sm = new SystemMetrics();
			try
			{
				sm.CyCaption = Win32API.USER32.GetSystemMetricsForDpi(Win32API.USER32.SM_CYCAPTION, dpi);
				sm.CyFrame = Win32API.USER32.GetSystemMetricsForDpi(Win32API.USER32.SM_CYSIZEFRAME, dpi);
				sm.CxFrame = Win32API.USER32.GetSystemMetricsForDpi(Win32API.USER32.SM_CXSIZEFRAME, dpi);
				sm.PaddingBorder = Win32API.USER32.GetSystemMetricsForDpi(Win32API.USER32.SM_CXPADDEDBORDER, dpi);
			}
			catch
			{
				// Fallback when the per-DPI API throws: plain metrics are scaled by dpi/96 and
				// rounded, e.g. a caption of 23 at 120 DPI gives 28.75 and so 29.
				var f = dpi / 96.0f;
				var cyCaption = Win32API.USER32.GetSystemMetrics(Win32API.USER32.SM_CYCAPTION);
				sm.CyCaption = (int)Math.Round(cyCaption * f);
				var cyFrame = Win32API.USER32.GetSystemMetrics(Win32API.USER32.SM_CYSIZEFRAME);
				sm.CyFrame = (int)Math.Round(cyFrame * f);
				var cxFrame = Win32API.USER32.GetSystemMetrics(Win32API.USER32.SM_CXSIZEFRAME);
				sm.CxFrame = (int)Math.Round(cxFrame * f);
				int paddingBorder = Win32API.USER32.GetSystemMetrics(Win32API.USER32.SM_CXPADDEDBORDER);
				sm.PaddingBorder = (int)Math.Round(paddingBorder * f);
			}
			systemMetricsFromDpi.Add(dpi, sm);
			return sm;
		}

		/// <summary>
		/// コントロールのスケールを Scale に従って調整します。
		/// </summary>
		/// <param name="control"></param>
		internal static void AutoControlScale(Control control)
		{
			if (!Initialized)
				return;

			if (FontScale != 1)
			{
				// A control whose font equals its parent's is treated as inheriting it and is
				// skipped, so a subtree sharing one font is rescaled only at its top rather than
				// once per level.
				if (control.Parent == null || control.Parent.Font != control.Font)
				{
					var newFont = AutoFontSize(control.Font);
					control.Font = newFont;
				}
			}

			// The inner parts of a NumericUpDown are left alone.
			if (!(control is NumericUpDown))
			{
				// Children are positioned and sized before their parent, because the recursion
				// runs before AutoScale.
				foreach (Control c in control.Controls)
					AutoControlScale(c);
			}

			// Fonts can still change when Magnification is 1, because FontScale also depends on
			// the primary DPI.
			if (Magnification == 1.0)
				return;

			// MatchingPare gets Begin and End calls around its rescale.
			if (control is MatchingPare)
				((MatchingPare)control).BeginAutoScale();

			AutoScale(control, Magnification);

			if (control is MatchingPare)
				((MatchingPare)control).EndAutoScale();
		}

		/// <summary>
		/// コントロールに設定された MinimumSize に Scale を適用します。
		/// </summary>
		/// <param name="control"></param>
		internal static void AutoScaleControlMinimumSize(Control control)
		{
			foreach (Control c in control.Controls)
				AutoScaleControlMinimumSize(c);

			// An empty MinimumSize is kept as it is; any other is scaled, then widened by the
			// frame difference, and both steps are no-ops before Initialize.
			if (control.MinimumSize != Size.Empty)
			{
				var size = control.MinimumSize;
				size = ScaleControlSize(size);
				size = AdjustNonClientSize(size);
				control.MinimumSize = size;
			}
		}

		/// <summary>
		/// 画像のサイズを Scale に従ってスケールします。
		/// </summary>
		/// <param name="srcImage"></param>
		/// <returns></returns>
		internal static Image ScaleImage(Image srcImage)
		{
			var src = srcImage.Size;
			// Truncates, unlike ScaleControlSize: 15 at 1.25 gives 18, not 19. The source image is
			// not disposed here, and the caller owns the new bitmap.
			int width = (int)(src.Width * Magnification);
			int height = (int)(src.Height * Magnification);

			Image image = new Bitmap(width, height);
			using (var g = System.Drawing.Graphics.FromImage(image))
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				g.DrawImage(srcImage, new Rectangle(0, 0, width, height));
			}
			return image;
		}

		/// <summary>
		/// ImageList のサイズと画像を Scale に従ってスケールします。
		/// </summary>
		/// <param name="imageList"></param>
		internal static void ScaleImageList(ImageList imageList)
		{
			Size size = ScaleControlSize(imageList.ImageSize);
			if (size != imageList.ImageSize)
			{
				// The images are copied out first because the list is cleared before its size
				// changes, and each original is disposed once its scaled copy is added; nothing
				// happens when the scaled size equals the current one.
				var images = new List<Image>();
				foreach (Image image in imageList.Images)
				{
					images.Add(image);
				}
				imageList.Images.Clear();
				imageList.ImageSize = size;

				foreach (Image image in images)
				{
					imageList.Images.Add(ScaleImage(image));
					image.Dispose();
				}
			}
		}

		private static void AutoScale(Control control, float scale)
		{
			if (control is ButtonBase)
			{
				// ButtonBase内のImageをスケーリング
				var button = (ButtonBase)control;
				// The button receives a newly scaled bitmap; nothing records this, so scaling the
				// same tree twice magnifies it twice.
				var image = button.Image;
				if (image != null)
				{
					var newImage = ScaleImage(image);
					button.Image = newImage;
				}
			}
			else if (control is MenuStrip)
			{
				var menu = (MenuStrip)control;
				menu.ImageScalingSize = ScaleControlSize(menu.ImageScalingSize);
			}
			// 自身もしくは下にアンカーされているコントロールの場合、親のHandleが作成されていなかった場合に、
			// モニタースケールが反映されないコードとなっているので、
			// 親のHandleが作成された時点で設定し直します。
			if ((control.Anchor & AnchorStyles.Right) == AnchorStyles.Right
				| (control.Anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom)
			{
				// Requires a parent, since the helper reads the parent's client size at once; the
				// helper stays in autoLayoutControls until its HandleCreated handler has run.
				var layoutControl = new ControlAutoLayout(control, scale);
				layoutControl.Disposed += ControlAutoLayout_Disposed;
				autoLayoutControls.Add(layoutControl);
			}

			// 左と右にアンカーされていない場合に、スケールを乗算します。
			if ((control.Anchor & (AnchorStyles.Left | AnchorStyles.Right)) != AnchorStyles.Right)
				control.Left = (int)Math.Round(control.Left * scale);
			// Left and Top are each scaled unless the control is anchored to the far side only:
			// Top|Right masks to Right and leaves Left to ControlAutoLayout, while Left|Right
			// scales it.
			if ((control.Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) != AnchorStyles.Bottom)
				control.Top = (int)Math.Round(control.Top * scale);

			bool scaleX = true;
			bool scaleY = true;
			// These controls take their height from their font, as does a single-line TextBox; any
			// other AutoSize control is left to size itself.
			if (control is NumericUpDown || control is ComboBox)
				scaleY = false;
			else if (control is TextBox)
			{
				if (!((TextBox)control).Multiline)
					scaleY = false;
			}
			else if (control.AutoSize)
				scaleX = scaleY = false;

			if (!scaleX && !scaleY)
				return;

			// Each dimension is scaled and rounded up unless the control is anchored on both sides
			// of it, in which case the parent stretches it; scroll bars keep the system thickness.
			var size = control.ClientSize;
			// VScrollBarは幅の調整を行わないように調整
			if (control is VScrollBar)
				size.Width = System.Windows.Forms.SystemInformation.VerticalScrollBarWidth;
			else if (scaleX && (control.Anchor & (AnchorStyles.Left | AnchorStyles.Right)) != (AnchorStyles.Left | AnchorStyles.Right))
				size.Width = (int)Math.Ceiling(size.Width * scale);
			// HScrollBarの高さは調整を行わないように調整
			if (control is HScrollBar)
				size.Height = System.Windows.Forms.SystemInformation.HorizontalScrollBarHeight;
			else if (scaleY && (control.Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) != (AnchorStyles.Top | AnchorStyles.Bottom))
				size.Height = (int)Math.Ceiling(size.Height * scale);

			// Assigning only on change avoids an extra layout pass.
			if (control.ClientSize != size)
				control.ClientSize = size;

			// ListViewの要素の幅をフォントのスケール分変更
			if (control is ListView)
			{
				// Column widths use Magnification, and the items take the list's font, which may
				// have been rescaled above.
				var list = (ListView)control;
				foreach (ColumnHeader l in list.Columns)
				{
					l.Width = ScaleControlSize(l.Width);
				}
				foreach (ListViewItem l in list.Items)
				{
					l.Font = list.Font;
				}
			}
			// DataGridViewの要素の幅をフォントのスケール分変更
			if (control is DataGridView)
			{
				var data = (DataGridView)control;
				// Rows size to their cells so that row heights follow the new cell fonts.
				data.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
				foreach (DataGridViewColumn l in data.Columns)
				{
					l.Width = ScaleControlSize(l.Width);
				}
				foreach (DataGridViewRow l in data.Rows.Cast<DataGridViewRow>())
				{
					foreach (DataGridViewCell c in l.Cells.Cast<DataGridViewCell>())
					{
						c.Style.Font = data.Font;
					}
				}
			}
		}

		/// <summary>
		/// ControlAutoLayout が完了した際に、破棄されるイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void ControlAutoLayout_Disposed(object sender, EventArgs e)
		{
			// Unhooks and drops the helper once it has run.
			var c = (ControlAutoLayout)sender;
			c.Disposed -= ControlAutoLayout_Disposed;
			autoLayoutControls.Remove(c);
		}

		/// <summary>
		/// 親コントロールにハンドルが作成された際に、右下にアンカーされているコントロールの位置を整合させるための処理を行う、
		/// 一時的に使用するクラス
		/// </summary>
		private class ControlAutoLayout : IDisposable
		{
			private float scale;
			private Control targetControl;
			/// <summary>
			/// The bounds and parent client size are captured before scaling, so the margin to the
			/// right or bottom edge is measured in design units.
			/// </summary>
			private readonly Rectangle defaultBounds;
			private readonly System.Drawing.Size defaultParentClientSize;

			public ControlAutoLayout(Control control, float scale)
			{
				this.scale = scale;
				this.targetControl = control;
				this.defaultBounds = control.Bounds;
				this.defaultParentClientSize = control.Parent.ClientSize;
				// Hooks the control's own HandleCreated event, not the parent's.
				targetControl.HandleCreated += Control_HandleCreated;
			}
			public event EventHandler Disposed;

			public void Dispose()
			{
				targetControl.HandleCreated -= Control_HandleCreated;
				targetControl = null;
				// Raising Disposed lets the static list release this helper.
				Disposed?.Invoke(this, EventArgs.Empty);
			}

			private void Control_HandleCreated(object sender, System.EventArgs e)
			{
				var parent = targetControl.Parent;
				if ((targetControl.Anchor & AnchorStyles.Right) == AnchorStyles.Right)
				{
					// Example: a parent 300 wide and a right edge at 280 give a margin of 20,
					// which becomes 30 at scale 1.5, so in a parent now 450 wide the control ends
					// at 420; it stretches if also left-anchored and moves otherwise.
					int offsetX = this.defaultParentClientSize.Width - this.defaultBounds.Right;
					offsetX = (int)Math.Round(offsetX * scale);
					if ((targetControl.Anchor & AnchorStyles.Left) == AnchorStyles.Left)
						targetControl.Width = parent.ClientSize.Width - offsetX - targetControl.Left;
					else
						targetControl.Left = parent.ClientSize.Width - offsetX - targetControl.Width;
				}

				if ((targetControl.Anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom)
				{
					// The bottom margin is handled the same way, stretching the height or moving
					// Top.
					int offsetY = this.defaultParentClientSize.Height - this.defaultBounds.Bottom;
					offsetY = (int)Math.Round(offsetY * scale);

					if ((targetControl.Anchor & AnchorStyles.Top) == AnchorStyles.Top)
						targetControl.Height = parent.ClientSize.Height - offsetY - targetControl.Top;
					else
						targetControl.Top = parent.ClientSize.Height - offsetY - targetControl.Height;
				}

				// Runs only once, because Dispose unhooks this handler.
				Dispose();
			}
		}
	}
}
