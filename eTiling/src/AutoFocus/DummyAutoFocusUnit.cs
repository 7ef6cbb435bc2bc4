namespace eTiling.AutoFocus
{
    /// <summary>
    /// Simulator for ModelOfAutoFocus.Dummy: a focus drive that keeps its height (um) and whose
    /// auto focus moves it to the in-focus height of the simulated sample.
    /// </summary>
    internal class DummyAutoFocusUnit : IAutoFocusUnit
    {
        /// <summary>The height at which the simulated sample is in focus.</summary>
        public const decimal FocusPosition = 0;

        decimal position;

        public bool IsConnecting { get; private set; }

        public bool IsAFRecoveryZPos
        {
            get { return true; }
        }

        public void Connect(AFCommunicationSetting setting)
        {
            IsConnecting = true;
        }

        public void Disconnect()
        {
            IsConnecting = false;
        }

        public void Dispose()
        {
            Disconnect();
        }

        public bool DoAutoFocus()
        {
            return MoveAbs(FocusPosition);
        }

        public bool MoveAbs(decimal pos)
        {
            if (IsConnecting)
            {
                position = pos;
            }
            return IsConnecting;
        }

        public bool GetLocation(out decimal pos)
        {
            pos = position;
            return IsConnecting;
        }
    }
}
