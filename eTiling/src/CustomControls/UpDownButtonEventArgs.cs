/*
 * Carries which of the UpDownButtons an event refers to; the value is fixed at construction and is
 * exposed read-only.
 */
using System;

namespace eTiling.CustomControls
{
    /// <summary>
    /// ボタンイベントのイベントアーギュメント
    /// </summary>
    public class UpDownButtonEventArgs : EventArgs
    {
        private readonly UpDownButtons button;

        public UpDownButtonEventArgs(UpDownButtons button)
        {
            this.button = button;
        }

        public UpDownButtons  Button
        {
	        get { return this.button;   }
        }
    }
}
