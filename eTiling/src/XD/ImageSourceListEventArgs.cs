/*
 * Event data that carries one image source, which is set at construction and read-only afterwards.
 */
using System;

namespace eTiling.XD
{
    /// <summary>
    /// IImageSource np̃Cxg̃f[^@ύXhCO
    /// </summary>
    public class ImageSourceListEventArgs : EventArgs
    {
        private IImageSource imageSource;

        public ImageSourceListEventArgs(IImageSource imageSource)
        {
            this.imageSource = imageSource;
        }

        /// <summary>
        /// C[W\[X
        /// </summary>
        public IImageSource ImageSource
        {
            get { return imageSource; }
        }
    }
}
