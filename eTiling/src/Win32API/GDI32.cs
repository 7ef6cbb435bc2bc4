// gdi32 and msimg32 of the maker's wrapper library, done in managed code with System.Drawing
// (there is no gdi32 here). A device context is a System.Drawing HDC (Graphics.GetHdc), so
// Graphics.FromHdc works on it as well. A memory DC draws on a canvas of its own, a bitmap over
// a large, lazily committed buffer; the bitmap selected into it is copied onto the canvas when it
// is selected and back when it is deselected or the DC is deleted. Bitmaps are DIBs (8, 24 or 32
// bits per pixel); stretching is nearest-neighbour (COLORONCOLOR).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace Win32API
{
    /// <summary>
    /// Every member is static, and handles are keys into the objects table that Add issues from a
    /// counter. The protected constructor only lets the class be derived from.
    /// </summary>
    public abstract class GDI32 : MiraTo.Win32.Gdi32
    {
        public const int DIB_RGB_COLORS = 0;
        public const int NULL_BRUSH = 5;
        public const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;
        /// <summary>
        /// SetROP2 accepts any mode, but this is the only mode Draw handles specially; every other
        /// mode draws as a plain copy.
        /// </summary>
        private const int R2_XORPEN = 7;
        /// <summary>
        /// A memory DC canvas is 8192 by 8192 pixels at 4 bytes each, which is 268,435,456 bytes of
        /// buffer per DC. Select clamps selected bitmaps to this side, so rows or columns beyond
        /// 8192 are never shown on the canvas.
        /// </summary>
        private const int CanvasSide = 8192;

        public enum PenStyles { PS_SOLID = 0 }
        public enum PenMode { R2_COPYPEN = 13 }
        public enum BlendOp { AC_SRC_OVER = 0 }
        public static class ROPCodes { public const int R2_COPYPEN = 13; }
        public static class RasterOperation { public const uint SRCCOPY = 0x00CC0020; }
        public static class StretchBltMode { public const int STRETCH_DELETESCANS = 3; }
        public static class DIBColorsModes { public const int DIB_RGB_COLORS = 0; }
        public static class GetStockObjectArgument { public const int NULL_BRUSH = 5; }

        /// <summary>
        /// The sequential layout lets MoveToEx write this with Marshal.StructureToPtr as two
        /// consecutive ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X, Y;
            public POINT(int x, int y)
            {
                this.X = x;
                this.Y = y;
            }
        }

        /// <summary>
        /// Of these fields, only SourceConstantAlpha is read, by AlphaBlend.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BLENDFUNCTION
        {
            public byte BlendOp, BlendFlags, SourceConstantAlpha, AlphaFormat;
        }

        /// <summary>A DIB: bits in memory with their layout, rows bottom-up unless BottomUp is false.</summary>
        private sealed class Dib
        {
            /// <summary>
            /// Bits points into the pinned array when Allocate made it, or into caller memory for
            /// DIBs read by StretchDIBits. Palette holds colour-table entries as 0x00RRGGBB ints.
            /// Pin is set only by Allocate, and DeleteObject frees it.
            /// </summary>
            public IntPtr Bits;
            public int Width, Height, Bpp, Stride;
            public bool BottomUp;
            public int[] Palette;
            public GCHandle Pin;

            /// <summary>
            /// The caller chooses the stride. Bitmaps pass width * 4, while canvas views pass
            /// CanvasSide * 4 so that their rows line up with the canvas buffer.
            /// </summary>
            public Dib(int width, int height, int bpp, int stride, bool bottomUp)
            {
                this.Width = width;
                this.Height = height;
                this.Bpp = bpp;
                this.Stride = stride;
                this.BottomUp = bottomUp;
            }

            /// <summary>Reads BITMAPINFOHEADER and its colour table.</summary>
            public Dib(IntPtr bmi, IntPtr bits)
            {
                // These are BITMAPINFOHEADER offsets: biSize at 0, biWidth at 4, biHeight at 8,
                // biBitCount at 14 and biClrUsed at 32. A positive height means the rows are
                // stored bottom-up.
                int height = Marshal.ReadInt32(bmi, 8);
                this.Width = Marshal.ReadInt32(bmi, 4);
                this.Height = Math.Abs(height);
                this.BottomUp = height > 0;
                this.Bpp = Marshal.ReadInt16(bmi, 14);
                // The stride is rounded up to whole 32-bit words. For example, width 10 at 24 bpp
                // is 240 bits, and (240 + 31) / 32 * 4 gives 32 bytes.
                this.Stride = (this.Width * this.Bpp + 31) / 32 * 4;
                int colors = Marshal.ReadInt32(bmi, 32);
                // When biClrUsed is 0, an 8 bpp DIB gets 256 entries and deeper DIBs get no table.
                this.Palette = new int[colors != 0 ? colors : this.Bpp <= 8 ? 1 << this.Bpp : 0];
                // The colour table starts right after the header, at offset biSize.
                Marshal.Copy(bmi + Marshal.ReadInt32(bmi), this.Palette, 0, this.Palette.Length);
                this.Bits = bits;
            }

            /// <summary>Allocates zeroed bits.</summary>
            public Dib Allocate()
            {
                // The new array is zeroed, so a fresh bitmap is black. Pinning keeps Bits a fixed
                // address that CreateDIBSection can hand to callers.
                this.Pin = GCHandle.Alloc(new byte[this.Stride * this.Height], GCHandleType.Pinned);
                this.Bits = this.Pin.AddrOfPinnedObject();
                return this;
            }

            /// <summary>Start of display row y (0 = top).</summary>
            public unsafe byte* Row(int y)
            {
                // This maps display rows to memory rows. For a bottom-up DIB of height 4, display
                // row 0 is memory row 3. The offset is multiplied in long.
                return (byte*)this.Bits + (long)(this.BottomUp ? this.Height - 1 - y : y) * this.Stride;
            }

            /// <summary>Pixel x of a row as opaque ARGB.</summary>
            public unsafe int Get(byte* row, int x)
            {
                switch (this.Bpp)
                {
                    // The alpha byte is forced opaque, so a real pixel is never 0. A palette index
                    // past the table, or an unsupported depth, yields 0, which Blt treats as no
                    // pixel.
                    case 32: return ((int*)row)[x] | unchecked((int)0xFF000000);
                    case 24: row += x * 3; return row[0] | row[1] << 8 | row[2] << 16 | unchecked((int)0xFF000000);
                    case 8: return row[x] < this.Palette.Length ? this.Palette[row[x]] | unchecked((int)0xFF000000) : 0;
                    default: return 0;
                }
            }

            public unsafe void Set(byte* row, int x, int argb, Dictionary<int, byte> nearest)
            {
                switch (this.Bpp)
                {
                    // The alpha is dropped on store. An 8 bpp target gets the nearest palette
                    // entry.
                    case 32: ((int*)row)[x] = argb & 0xFFFFFF; break;
                    case 24: row += x * 3; row[0] = (byte)argb; row[1] = (byte)(argb >> 8); row[2] = (byte)(argb >> 16); break;
                    case 8: row[x] = this.Nearest(argb & 0xFFFFFF, nearest); break;
                }
            }

            /// <summary>
            /// The distance is squared and Euclidean over B, G and R, and the strict &lt; keeps the
            /// first entry on ties. For example, with palette [0x000000, 0xFFFFFF] and rgb
            /// 0x808080, the distances are 49152 and 48387, so index 1 wins. The cache lives for
            /// one Copy call, so each colour is searched once.
            /// </summary>
            private byte Nearest(int rgb, Dictionary<int, byte> cache)
            {
                byte index;
                if (!cache.TryGetValue(rgb, out index))
                {
                    int best = int.MaxValue;
                    for (int i = 0; i < this.Palette.Length; i++)
                    {
                        int c = this.Palette[i], b = (c & 0xFF) - (rgb & 0xFF), g = (c >> 8 & 0xFF) - (rgb >> 8 & 0xFF),
                            r = (c >> 16 & 0xFF) - (rgb >> 16 & 0xFF);
                        if (b * b + g * g + r * r < best)
                        {
                            best = b * b + g * g + r * r;
                            index = (byte)i;
                        }
                    }
                    cache[rgb] = index;
                }
                return index;
            }
        }

        /// <summary>State of a device context; Canvas is set for memory DCs only.</summary>
        private sealed class DC
        {
            /// <summary>
            /// The defaults are the stock black pen, the white brush, the 1x1 default bitmap and
            /// copy mode. A null Clip means no clip. Graphics, Canvas and Buffer exist only for DCs
            /// made by CreateCompatibleDC. View is the canvas seen as a 32 bpp DIB the size of the
            /// selected bitmap.
            /// </summary>
            public IntPtr Pen = BlackPen, Brush = WhiteBrush, Bitmap = DefaultBitmap;
            public Rectangle? Clip;
            public int Rop2 = ROPCodes.R2_COPYPEN, StretchMode = 1;
            public Point Position;
            public Graphics Graphics;
            public Bitmap Canvas;
            public IntPtr Buffer;
            public Dib View;
        }

        /// <summary>
        /// This lock guards both tables and lastHandle. Monitor locks are reentrant, so
        /// DeleteObject may call Get while holding it.
        /// </summary>
        private static readonly object sync = new object();
        private static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
        private static readonly Dictionary<IntPtr, DC> dcs = new Dictionary<IntPtr, DC>();
        /// <summary>
        /// Handles count up from here and are never reused.
        /// </summary>
        private static long lastHandle = 0x10000;
        /// <summary>
        /// Static initializers run in text order, so sync, objects, dcs and lastHandle must be
        /// declared above these four Add calls. DeleteObject refuses to delete these stock objects.
        /// </summary>
        private static readonly IntPtr WhiteBrush = Add(new SolidBrush(Color.White));
        private static readonly IntPtr HollowBrush = Add(new SolidBrush(Color.Transparent));
        private static readonly IntPtr BlackPen = Add(new Pen(Color.Black));
        /// <summary>
        /// Each new memory DC starts with this 1x1 top-down bitmap selected. Select never copies
        /// the canvas back into it.
        /// </summary>
        private static readonly IntPtr DefaultBitmap = Add(new Dib(1, 1, 32, 4, false).Allocate());

        protected GDI32()
        {
        }

        private static IntPtr Add(object o)
        {
            lock (sync)
            {
                IntPtr h = new IntPtr(++lastHandle);
                objects.Add(h, o);
                return h;
            }
        }

        /// <summary>
        /// Unknown handles, including IntPtr.Zero, give null, and callers test the type with "as"
        /// or "is".
        /// </summary>
        private static object Get(IntPtr h)
        {
            lock (sync)
            {
                object o;
                return objects.TryGetValue(h, out o) ? o : null;
            }
        }

        /// <summary>The state of hdc; a DC not made here gets one when create is true.</summary>
        private static DC Find(IntPtr hdc, bool create)
        {
            lock (sync)
            {
                DC dc;
                // A DC not made here, such as a window DC, gets state without a Canvas. Pens,
                // brushes, clip, modes and position work on it, but bitmaps cannot be selected
                // into it.
                if (!dcs.TryGetValue(hdc, out dc) && create)
                {
                    dcs.Add(hdc, dc = new DC());
                }
                return dc;
            }
        }

        /// <summary>AlphaBlend receives DCs cast to int; they are found by their low 32 bits.</summary>
        private static IntPtr Find(int hdc)
        {
            lock (sync)
            {
                // If two handles share their low 32 bits, the first one enumerated wins.
                // IntPtr.Zero is returned when none match.
                return dcs.Keys.FirstOrDefault(h => (int)h == hdc);
            }
        }

        /// <summary>Drops the state of a DC that its owner released.</summary>
        internal static void Forget(IntPtr hdc)
        {
            lock (sync)
            {
                // Only the bookkeeping is removed; nothing is released here.
                dcs.Remove(hdc);
            }
        }

        private static Color ToColor(int colorRef)
        {
            // A COLORREF keeps red in its low byte, so 0x0000FF becomes opaque red.
            return Color.FromArgb(colorRef & 0xFF, colorRef >> 8 & 0xFF, colorRef >> 16 & 0xFF);
        }

        public static int RGB(int r, int g, int b)
        {
            // For example, RGB(255, 0, 0) gives 0x0000FF.
            return r | g << 8 | b << 16;
        }

        public static IntPtr CreatePen(PenStyles style, int width, int color)
        {
            // The style is ignored, and widths of 0 or less become 1 pixel.
            return Add(new Pen(ToColor(color), Math.Max(1, width)));
        }

        public static IntPtr CreateSolidBrush(int color)
        {
            return Add(new SolidBrush(ToColor(color)));
        }

        public static IntPtr GetStockObject(int index)
        {
            // Any other index returns zero, which SelectObject then rejects.
            return index == NULL_BRUSH ? HollowBrush : IntPtr.Zero;
        }

        public static IntPtr CreateRectRgn(int left, int top, int right, int bottom)
        {
            // A region is a boxed Rectangle, which SelectObject and SelectClipRgn recognise by its
            // type.
            return Add(System.Drawing.Rectangle.FromLTRB(left, top, right, bottom));
        }

        public static IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height)
        {
            // The result is always 32 bpp and top-down, whatever hdc is, and starts black.
            return Add(new Dib(width, height, 32, width * 4, false).Allocate());
        }

        public static IntPtr CreateDIBSection(IntPtr hdc, IntPtr bmi, int usage, ref IntPtr bits, IntPtr hSection, int offset)
        {
            // usage, hSection and offset are ignored, and the bits live in pinned managed memory.
            // Drawing on a DC goes to its canvas, not to these bits, so readers call Flush for the
            // rows they read.
            Dib dib = new Dib(bmi, IntPtr.Zero).Allocate();
            bits = dib.Bits;
            return Add(dib);
        }

        public static bool DeleteObject(IntPtr h)
        {
            lock (sync)
            {
                object o = Get(h);
                // Deletion is refused for unknown handles, stock objects and bitmaps still
                // selected into any DC.
                if (o == null || h == WhiteBrush || h == HollowBrush || h == BlackPen || h == DefaultBitmap
                    || dcs.Values.Any(dc => dc.Bitmap == h))
                {
                    return false;
                }
                objects.Remove(h);
                // A DIB's memory is released by freeing its pin. Pens and brushes are disposed,
                // and regions are simply dropped.
                if (o is Dib)
                {
                    ((Dib)o).Pin.Free();
                }
                else if (o is IDisposable)
                {
                    ((IDisposable)o).Dispose();
                }
                return true;
            }
        }

        public static IntPtr CreateCompatibleDC(IntPtr hdc)
        {
            // The hdc argument is not used.
            DC dc = new DC();
            dc.Buffer = Marshal.AllocHGlobal(new IntPtr((long)CanvasSide * CanvasSide * 4));
            // The bitmap wraps Buffer with a stride of CanvasSide * 4, so canvas rows and View
            // rows address the same bytes. Format32bppRgb ignores the top byte.
            dc.Canvas = new Bitmap(CanvasSide, CanvasSide, CanvasSide * 4, PixelFormat.Format32bppRgb, dc.Buffer);
            dc.Graphics = Graphics.FromImage(dc.Canvas);
            // The Graphics stays locked by GetHdc until DeleteDC releases it, and this HDC is the
            // DC's key.
            IntPtr h = dc.Graphics.GetHdc();
            lock (sync)
            {
                dcs.Add(h, dc);
            }
            // Selecting the default bitmap gives the DC a 1x1 View before any other bitmap is
            // selected.
            Select(dc, DefaultBitmap);
            return h;
        }

        public static bool DeleteDC(IntPtr hdc)
        {
            DC dc = Find(hdc, false);
            // Only memory DCs can be deleted here.
            if (dc == null || dc.Canvas == null)
            {
                return false;
            }
            // Selecting zero first copies the canvas back into the current bitmap and unselects
            // it, so DeleteObject can delete that bitmap afterwards.
            Select(dc, IntPtr.Zero);
            Forget(hdc);
            // The HDC is released before its Graphics is disposed, and the canvas is disposed
            // before the buffer it points into is freed.
            dc.Graphics.ReleaseHdc(hdc);
            dc.Graphics.Dispose();
            dc.Canvas.Dispose();
            Marshal.FreeHGlobal(dc.Buffer);
            return true;
        }

        /// <summary>Copies the canvas back to the selected bitmap, then puts the new one on it.</summary>
        private static unsafe void Select(DC dc, IntPtr bitmap)
        {
            Dib old = Get(dc.Bitmap) as Dib;
            // The canvas is written back only into a real DIB other than the default bitmap.
            if (dc.View != null && old != null && dc.Bitmap != DefaultBitmap)
            {
                Copy(dc.View, old, 0, old.Height);
            }
            dc.Bitmap = bitmap;
            Dib dib = Get(bitmap) as Dib;
            // When bitmap is not a DIB, as with IntPtr.Zero, nothing is copied in and View keeps
            // its previous value.
            if (dib != null)
            {
                // The View takes its size from the bitmap, clamped to the canvas, and takes the
                // canvas stride and memory. This makes drawings through the HDC and the DIB
                // conversions in Copy share the same pixels.
                dc.View = new Dib(Math.Min(dib.Width, CanvasSide), Math.Min(dib.Height, CanvasSide), 32, CanvasSide * 4, false)
                {
                    Bits = dc.Buffer
                };
                Copy(dib, dc.View, 0, dc.View.Height);
            }
        }

        /// <summary>Copies display rows [top, bottom) between two DIBs of the same size.</summary>
        private static unsafe void Copy(Dib from, Dib to, int top, int bottom)
        {
            // Each pixel is converted, so 8 bpp sources expand through their palette and 8 bpp
            // targets get the nearest palette index. Width and rows are clipped to the smaller
            // DIB.
            Dictionary<int, byte> nearest = new Dictionary<int, byte>();
            int width = Math.Min(from.Width, to.Width);
            for (int y = top; y < Math.Min(bottom, Math.Min(from.Height, to.Height)); y++)
            {
                byte* src = from.Row(y), dst = to.Row(y);
                for (int x = 0; x < width; x++)
                {
                    to.Set(dst, x, from.Get(src, x), nearest);
                }
            }
        }

        /// <summary>
        /// Brings the rows of a selected DIB that hold address p up to date with its DC.
        /// </summary>
        internal static unsafe void Flush(IntPtr p, int length)
        {
            lock (sync)
            {
                foreach (DC dc in dcs.Values)
                {
                    Dib dib = Get(dc.Bitmap) as Dib;
                    // p must fall inside the bits of a DIB selected in some memory DC, and every
                    // such DC is flushed.
                    long offset = dib != null ? (long)p - (long)dib.Bits : -1;
                    if (dc.View != null && offset >= 0 && offset < (long)dib.Stride * dib.Height)
                    {
                        // The offset is converted to rows in memory order, then to display rows
                        // for Copy. For example, with stride 400, height 10 and bottom-up rows, p
                        // = Bits + 850 and length 100 give memory row 2, which is display row 7.
                        int first = (int)(offset / dib.Stride), last = (int)((offset + length - 1) / dib.Stride);
                        for (int row = first; row <= Math.Min(last, dib.Height - 1); row++)
                        {
                            int y = dib.BottomUp ? dib.Height - 1 - row : row;
                            Copy(dc.View, dib, y, y + 1);
                        }
                    }
                }
            }
        }

        public static IntPtr SelectObject(IntPtr hdc, IntPtr h)
        {
            object o = Get(h);
            // State is created for an unknown DC only when a pen or brush is selected.
            DC dc = Find(hdc, o is Pen || o is Brush);
            IntPtr old;
            if (o is Rectangle)
            {
                // A region goes to SelectClipRgn, and its region-type result is returned as a
                // handle.
                return new IntPtr(SelectClipRgn(hdc, h));
            }
            else if (dc == null)
            {
                return IntPtr.Zero;
            }
            else if (o is Pen)
            {
                old = dc.Pen;
                dc.Pen = h;
            }
            else if (o is Brush)
            {
                old = dc.Brush;
                dc.Brush = h;
            }
            else if (o is Dib && dc.Canvas != null)
            {
                old = dc.Bitmap;
                Select(dc, h);
            }
            else
            {
                return IntPtr.Zero;
            }
            // The previous handle is returned so the caller can select it back.
            return old;
        }

        /// <summary>Returns 2 (SIMPLEREGION), or 1 (NULLREGION) when the clip is removed.</summary>
        public static int SelectClipRgn(IntPtr hdc, IntPtr hrgn)
        {
            DC dc = Find(hdc, true);
            // An unknown or zero handle removes the clip. A region replaces any earlier clip and
            // is applied by Open in device coordinates.
            dc.Clip = (Rectangle?)(Get(hrgn) as Rectangle?);
            return dc.Clip == null ? 1 : 2;
        }

        public static int SetROP2(IntPtr hdc, int mode)
        {
            DC dc = Find(hdc, true);
            int old = dc.Rop2;
            dc.Rop2 = mode;
            return old;
        }

        /// <summary>Stretching is always COLORONCOLOR here; the mode is only kept.</summary>
        public static int SetStretchBltMode(IntPtr hdc, int mode)
        {
            DC dc = Find(hdc, true);
            int old = dc.StretchMode;
            dc.StretchMode = mode;
            return old;
        }

        public static int GetDeviceCaps(IntPtr hdc, int index)
        {
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                // Indices other than LOGPIXELSX and LOGPIXELSY give 0.
                return index == LOGPIXELSX ? (int)g.DpiX : index == LOGPIXELSY ? (int)g.DpiY : 0;
            }
        }

        /// <summary>A Graphics on hdc clipped to its bitmap and clip region; bounds is that area.</summary>
        private static Graphics Open(IntPtr hdc, DC dc, out Rectangle bounds)
        {
            Graphics g = Graphics.FromHdc(hdc);
            // The DC of a window does not report its size here.
            bounds = dc != null && dc.View != null ? new Rectangle(0, 0, dc.View.Width, dc.View.Height)
                : g.VisibleClipBounds.IsEmpty ? new Rectangle(0, 0, CanvasSide, CanvasSide)
                    : System.Drawing.Rectangle.Round(g.VisibleClipBounds);
            if (dc != null && dc.Clip != null)
            {
                bounds.Intersect(dc.Clip.Value);
            }
            g.SetClip(bounds);
            return g;
        }

        /// <summary>Draws with the DC's pen and brush; with R2_XORPEN on a memory DC the pen's
        /// pixels are XORed onto the canvas.</summary>
        private static unsafe bool Draw(IntPtr hdc, Action<Graphics, Pen, Brush> draw, params Point[] points)
        {
            // An unknown DC is drawn with default state that is not stored.
            DC dc = Find(hdc, false) ?? new DC();
            Pen pen = Get(dc.Pen) as Pen ?? Pens.Black;
            // The hollow brush becomes null, so shapes are outlined but not filled.
            Brush brush = dc.Brush == HollowBrush ? null : Get(dc.Brush) as Brush;
            Rectangle bounds;
            using (Graphics g = Open(hdc, dc, out bounds))
            {
                // Unless XOR mode is set on a memory DC, GDI+ draws directly with the DC's pen and
                // brush.
                if (dc.Rop2 != R2_XORPEN || dc.View == null)
                {
                    draw(g, pen, brush);
                    return true;
                }
            }
            // The box is the points' bounding box grown by the pen width plus 1 so the stroke
            // fits. Clipping it to bounds keeps canvas access inside the View.
            int margin = (int)pen.Width + 1;
            Rectangle box = System.Drawing.Rectangle.FromLTRB(points.Min(p => p.X) - margin, points.Min(p => p.Y) - margin,
                points.Max(p => p.X) + margin, points.Max(p => p.Y) + margin);
            box.Intersect(bounds);
            if (box.Width <= 0 || box.Height <= 0)
            {
                return true;
            }
            using (Bitmap mask = new Bitmap(box.Width, box.Height, PixelFormat.Format32bppArgb))
            using (Pen maskPen = new Pen(Color.White, pen.Width))
            {
                using (Graphics g = Graphics.FromImage(mask))
                {
                    g.TranslateTransform(-box.X, -box.Y);
                    // The shape is drawn in white onto a transparent mask. Only the outline is
                    // drawn, since no brush is passed, so fills are skipped in XOR mode.
                    draw(g, maskPen, null);
                }
                BitmapData data = mask.LockBits(new Rectangle(Point.Empty, box.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                // 0x00RRGGBB matches the canvas pixel layout. For example, a red pen turns
                // 0x00FFFFFF into 0x0000FFFF, and drawing the same shape again restores the pixel.
                int xor = pen.Color.ToArgb() & 0xFFFFFF;
                for (int y = 0; y < box.Height; y++)
                {
                    int* m = (int*)(data.Scan0 + y * data.Stride);
                    int* c = (int*)dc.View.Row(box.Y + y) + box.X;
                    for (int x = 0; x < box.Width; x++)
                    {
                        if (m[x] != 0)
                        {
                            c[x] ^= xor;
                        }
                    }
                }
                mask.UnlockBits(data);
            }
            return true;
        }

        private static Point[] ToPoints(POINT[] points, int count)
        {
            // A count beyond the array takes the whole array.
            return points.Take(count).Select(p => new Point(p.X, p.Y)).ToArray();
        }

        public static bool Polyline(IntPtr hdc, POINT[] points, int count)
        {
            Point[] pts = ToPoints(points, count);
            // Fewer than two points returns false without drawing.
            return pts.Length >= 2 && Draw(hdc, (g, pen, brush) => g.DrawLines(pen, pts), pts);
        }

        public static bool MoveToEx(IntPtr hdc, int x, int y, IntPtr lpPoint)
        {
            DC dc = Find(hdc, true);
            if (lpPoint != IntPtr.Zero)
            {
                // The old position is reported before it is replaced. It starts at (0, 0).
                Marshal.StructureToPtr(new POINT(dc.Position.X, dc.Position.Y), lpPoint, false);
            }
            dc.Position = new Point(x, y);
            return true;
        }

        public static bool LineTo(IntPtr hdc, int x, int y)
        {
            DC dc = Find(hdc, true);
            // The current position moves to the end point before the line is drawn.
            Point from = dc.Position, to = new Point(x, y);
            dc.Position = to;
            return Draw(hdc, (g, pen, brush) => g.DrawLine(pen, from, to), from, to);
        }

        /// <summary>Fills with the brush and outlines with the pen; right and bottom are excluded.</summary>
        public static bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom)
        {
            return Draw(hdc, (g, pen, brush) =>
            {
                if (brush != null)
                {
                    // A fill of width right - left covers columns left through right - 1. GDI+
                    // DrawRectangle covers width + 1 pixels, hence the - 1. For example, (0, 0,
                    // 10, 10) fills and outlines pixels 0 through 9.
                    g.FillRectangle(brush, left, top, right - left, bottom - top);
                }
                g.DrawRectangle(pen, left, top, right - left - 1, bottom - top - 1);
            }, new Point(left, top), new Point(right, bottom));
        }

        /// <summary>
        /// Stretches rows [top, top + height) of src onto the destination rectangle of hdc. Each
        /// pixel is copied, or given alpha, and pixels of the colour key (0x00BBGGRR) are left
        /// out.
        /// </summary>
        private static unsafe bool Blt(IntPtr hdc, int xDest, int yDest, int wDest, int hDest, Dib src, int xSrc, int top, int wSrc,
            int hSrc, int alpha, int key)
        {
            // Empty sizes or a missing source return false; a destination clipped away entirely
            // returns true.
            if (src == null || wDest <= 0 || hDest <= 0 || wSrc <= 0 || hSrc <= 0)
            {
                return false;
            }
            DC dc = Find(hdc, false);
            Rectangle bounds;
            using (Graphics g = Open(hdc, dc, out bounds))
            {
                Rectangle r = System.Drawing.Rectangle.Intersect(bounds, new Rectangle(xDest, yDest, wDest, hDest));
                if (r.Width <= 0 || r.Height <= 0)
                {
                    return true;
                }
                int[] columns = new int[r.Width];
                for (int x = 0; x < r.Width; x++)
                {
                    // Nearest-neighbour mapping is done once per destination column. For example,
                    // with xDest 0, wDest 200, wSrc 100 and xSrc 10, columns 0 and 1 read source
                    // column 10, and column 3 reads 11.
                    columns[x] = xSrc + (int)((long)(r.X + x - xDest) * wSrc / wDest);
                }
                // Without a key, keyArgb is 0. This still makes pixels outside the source, which
                // read as 0, transparent.
                int keyArgb = key < 0 ? 0 : ToColor(key).ToArgb();
                using (Bitmap image = new Bitmap(r.Width, r.Height, PixelFormat.Format32bppArgb))
                {
                    BitmapData data = image.LockBits(new Rectangle(Point.Empty, r.Size), ImageLockMode.WriteOnly,
                        PixelFormat.Format32bppArgb);
                    for (int y = 0; y < r.Height; y++)
                    {
                        // top is a display row of src, so each source row is picked by the same
                        // proportional mapping as the columns.
                        int sy = top + (int)((long)(r.Y + y - yDest) * hSrc / hDest);
                        int* d = (int*)(data.Scan0 + y * data.Stride);
                        byte* row = sy >= 0 && sy < src.Height ? src.Row(sy) : null;
                        for (int x = 0; x < r.Width; x++)
                        {
                            int p = row != null && columns[x] >= 0 && columns[x] < src.Width ? src.Get(row, columns[x]) : 0;
                            // Real pixels are always opaque, so a constant alpha below 255
                            // replaces their alpha byte.
                            d[x] = p == keyArgb ? 0 : p != 0 && alpha < 255 ? p & 0xFFFFFF | alpha << 24 : p;
                        }
                    }
                    image.UnlockBits(data);
                    // SourceCopy writes every pixel as is, while SourceOver, used for alpha or a
                    // key, leaves transparent pixels out and blends the rest.
                    g.CompositingMode = alpha < 255 || key >= 0 ? CompositingMode.SourceOver : CompositingMode.SourceCopy;
                    g.DrawImage(image, r, 0, 0, r.Width, r.Height, GraphicsUnit.Pixel);
                }
            }
            return true;
        }

        /// <summary>The bitmap of a memory DC as it is drawn on now.</summary>
        private static Dib Source(IntPtr hdc)
        {
            // This returns the canvas, so copying from a memory DC reads what was drawn on it.
            // Other DCs give null, and Blt then returns false.
            DC dc = Find(hdc, false);
            return dc != null ? dc.View : null;
        }

        /// <summary>
        /// As in GDI, ySrc of a bottom-up DIB counts from its bottom row. Returns the number of
        /// rows drawn, 0 when there are no bits.
        /// </summary>
        public static int StretchDIBits(IntPtr hdc, int xDest, int yDest, int wDest, int hDest, int xSrc, int ySrc, int wSrc, int hSrc,
            IntPtr bits, IntPtr bmi, int usage, uint rop)
        {
            if (bits == IntPtr.Zero)
            {
                return 0;
            }
            Dib dib = new Dib(bmi, bits);
            // usage and rop are ignored. For example, with a bottom-up height of 100, ySrc 10 and
            // hSrc 20, top is 70, so display rows 70 to 89 are read. The result is hSrc even when
            // the destination is clipped.
            int top = dib.BottomUp ? dib.Height - ySrc - hSrc : ySrc;
            return Blt(hdc, xDest, yDest, wDest, hDest, dib, xSrc, top, wSrc, hSrc, 255, -1) ? hSrc : 0;
        }

        /// <summary>Only SRCCOPY is done.</summary>
        public static bool BitBlt(IntPtr hdcDest, int xDest, int yDest, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, uint rop)
        {
            // Source and destination share width and height, so the copy is 1:1.
            return rop == RasterOperation.SRCCOPY
                && Blt(hdcDest, xDest, yDest, width, height, Source(hdcSrc), xSrc, ySrc, width, height, 255, -1);
        }

        /// <summary>Blends with the constant alpha of the blend function.</summary>
        public static bool AlphaBlend(int hdcDest, int xDest, int yDest, int wDest, int hDest, int hdcSrc, int xSrc, int ySrc, int wSrc,
            int hSrc, BLENDFUNCTION blend)
        {
            // Only the constant alpha is used, and AlphaFormat is ignored.
            return Blt(Find(hdcDest), xDest, yDest, wDest, hDest, Source(Find(hdcSrc)), xSrc, ySrc, wSrc, hSrc,
                blend.SourceConstantAlpha, -1);
        }

        public static bool TransparentBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSrc, int xSrc, int ySrc,
            int wSrc, int hSrc, int transparent)
        {
            // transparent is a COLORREF, and only exact RGB matches are dropped. A negative value
            // disables the key.
            return Blt(hdcDest, xDest, yDest, wDest, hDest, Source(hdcSrc), xSrc, ySrc, wSrc, hSrc, 255, transparent);
        }
    }
}
