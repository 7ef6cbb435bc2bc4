using System;

namespace eTiling.CustomControls
{
    /// <summary>
    /// Keeps a track bar and a numeric box at the same value until disposed.
    /// </summary>
    public class TrackSynchronizer : IDisposable
    {
        private readonly CustomHorizontalTrackBar track;
        private readonly CustomNumericUpDown numeric;

        public TrackSynchronizer(CustomHorizontalTrackBar track, CustomNumericUpDown numeric)
        {
            this.track = track;
            this.numeric = numeric;
            track.ValueChanged += Track_ValueChanged;
            numeric.ValueChanged += Numeric_ValueChanged;
        }

        public void Dispose()
        {
            track.ValueChanged -= Track_ValueChanged;
            numeric.ValueChanged -= Numeric_ValueChanged;
        }

        private void Track_ValueChanged(object sender, EventArgs e)
        {
            decimal value = Math.Min(Math.Max(track.Value, numeric.Minimum), numeric.Maximum);
            if (numeric.Value != value) numeric.Value = value;
        }

        private void Numeric_ValueChanged(object sender, EventArgs e)
        {
            int value = (int)Math.Min(Math.Max(numeric.Value, track.Minimum), track.Maximum);
            if (track.Value != value) track.Value = value;
        }
    }
}
