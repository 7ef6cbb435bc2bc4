/*
 * Horizontal track bar drawn by hand. The native control still supplies the thumb and channel
 * rectangles through GetWndRect, and OnPaint uses them to draw a flat channel, a pointed thumb
 * colored by state, and optional bottom ticks. When the handle is created, the thumb length is
 * fitted to the control height so the ticks fit below it. The renderers exist only when visual
 * styles are active; without them the track is drawn as a sunken 3D border.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Win32API;

namespace eTiling.CustomControls
{
    public class CustomHorizontalTrackBar : CustomTrackBar
    {
        // Ticks
        private static readonly VisualStyleRenderer TicksRenderer = Application.RenderWithVisualStyles ? new VisualStyleRenderer(VisualStyleElement.TrackBar.Ticks.Normal) : null;

        // Track
        private static readonly VisualStyleRenderer TrackRenderer = Application.RenderWithVisualStyles ? new VisualStyleRenderer(VisualStyleElement.TrackBar.Track.Normal) : null;

        public CustomHorizontalTrackBar()
        {
        }

        /// <summary>
        /// Runs after the default handling. The whole wParam is compared with TB_ENDTRACK, and
        /// every other reflected horizontal scroll notification calls base.OnValueChanged.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            const int WM_REFLECT_HSCROLL = 0x2114;
            const long TB_ENDTRACK = 8;

            switch (m.Msg)
            {
                case WM_REFLECT_HSCROLL:
                    if (m.WParam.ToInt64() != TB_ENDTRACK)
                    {
                        base.OnValueChanged(EventArgs.Empty);
                    }
                    break;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            double magnification = ApplicationScale.Magnification;
            // The target thumb length is the unscaled height minus 7, capped at 19, then rescaled:
            // a height of 45 at magnification 1.5 gives min(30 − 7, 19) × 1.5 = 28.5, which
            // Math.Round turns into 28.
            int thumbHeight = (int)Math.Round(Math.Min((int)(Height / magnification) - 7, 19) * magnification);
            Rectangle thumbRect = GetWndRect(TBM_GETTHUMBRECT);
            if (thumbRect.Height != thumbHeight)
            {
                int bottom = thumbRect.Top + thumbHeight;
                int channelHeightBuffer = (int)(1 * magnification);
                int spaceFormChannel = bottom + channelHeightBuffer;
                int ticksHeight = (int)(4 * magnification);
                // If the thumb plus a 1-unit gap and 4-unit ticks would pass the bottom, the thumb
                // is shortened to fit; with a thumb top of 10, 10 + 28 + 1 + 6 = 45 just fits a
                // 45-pixel control.
                if (spaceFormChannel + ticksHeight > Height)
                {
                    thumbHeight = Height - (channelHeightBuffer + ticksHeight) - thumbRect.Top;
                }
                if (thumbHeight != thumbRect.Height)
                {
                    SetThumbLength(thumbHeight);
                }
            }
        }

        /// <summary>
        /// The base paints only the background; everything else is drawn from the rectangles the
        /// native control reports.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaintBackground(pevent);
            Graphics controlGraphics = pevent.Graphics;
            double magnification = ApplicationScale.Magnification;

            // Thumb
            Rectangle thumbRect = GetWndRect(TBM_GETTHUMBRECT);
            int thumbWidth = thumbRect.Width;
            int thumbHeight = thumbRect.Height;

            // Channel
            Rectangle channelRect = GetWndRect(TBM_GETCHANNELRECT);
            // The channel is 4 units tall at the bottom of the native channel rectangle. If it is
            // taller than half the thumb, it is cut to that height and centered on the thumb; if
            // its top is at or above the thumb top, it is just centered.
            int channelHeight = (int)Math.Round(4d * magnification);
            Rectangle channel = new Rectangle(channelRect.Left, channelRect.Top + (channelRect.Height - channelHeight), channelRect.Width, channelHeight);
            if (channel.Height > thumbHeight / 2)
            {
                int newHeight = thumbHeight / 2;
                int topBuffer = (thumbHeight - newHeight) / 2 + thumbRect.Top;
                channel.Y = topBuffer;
                channel.Height = newHeight;
            }
            else if (channel.Top <= thumbRect.Top)
            {
                int newY = (thumbHeight - channel.Height) / 2 + thumbRect.Top;
                channel.Y = newY;
            }
            if (TrackRenderer != null)
            {
                TrackRenderer.DrawBackground(controlGraphics, channel);
            }
            else
            {
                ControlPaint.DrawBorder3D(controlGraphics, channel, Border3DStyle.Sunken);
            }

            // Position
            int minValue = Minimum;
            // Values map linearly between the thumb centers at the channel ends: a channel from 10
            // to 210, thumb width 16 and range 0–100 give ends 18 and 201, so value 50 lands at
            // round(0.5 × 183) + 18 = 110.
            int minPos = channel.Left + thumbWidth / 2;

            int maxValue = Maximum;
            int maxPos = channel.Right - 1 - thumbWidth / 2;

            double valueWidth = maxValue - minValue;
            double posWidth = maxPos - minPos;
            Func<int, int> calcPositionIn = (int value) => ((int)Math.Round(
                    (value - minValue) / valueWidth * posWidth)) + minPos;

            int position = calcPositionIn(Value);

            // Thumb bounds
            Rectangle thumbBounds = new Rectangle(position - thumbWidth / 2, thumbRect.Top, thumbWidth, thumbHeight);
            // Intersecting keeps the drawn thumb inside the native thumb rectangle.
            thumbBounds.Intersect(thumbRect);

            // Thumb
            Brush thumbBrush = NormalThumbBrush;
            if (!Enabled)
            {
                thumbBrush = DisabledThumbBrush;
            }
            else if (MouseDownOnThumb)
            {
                thumbBrush = PressedThumbBrush;
            }
            else if (MouseHoveringOnThumb)
            {
                thumbBrush = HotThumbBrush;
            }
            // The thumb is a rectangle above a downward triangle whose depth is half the width, so
            // a 16×28 thumb becomes a 16×20 body with an 8-pixel point.
            int heatSurfaceHeight = thumbBounds.Width / 2;
            int thumbRectHeight = thumbBounds.Height - heatSurfaceHeight;

            // Thumb rect
            Rectangle thumbRectangle = new Rectangle(thumbBounds.Left, thumbBounds.Top, thumbBounds.Width, thumbRectHeight);
            controlGraphics.FillRectangle(thumbBrush, thumbRectangle);

            // Thumb heat surface
            Point[] heatPoints =
            {
                new Point(thumbRectangle.Left + 1, thumbRectangle.Bottom),
                new Point(thumbRectangle.Left + heatSurfaceHeight, thumbRectangle.Bottom + heatSurfaceHeight),
                new Point(thumbRectangle.Right - 1, thumbRectangle.Bottom)
                                             };
            controlGraphics.FillPolygon(thumbBrush, heatPoints);

            // Set on each paint so ThumbBounds matches the shape just drawn.
            ThumbBounds = thumbBounds;

            // Ticks
            if (TickStyle == TickStyle.BottomRight)
            {
                // One tick per frequency step, rounded up, plus one for the end: a range of 0–100
                // with frequency 30 gives (100 + 29) / 30 + 1 = 5 ticks at 0, 30, 60, 90 and the
                // maximum. The first and last ticks are pinned to minPos and maxPos.
                int tickNum = (maxValue - minValue + TickFrequency - 1) / TickFrequency + 1;
                int[] tickPositions = new int[tickNum];
                tickPositions[0] = minPos;
                int tmpValue = minValue;
                for (int i = 1; i < tickNum - 1; ++i)
                {
                    tmpValue += TickFrequency;
                    tickPositions[i] = calcPositionIn(tmpValue);
                }
                tickPositions[tickNum - 1] = maxPos;

                // End ticks are 4 units tall and inner ticks 3 units, all starting 1 unit below
                // the thumb.
                int y = thumbRect.Bottom + (int)(1 * magnification);
                int height = (int)(4 * magnification);
                int dy = (int)(3 * magnification);
                int dWidth = (int)(1 * magnification);
                controlGraphics.FillRectangle(TickBrush, new RectangleF(tickPositions[0], y, dWidth, height));
                int tmpX = tickPositions[0];
                Rectangle tickRect = new Rectangle(0, y, dWidth, dy);
                for (int i = 1; i < tickNum - 1; ++i)
                {
                    int x = tickPositions[i];
                    if (tmpX != x)
                    {
                        tickRect.X = x;
                        controlGraphics.FillRectangle(TickBrush, tickRect);
                    }
                }
                controlGraphics.FillRectangle(TickBrush, new RectangleF(tickPositions[tickNum - 1], y, dWidth, height));
            }
        }
    }
}
