/*
 * Hides a control and closes the gap it leaves. Siblings below it move up by its height, then each
 * ancestor shrinks by that height and shifts its own lower siblings, climbing until it reaches the
 * container given to the constructor, which is never resized.
 */
using System.Windows.Forms;

namespace eTiling.Stage
{
    class StageControlDesigner
    {
        private Control container;

        public StageControlDesigner(Control _container)
        {
            container = _container;
        }

        public void InvisibleControl(Control _control)
        {
            MoveControl(_control.Parent, _control.Bottom, -_control.Height);
            ResizeControl(_control.Parent, -_control.Height);
            _control.Visible = false;
        }
        private void ResizeControl(Control _control, int _resize)
        {
            if (_control.Parent != null && _control != container)
            {
                // Reads this control's Bottom before its height changes, so siblings at or below
                // its current lower edge move; e.g. Bottom 120 with resize -20 moves a sibling at
                // Top 130 to 110.
                MoveControl(_control.Parent, _control.Bottom, _resize);
            }
            if (_control != container)
            {
                _control.Height += _resize;
                if (_control.Parent != null)
                {
                    ResizeControl(_control.Parent, _resize);
                }
            }
        }
        private void MoveControl(Control _parentControl, int _targetPosition, int _moveDestance)
        {
            foreach (Control _changeControl in _parentControl.Controls)
            {
                if (_changeControl.Top >= _targetPosition)
                {
                    _changeControl.Top += _moveDestance;
                }
            }
        }
    }
}
