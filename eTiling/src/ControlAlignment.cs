/*
 * Keeps a set of controls lined up with one reference control along a single edge or centre line.
 * Setting Align, Reference or Components repositions every listed control. After that, a move or
 * resize of the reference realigns them all, while a move or resize of a listed control realigns
 * just that control, so it snaps back to the line. AlignControl unhooks a control's own handlers
 * while moving it, so its position change does not re-enter the alignment. Only one coordinate is
 * set: Left for Left, Right and HorizontalCenter, and Top for the other three.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace eTiling
{
    public class ControlAlignment : Component
    {
        /// <summary>
        /// Defaults to VerticalCenter.
        /// </summary>
        private ControlAlign align = ControlAlign.VerticalCenter;
        /// <summary>
        /// Stored as Component for the designer editor, but every element is cast to Control, so
        /// anything else throws InvalidCastException.
        /// </summary>
        private List<Component> components = new List<Component>();
        private Control reference;

        public ControlAlign Align
        {
            get
            {
                return align;
            }
            set
            {
                // Setting the current value again does no work.
                if (value != align)
                {
                    align = value;
                    AlignControls();
                }
            }
        }
        public Control Reference
        {
            get { return reference; }
            set
            {
                // Unhooks the old reference first so it no longer moves the controls. Setting null
                // stops tracking and leaves the controls where they are.
                if (reference != null)
                {
                    reference.LocationChanged -= Reference_BoundsChanged;
                    reference.SizeChanged -= Reference_BoundsChanged;
                }
                reference = value;
                if (reference != null)
                {
                    reference.LocationChanged += Reference_BoundsChanged;
                    reference.SizeChanged += Reference_BoundsChanged;
                    AlignControls();
                }
            }
        }
        [Editor(typeof(AlignmentControlSelectingEditor), typeof(UITypeEditor))]
        public Component[] Components
        {
            get
            {
                return components.ToArray();
            }
            set
            {
                // Unhooks the previous controls before replacing the list, so they stop being
                // realigned.
                foreach (Control item in components)
                {
                    item.LocationChanged -= Control_BoundsChanged;
                    item.SizeChanged -= Control_BoundsChanged;
                }
                components.Clear();
                components.AddRange(value);
                foreach (Control item in components)
                {
                    item.LocationChanged += Control_BoundsChanged;
                    item.SizeChanged += Control_BoundsChanged;
                }
                AlignControls();
            }
        }

        private void Reference_BoundsChanged(object sender, EventArgs e)
        {
            AlignControls();
        }
        private void Control_BoundsChanged(object sender, EventArgs e)
        {
            AlignControl((Control)sender);
        }
        private void AlignControls()
        {
            // Without a reference nothing moves; the controls are aligned once one is set.
            if (Reference == null)
            {
                return;
            }
            components.ForEach(delegate(Component c)
            {
                AlignControl((Control)c);
            });
        }
        private void AlignControl(Control c) {
            if (Reference == null) {
                return;
            }

            // Without this, setting Left or Top would raise LocationChanged and call back into
            // AlignControl for the same control. The finally re-hooks the handlers even if a move
            // throws.
            c.LocationChanged -= Control_BoundsChanged;
            c.SizeChanged -= Control_BoundsChanged;

            try {
                switch (this.Align) {
                    case ControlAlign.Left:
                        this.AlignLeft(c);
                        break;
                    case ControlAlign.Right:
                        this.AlignRight(c);
                        break;
                    case ControlAlign.HorizontalCenter:
                        this.AlignHorizontalCenter(c);
                        break;
                    case ControlAlign.Top:
                        this.AlignTop(c);
                        break;
                    case ControlAlign.Bottom:
                        this.AlignBottom(c);
                        break;
                    case ControlAlign.VerticalCenter:
                        this.AlignVerticalCenter(c);
                        break;
                }
            }
            finally {
                c.LocationChanged += Control_BoundsChanged;
                c.SizeChanged += Control_BoundsChanged;
            }
        }

        private void AlignLeft(Control c) {
            // Positions are copied as numbers in each control's parent coordinates, so they line
            // up on screen only when the reference and the control share a parent.
            int left = reference.Left;
            c.Left = left;
        }
        private void AlignRight(Control c) {
            int right = reference.Right;
            int width = c.Width;
            // Right edges meet; for example, reference Right 200 and control Width 60 give Left
            // 140.
            c.Left = right - width;
        }
        private void AlignHorizontalCenter(Control c) {
            // Integer division: a reference at Left 100, Width 50 gives centre 125, and a control
            // 21 wide gives half 10, so its Left becomes 115.
            int left = reference.Left + reference.Width / 2;
            int width = c.Width / 2;
            c.Left = left - width;
        }

        private void AlignTop(Control c) {
            int top = reference.Top;
            c.Top = top;
        }
        private void AlignBottom(Control c) {
            int bottom = reference.Bottom;
            int height = c.Height;
            c.Top = bottom - height;
        }
        private void AlignVerticalCenter(Control c) {
            // Same as the horizontal centre on the vertical axis, with both halves truncated.
            int top = reference.Top + reference.Height / 2;
            int height = c.Height / 2;
            c.Top = top - height;
        }
    }
}
