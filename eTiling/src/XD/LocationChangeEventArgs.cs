/*
 * Event data holding an image source's previous and new positions, which are fixed at
 * construction. FileImageSource raises it from its Location setter on every assignment, so the two
 * points may be equal.
 */
using System;
using System.Drawing;

namespace eTiling.XD
{
    /// <summary>
    /// IImageSourcëʒԂ̃Cxg@ύXhCO
    /// </summary>
    public class LocationChangeEventArgs : EventArgs
    {
        private Point oldLocation = Point.Empty;

        private Point newLocation = Point.Empty;

        /// <summary>
        /// RXgN^
        /// </summary>
        /// <param name="oldLocation">ĂʒuOɈړElo攪Wwɂł)</param>
        /// <param name="newLocation">Vʒuߍ̈ړWwɂł)</param>
        public LocationChangeEventArgs(Point oldLocation, Point newLocation)
        {
            // Both points are stored as given; nothing is checked or compared here.
            this.oldLocation = oldLocation;
            this.newLocation = newLocation;
        }

        /// <summary>
        /// Ĉʒu
        /// </summary>
        public Point OldLocation
        {
            get { return oldLocation; }
        }

        /// <summary>
        /// ߍ̈ʒu
        /// </summary>
        public Point NewLocation
        {
            get { return newLocation; }
        }
    }
}
