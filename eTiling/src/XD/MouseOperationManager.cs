/*
 * Routes mouse events from one WinForms control to whichever IMouseOperation is current, so modes
 * such as image dragging can be swapped without changing the control's wiring. The constructor
 * subscribes six handlers, and each one forwards to the operation only if one is set. SetOperation
 * calls Uninitialize on the outgoing operation before Initialize on the incoming one, and passing
 * null simply stops forwarding. Dispose uninitializes the current operation, detaches the handlers
 * and drops the control, after which SetOperation throws.
 */
using System;
using System.Windows.Forms;

namespace eTiling.XD
{
    /// <summary>
    /// Control에 대한 Mouse Event 관리
    /// </summary>
    public class MouseOperationManager : IDisposable
    {
        Control control;
        /// <summary>
        /// The current mode; null means events reach the control but are not forwarded.
        /// </summary>
        IMouseOperation operation;

        /// <summary>
        /// Mouse event 관리 초기화
        /// </summary>
        public MouseOperationManager(Control _control)
        {
            control = _control;

            control.MouseDown += new MouseEventHandler(control_MouseDown);
            control.MouseUp += new MouseEventHandler(control_MouseUp);
            control.MouseMove += new MouseEventHandler(control_MouseMove);
            control.MouseWheel += new MouseEventHandler(control_MouseWheel);
            control.MouseEnter += new EventHandler(control_MouseEnter);
            control.MouseLeave += new EventHandler(control_MouseLeave);
        }

        /// <summary>
        /// Call order matters: the operation is uninitialized first, while the control is still
        /// attached.
        /// </summary>
        public void Dispose()
        {
            if (operation != null)
            {
                operation.Uninitialize();
                operation = null;
            }

            // Unsubscribing works with new delegate instances because delegates compare equal when
            // they have the same target and method.
            control.MouseDown -= new MouseEventHandler(control_MouseDown);
            control.MouseUp -= new MouseEventHandler(control_MouseUp);
            control.MouseMove -= new MouseEventHandler(control_MouseMove);
            control.MouseWheel -= new MouseEventHandler(control_MouseWheel);
            control.MouseEnter -= new EventHandler(control_MouseEnter);
            control.MouseLeave -= new EventHandler(control_MouseLeave);

            // Clearing the control is the flag SetOperation checks to refuse use after disposal.
            control = null;
        }

        public void SetOperation(IMouseOperation _operation)
        {
            // After Dispose there is no control to receive events, so setting an operation is
            // rejected.
            if (control == null)
            {
                throw new InvalidOperationException();
            }

            if (operation != null)
            {
                operation.Uninitialize();
            }

            // Assigning the same instance again still runs Uninitialize then Initialize on it.
            operation = _operation;

            if (operation != null)
            {
                operation.Initialize();
            }
        }

        /// <summary>
        /// Each handler passes the original sender and event args through unchanged.
        /// </summary>
        private void control_MouseDown(object sender, MouseEventArgs e)
        {
            if (operation != null)
            {
                operation.MouseDown(sender, e);
            }
        }

        private void control_MouseUp(object sender, MouseEventArgs e)
        {
            if (operation != null)
            {
                operation.MouseUp(sender, e);
            }
        }

        private void control_MouseMove(object sender, MouseEventArgs e)
        {
            if (operation != null)
            {
                operation.MouseMove(sender, e);
            }
        }

        private void control_MouseWheel(object sender, MouseEventArgs e)
        {
            if (operation != null)
            {
                operation.MouseWheel(sender, e);
            }
        }

        private void control_MouseEnter(object sender, EventArgs e)
        {
            if (operation != null)
            {
                operation.MouseEnter(sender, e);
            }
        }

        private void control_MouseLeave(object sender, EventArgs e)
        {
            if (operation != null)
            {
                operation.MouseLeave(sender, e);
            }
        }
    }
}
