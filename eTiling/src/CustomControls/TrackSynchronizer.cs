/*
 * Keeps a track bar and a numeric box in step in both directions. Each ValueChanged handler clamps
 * the new value into the other control's range. It writes that value only when it differs, so the
 * echoed event finds equal values and the loop stops.
 */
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
            track.ValueChanged += this.Track_ValueChanged;
            numeric.ValueChanged += this.Numeric_ValueChanged;
        }

        /// <summary>
        /// Detaches both handlers, after which the two controls no longer follow each other.
        /// </summary>
        public void Dispose()
        {
            this.track.ValueChanged -= this.Track_ValueChanged;
            this.numeric.ValueChanged -= this.Numeric_ValueChanged;
        }

        private void Track_ValueChanged(object sender, EventArgs e)
        {
            decimal value = Math.Min(Math.Max(this.track.Value, this.numeric.Minimum), this.numeric.Maximum);
            if (this.numeric.Value != value)
            {
                this.numeric.Value = value;
            }
        }

        private void Numeric_ValueChanged(object sender, EventArgs e)
        {
            // The cast drops any fraction: 2.7 sets the track to 2, and the track's echo then sets
            // the numeric box to 2.
            int value = (int)Math.Min(Math.Max(this.numeric.Value, this.track.Minimum), this.track.Maximum);
            if (this.track.Value != value)
            {
                this.track.Value = value;
            }
        }
    }
}
