/*
 * Static helpers that place Forms inside screen working areas. They can test whether a form is off
 * every screen, clamp a position so the form ends inside the bottom-right edges, and center a form
 * on its owner or its screen. They can also cap a form's size to a working area before placing it.
 * When a form has no Owner, GetOwnerForm picks a visible open form to use instead.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace eTiling
{
    /// <summary>
    /// Windows̈ʒuݒ  @ύXhCO
    /// </summary>
    internal static class WindowPositioning
    {
        #region publicn

        /// <summary>
        /// EBhEw{ʒumHjԂ
        /// </summary>
        /// <param name="form">EBhE</param>
        public static bool OutOfScreen(Form form)
        {
            foreach (Screen scr in Screen.AllScreens)
            {
                Rectangle workingArea = scr.WorkingArea;
                // A screen counts as showing the form when the form's top lies between the
                // working-area top and 10 px above its bottom, and at least 10 px of the form
                // overlap the area horizontally. Example: with a working area from 0 to 1920, Left
                // 1915 fails 1915 <= 1910, so that screen does not count.
                if (form.Top >= workingArea.Top &&
                    form.Top <= workingArea.Bottom - 10 &&
                    form.Left <= workingArea.Right - 10 &&
                    form.Right >= workingArea.Left + 10)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// EBhËʒuݒ
        /// </summary>
        /// <remarks>
        /// wʒuiEBhE̍オ_j̃EBhE\ȒTmF\
        /// </remarks>
        /// <param name="form">EBhE</param>
        /// <param name="location">\ʒu</param>
        public static void SetLocation(Form form, Point location)
        {
            Rectangle workingArea = Screen.GetWorkingArea(location);
            int left = location.X;
            int top = location.Y;
            // Only the right and bottom edges are clamped. Example: a working-area right of 1920,
            // a width of 800 and a left of 1500 give 1120. A form wider than the area can
            // therefore end up left of the working area.
            form.Left = (left + form.Width <= workingArea.Right) ? left : (workingArea.Right - form.Width);
            form.Top = (top + form.Height <= workingArea.Bottom) ? top : (workingArea.Bottom - form.Height);
        }

        /// <summary>
        /// EBhËʒu𔠂̒ɐݒ
        /// </summary>
        /// <param name="form">EBhE</param>
        public static void SetLocationOnCenterOwner(Form form)
        {
            Form owner = GetOwnerForm(form);
            if (owner == null)
            {
                SetLocationOnCenterScreen(form);
                return;
            }
            Rectangle workingArea = Screen.GetWorkingArea(owner);
            // Example: an owner 1000 wide at Left 100 and a form 400 wide give (1000-400)/2+100 =
            // 400. Math.Max below keeps only the top-left corner inside the owner's screen.
            int left = (owner.Width - form.Width) / 2 + owner.Left;
            int top = (owner.Height - form.Height) / 2 + owner.Top;
            form.Left = Math.Max(left, workingArea.Left);
            form.Top = Math.Max(top, workingArea.Top);
        }

        /// <summary>
        /// EBhËʒu̒ɐݒ
        /// </summary>
        /// <param name="form">EBhE</param>
        public static void SetLocationOnCenterScreen(Form form)
        {
            Rectangle workingArea = Screen.GetWorkingArea(form);
            int left = (workingArea.Width - form.Width) / 2 + workingArea.Left;
            int top = (workingArea.Height - form.Height) / 2 + workingArea.Top;
            form.Left = Math.Max(left, workingArea.Left);
            form.Top = Math.Max(top, workingArea.Top);
        }

        /// <summary>
        /// EBhËʒuƃTCݒ
        /// </summary>
        /// <remarks>
        /// wʒui̋`̍オ_j̃EBhE\ȒTmF\
        /// </remarks>
        /// <param name="form">EBhE</param>
        /// <param name="bounds">̈</param>
        public static void SetBounds(Form form, Rectangle bounds)
        {
            Rectangle workingArea = Screen.GetWorkingArea(bounds.Location);
            // The size is capped to the working area of the screen that contains the requested
            // location, then placed with the same right/bottom clamp.
            form.Width = Math.Min(workingArea.Width, bounds.Width);
            form.Height = Math.Min(workingArea.Height, bounds.Height);
            SetLocation(form, bounds.Location);
        }

        /// <summary>
        /// Ẹ̈ʒuƃTCݒ
        /// </summary>
        /// <param name="form">EBhE</param>
        /// <param name="bounds">\̈</param>
        public static void SetBoundsOnOwerScreen(Form form, Rectangle bounds)
        {
            Form owner = GetOwnerForm(form);
            if (owner == null)
            {
                SetBounds(form, bounds);
            }
            else
            {
                Rectangle workingArea = Screen.GetWorkingArea(owner);
                form.Width = Math.Min(workingArea.Width, bounds.Width);
                form.Height = Math.Min(workingArea.Height, bounds.Height);
                Point location = bounds.Location;
                // The bounds location is treated as relative to the owner's screen working area.
                // Example: an area at (1920,0) and bounds at (100,50) give (2020,50).
                location.Offset(workingArea.Location);
                SetLocation(form, location);
            }
        }
        #endregion

        #region private

        /// <summary>
        /// eEBhE擾
        /// </summary>
        /// <param name="form">EBhE</param>
        private static Form GetOwnerForm(Form form)
        {
            if (form.Owner != null) return form.Owner;

            Form owner = null;
            // Falls back to the last visible form with non-zero opacity in OpenForms order, but
            // stops at the first such form that has focus. Returns null when no other form
            // qualifies.
            foreach (Form f in Application.OpenForms)
            {
                if (f != form && f.Visible == true && f.Opacity > 0)
                {
                    owner = f;
                    if (f.Focused) break;
                }
            }

            return owner;
        }
        #endregion
    }
}
