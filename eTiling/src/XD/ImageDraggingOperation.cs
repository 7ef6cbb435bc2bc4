/*
 * Lets the user drag the live image source of a TiledImageMap around inside a MultiImageControl
 * with the mouse. A press starts a drag only when it lands inside the live image's screen bounds;
 * it then sets the dragging flag and turns off matching on the control. Each move while dragging
 * shifts the source by the pixel delta since the previous event, converted to model units, and
 * refuses any step that would leave the scrollable area. Release ends the drag, calls
 * StarCameraTimer and repaints. The previous mouse point is kept between events in lastLocation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace eTiling.XD
{
    /// <summary>
    /// 라이브 이미지 드래깅 관련 기능
    /// </summary>
    public class ImageDraggingOperation : IMouseOperation
    {
        public const int DraggingAlpha = 128;
        public const int StandardAlpha = 255;

        TiledImageMap imageMap;
        MultiImageControl imageControl;
        readonly CommonProperties commonProps;

        /// <summary>
        /// Set only by a press that hits the live image; MouseMove and MouseUp do nothing for the
        /// drag while it is false.
        /// </summary>
        bool dragging;

        /// <summary>
        /// Updated on every press, even one outside the image, and after every move, so each delta
        /// is measured from the previous event rather than from the press point.
        /// </summary>
        Point lastLocation = Point.Empty;

        /// <summary>
        /// 라이브 이미지 드래깅 초기화
        /// </summary>
        public ImageDraggingOperation(TiledImageMap _imageMap,
        MultiImageControl _control, CommonProperties _commonProps)
        {
            imageMap = _imageMap;
            imageControl = _control;
            commonProps = _commonProps;
        }

        #region IMouseOperation Implementation

        public void Initialize()
        {
        }

        public void Uninitialize()
        {
        }

        public void MouseDown(object _sender, MouseEventArgs _e)
        {
            lastLocation = _e.Location;

            if (IsLiveImage(_e.Location) == true)
            {
                imageControl.Invalidate();

                // Matching is switched off as the drag begins; nothing in this class switches it
                // back on.
                dragging = true;
                imageControl.MatchingEnabled = false;
            }
        }

        public void MouseMove(object _sender, MouseEventArgs _e)
        {
            if (dragging == true)
            {
                // Screen-pixel delta: a press at (100,50) and a move to (104,47) give (4,-3),
                // which MoveImage converts to model units.
                int w = _e.X - lastLocation.X;
                int h = _e.Y - lastLocation.Y;
                MoveImage(imageMap.GetLiveImageSource(), new Point(w, h));
                // This advances even when MoveImage rejected the step, so a blocked part of the
                // motion is dropped, not saved up.
                lastLocation = _e.Location;
            }
        }

        public void MouseUp(object _sender, MouseEventArgs _e)
        {
            if (dragging == true)
            {
                lastLocation = Point.Empty;
                imageControl.StarCameraTimer();
                dragging = false;
            }
            // Repaints on every release, whether or not a drag was in progress.
            imageControl.Invalidate();
        }

        public void MouseWheel(object _sender, MouseEventArgs _e)
        {
            imageControl.Invalidate();
        }

        public void MouseEnter(object _sender, EventArgs _e)
        {
        }

        public void MouseLeave(object _sender, EventArgs _e)
        {
        }

        #endregion

        /// <summary>
        /// Maps the live source's model-space bounds to screen coordinates and tests whether the
        /// mouse point lies inside them.
        /// </summary>
        bool IsLiveImage(Point ptMouse)
        {
            Point topLeft = imageMap.TopLeft;

            Point p1 = new Point(ptMouse.X , ptMouse.Y);

            IImageSource localImageSource = imageMap.GetLiveImageSource();

            if (imageControl.ModelToScreen(localImageSource.GetImageBounds()).Contains(p1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the delta only if the moved image would still lie wholly inside the control's
        /// scrollable content (0 to AutoScrollMinSize on each axis); otherwise the image keeps its
        /// location.
        /// </summary>
        private void MoveImage(IImageSource imageSource, Point _ptMouseMove)
        {
            Point targetLocation = new Point(imageSource.Location.X + (imageControl.ChangeModelLocation(_ptMouseMove)).X,
                imageSource.Location.Y + (imageControl.ChangeModelLocation(_ptMouseMove)).Y);

            Rectangle r = imageControl.ModelToScreen(new Rectangle(targetLocation, imageSource.Size));
            // WinForms reports AutoScrollPosition as zero or negative, so subtracting it adds the
            // scroll offset and turns visible-area coordinates into coordinates within the whole
            // scrollable content.
            r.X += -imageControl.AutoScrollPosition.X;
            r.Y += -imageControl.AutoScrollPosition.Y;

            if (r.X + r.Width > imageControl.AutoScrollMinSize.Width  || r.X < 0) return; 
            if (r.Y + r.Height > imageControl.AutoScrollMinSize.Height || r.Y < 0) return;

            // Recomputes the same target location that passed the bounds checks above.
            imageSource.Location = new Point(imageSource.Location.X + (imageControl.ChangeModelLocation(_ptMouseMove)).X,
                imageSource.Location.Y + (imageControl.ChangeModelLocation(_ptMouseMove)).Y);
        }

    }
}
