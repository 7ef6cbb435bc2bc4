/*
 * Lets the user drag inside the live image to set the shift on a RecoveryImageControl by hand.
 * Initialize starts from the control's current shift. A left-button press inside the live image
 * starts a drag. Each later move turns the pointer travel into image pixels, adds it to the shift
 * and pushes a new ShiftResult to the control. Releasing any button ends the drag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace eTiling.XD
{
    class RecoveryingMouseOperation : IMouseOperation
    {
        readonly RecoveryImageControl control;

        bool dragging;

        Point prevLocation;
        ShiftResult shift;

        public RecoveryingMouseOperation(RecoveryImageControl _control)
        {
            control = _control;
        }

      #region IMouseOperation メンバ
        
        public void Initialize()
        {
            dragging = false;
            // A match of 1 against a threshold of 0 makes IsMatch true, so a hand-set shift always
            // counts as matched.
            shift = new ShiftResult(control.ShiftSize, 1, 0);
            control.SetShift(shift);
        }

        public void Uninitialize()
        {
        }

        public void MouseDown(object _sender, MouseEventArgs _e)
        {
            if (_e.Button == MouseButtons.Left && control.IsInLiveImage(_e.Location))
            {
                dragging = true;
                prevLocation = _e.Location;
            }
        }

        public void MouseUp(object _sender, MouseEventArgs _e)
        {
            dragging = false;
        }

        public void MouseMove(object _sender, MouseEventArgs _e)
        {
            if (dragging)
            {
                // Screen travel is divided by Magnification and truncated toward zero, so 7 pixels
                // at magnification 2.0 adds 3 image pixels.
                Size offset = new Size(
                  (int)((_e.X - prevLocation.X) / control.Magnification),
                  (int)((_e.Y - prevLocation.Y) / control.Magnification));

                Size newSize = new Size(shift.ShiftSize.Width + offset.Width, shift.ShiftSize.Height + offset.Height);
                shift = new ShiftResult(newSize, 1, 0);
                control.SetShift(shift);

                // Moving the reference point means the next move measures only the new travel, not
                // the distance from where the drag started.
                prevLocation = _e.Location;
            }
            else
            {
                // When no drag is in progress, the hand cursor marks where a drag can start.
                if (control.IsInLiveImage(_e.Location))
                    Cursor.Current = Cursors.Hand;
                else
                    Cursor.Current = Cursors.Default;
            }
        }

        public void MouseWheel(object _sender, MouseEventArgs _e)
        {
        }

        public void MouseEnter(object _sender, EventArgs _e)
        {
        }

        public void MouseLeave(object _sender, EventArgs _e)
        {
        }

      #endregion
    }
}
