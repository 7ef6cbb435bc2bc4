/*
 * Holds one scale's four combo box button images, any of which may stay null.
 */
using System.Drawing;

namespace eTiling.CustomControls
{
    internal class ComboBoxButtonImageSet
    {
        public Image Normal { get; set; }
        public Image Disabled { get; set; }
        public Image Hot { get; set; }
        public Image Pressed { get; set; }
    }
}
