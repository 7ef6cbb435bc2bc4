using System;

namespace eTiling.AutoFocus
{
    /// <summary>
    /// Drives the auto-focus unit named by the auto-focus settings (none for
    /// ModelOfAutoFocus.None), connected when the operator is made.
    /// </summary>
    internal class AutoFocusUnitOperator : IDisposable
    {
        readonly IAutoFocusUnit unit;

        public AutoFocusUnitOperator() : this(new AutoFocusProperties())
        {
        }

        public AutoFocusUnitOperator(AutoFocusProperties props)
        {
            switch (props.Model)
            {
                case ModelOfAutoFocus.VP_1: unit = new Flovel_VP(Flovel_VP.Model.VP_1); break;
                case ModelOfAutoFocus.VP_5: unit = new Flovel_VP(Flovel_VP.Model.VP_5); break;
                case ModelOfAutoFocus.AFC_6: unit = new Chuo_AFC(Chuo_AFC.Model.AFC_6); break;
                case ModelOfAutoFocus.Dummy: unit = new DummyAutoFocusUnit(); break;
            }
            unit?.Connect(props.Communication);
        }

        public bool IsConnecting
        {
            get { return unit != null && unit.IsConnecting; }
        }

        /// <summary>
        /// Whether the unit can focus again after a failure from the height it reports.
        /// </summary>
        public bool IsAFRecoveryZPos
        {
            get { return unit != null && unit.IsAFRecoveryZPos; }
        }

        /// <summary>
        /// Focuses and returns the height reached (null when it cannot be read).
        /// </summary>
        public bool DoAutoFocus(out decimal? zPosUm)
        {
            bool done = IsConnecting && unit.DoAutoFocus();
            zPosUm = GetZPosUm();
            return done;
        }

        public decimal? GetZPosUm()
        {
            decimal pos;
            return IsConnecting && unit.GetLocation(out pos) ? pos : (decimal?)null;
        }

        public void Dispose()
        {
            unit?.Dispose();
        }
    }
}
