/*
 * Holds one cell of a map grid: its fixed rectangle and the stage position list it stands for,
 * plus four display flags that callers toggle. The Color property folds those flags into one
 * drawing colour. Callers set the flags and read Color rather than choosing a colour themselves.
 */
using System.Drawing;

namespace eTiling.Stage
{
    internal class MapGrid
    {
        private readonly Rectangle bounds;
        private readonly StagePositionList stagePosition;
        private bool selected;
        private bool hover;
        /// <summary>
        /// Starts true, so a new cell draws in the standard colour until a caller marks it out of
        /// range.
        /// </summary>
        private bool inRange = true;
        private bool zPositionExists;

        public readonly static Color StandardColor = Color.Orange;
        public readonly static Color SelectedColor = Color.Red;
        private readonly static Color HoverColor = Color.Lime;
        private readonly static Color OutofRangeColor = Color.Gray;
        private readonly static Color ZPositionExistsColor = Color.Blue;

        public MapGrid(Rectangle _bounds, StagePositionList _stagePosition)
        {
            bounds = _bounds;
            stagePosition = _stagePosition;
        }

        public Rectangle Bounds
        {
            get
            {
                return bounds;
            }
        }

        public StagePositionList StagePosition
        {
            get
            {
                return stagePosition;
            }
        }

        public Color Color
        {
            get
            {
                // Flags are checked in priority order: selected, then hover, then out of range,
                // then Z position present. For example, a cell that is both hovered and out of
                // range draws lime, and a selected cell draws red whatever the other flags say.
                if (selected)
                {
                    return SelectedColor;
                }
                else if (hover)
                {
                    return HoverColor;
                }
                else if (!inRange)
                {
                    return OutofRangeColor;
                }
                else if (zPositionExists)
                {
                    return ZPositionExistsColor;
                }
                else
                {
                    return StandardColor;
                }
            }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        public bool Hover
        {
            get { return hover; }
            set { hover = value; }
        }


        public bool InRange
        {
            get { return inRange; }
            set { inRange = value; }
        }

        public bool ZPositionExists
        {
            get { return zPositionExists; }
            set { zPositionExists = value; }
        }
    }
}
