/*
 * Keeps one integer value with a minimum and maximum in step between an optional NumericUpDown and
 * an optional TrackBar, and raises ValueChanged when it changes. Setting Value, Minimum or Maximum
 * pushes the new state into both controls while the updating flag is raised, so the controls' own
 * ValueChanged handlers ignore the echo. A change the user makes in one control goes through its
 * handler, which mirrors it into the other control while that control's handler is detached.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace eTiling.CustomControls
{
    public class NumericValueComponent : Component
    {
        private NumericUpDown numericUpDown;
        private TrackBar tracbar;
        /// <summary>
        /// minimum and maxmum start at 0 and 100 and value at 0, so the default state is in range.
        /// </summary>
        private int minimum;
        private int maxmum = 100;
        private int value;
        /// <summary>
        /// True while a setter is pushing values into the controls. Each setter saves and restores
        /// the previous state rather than clearing it, so nested setter calls leave it raised until
        /// the outermost one ends.
        /// </summary>
        private bool updating;
        private IContainer components;

        public NumericValueComponent()
        {
            InitializeComponent();
        }

        public NumericValueComponent(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Going through the property setters detaches this component's ValueChanged handlers
            // from the controls; the controls themselves are not disposed here.
            this.NumericUpDown = null;
            this.TrackBar = null;
        }

        [Description("値")]
        [RefreshProperties(RefreshProperties.All)]
        public int Value
        {
            get { return this.value; }
            set
            {
                // Out-of-range values throw before anything changes, so callers must move Minimum
                // or Maximum first.
                if (value < this.minimum || value > this.maxmum)
                {
                    throw new ArgumentOutOfRangeException();
                }
                int oldValue = this.value;
                bool work = updating;
                try
                {
                    updating = true;
                    this.value = value;
                    if (this.numericUpDown != null)
                    {
                        this.numericUpDown.Value = value;
                    }
                    if (tracbar != null)
                    {
                        this.tracbar.Value = value;
                    }
                }
                finally
                {
                    updating = work;
                }
                // The event fires after updating is restored and only on a real change, but
                // regardless of the flag, so clamping inside Minimum or Maximum still reports it.
                if (oldValue != this.value && this.ValueChanged != null)
                {
                    this.ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        [Description("最大値")]
        [RefreshProperties(RefreshProperties.All)]
        public int Maximum
        {
            get { return this.maxmum; }
            set
            {
                bool work = this.updating;
                try
                {
                    this.updating = true;
                    this.maxmum = value;
                    // Lowering Maximum below Minimum drags Minimum down with it; that nested
                    // setter also pushes the bound to the controls and clamps Value.
                    if (this.Minimum > this.maxmum)
                    {
                        this.Minimum = this.maxmum;
                    }
                    if (this.numericUpDown != null)
                    {
                        this.numericUpDown.Maximum = value;
                    }
                    if (this.tracbar != null)
                    {
                        this.tracbar.Maximum = value;
                    }
                    // Clamps the current value into the new range. For example, value 80 with
                    // Maximum set to 50 gives Max(Min(80, 50), 0) = 50, and Value is then set,
                    // raising ValueChanged.
                    int v = Math.Max(Math.Min(this.Value, this.Maximum), this.Minimum);
                    if (v != this.Value)
                    {
                        this.Value = v;
                    }
                }
                finally
                {
                    updating = work;
                }
            }
        }

        [Description("最小値")]
        [RefreshProperties(RefreshProperties.All)]
        public int Minimum
        {
            get { return this.minimum; }
            set
            {
                bool work = this.updating;
                try
                {
                    this.updating = true;
                    this.minimum = value;
                    // Mirrors Maximum: raising Minimum above Maximum lifts Maximum to match.
                    if (this.Maximum < this.minimum)
                    {
                        this.Maximum = this.minimum;
                    }

                    if (this.numericUpDown != null)
                    {
                        this.numericUpDown.Minimum = value;
                    }
                    if (tracbar != null)
                    {
                        this.tracbar.Minimum = value;
                    }
                    int v = Math.Max(Math.Min(this.Value, this.Maximum), this.Minimum);
                    if (v != this.Value)
                    {
                        this.Value = v;
                    }
                }
                finally
                {
                    updating = work;
                }
            }
        }

        [Description("スピンボックス")]
        public NumericUpDown NumericUpDown
        {
            get { return this.numericUpDown; }
            set
            {
                if (this.numericUpDown == value)
                {
                    return;
                }
                if (this.numericUpDown != null)
                {
                    this.numericUpDown.ValueChanged -= numericUpDown_ValueChanged;
                }
                if (value == null)
                {
                    this.numericUpDown = null;
                    return;
                }
                // Range and value are copied to the control before the handler is attached, so
                // this initial sync does not reach numericUpDown_ValueChanged.
                this.numericUpDown = value;
                this.numericUpDown.Minimum = this.Minimum;
                this.numericUpDown.Maximum = this.Maximum;
                this.numericUpDown.Value = this.Value;
                this.numericUpDown.ValueChanged += numericUpDown_ValueChanged;
            }
        }

        [Description("トラックバー")]
        public TrackBar TrackBar
        {
            get { return this.tracbar; }
            set
            {
                if (this.tracbar == value)
                {
                    return;
                }
                if (this.tracbar != null)
                {
                    this.tracbar.ValueChanged -= this.tracbar_ValueChanged;
                }
                if (value == null)
                {
                    this.tracbar = null;
                    return;
                }
                // Same order as for the spin box: copy range and value first, subscribe last.
                this.tracbar = value;
                this.tracbar.Minimum = this.Minimum;
                this.tracbar.Maximum = this.Maximum;
                this.tracbar.Value = this.Value;
                this.tracbar.ValueChanged += tracbar_ValueChanged;
            }
        }

        public event EventHandler ValueChanged;

        private void tracbar_ValueChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            // The field is written directly, skipping the range check and change comparison of the
            // Value setter; the TrackBar's range was copied from this component.
            this.value = this.tracbar.Value;
            if (this.numericUpDown != null)
            {
                // Detaching the spin box's handler while setting its value keeps the change from
                // coming back into this component.
                this.numericUpDown.ValueChanged -= numericUpDown_ValueChanged;
                this.numericUpDown.Value = this.tracbar.Value;
                this.numericUpDown.ValueChanged += numericUpDown_ValueChanged;
            }
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            // The decimal is truncated to int, so 2.7 becomes 2 if the spin box allows decimal
            // places.
            this.value = (int)this.numericUpDown.Value;
            if (this.tracbar != null)
            {
                this.tracbar.ValueChanged -= tracbar_ValueChanged;
                this.tracbar.Value = (int)this.numericUpDown.Value;
                this.tracbar.ValueChanged += tracbar_ValueChanged;
            }
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, EventArgs.Empty);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
