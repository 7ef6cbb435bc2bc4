/*
 * Pairs a thumbnail image with its stage position list for drawing on the tiling map. It also
 * carries mutable view state: a selection flag, the source rectangle and the thumbnail's location.
 * The image and position list are fixed at construction, and callers may overwrite the other
 * stored fields.
 */
using System.Drawing;
using MiraTo.Imaging;

namespace eTiling.Stage
{
    //TailingMap表示に使用するImage。
    internal class MapImage
    {
        private readonly ThumbDibImage image;
        private readonly StagePositionList stagePosition;
        private bool isSelected;
        private Rectangle srcImageBounds;
        private Point thumbImageLocation;

        public MapImage(ThumbDibImage _image, StagePositionList _stagePosition, Rectangle _srcImageBounds)
        {
            image = _image;
            stagePosition = _stagePosition;
            srcImageBounds = _srcImageBounds;
            // Point is a value type, so this stores a copy of the image's offset. Later changes to
            // ThumbImageLocation do not move the image's own Offset, and vice versa.
            thumbImageLocation = _image.Offset;
        }


        public MiraTo.Imaging.ThumbDibImage Image
        {
            get
            {

                return image;
            }
        }


        public StagePositionList StagePosition
        {
            get
            {

                return stagePosition;
            }
        }


        public bool IsSelected
        {
            get
            {

                return isSelected;
            }
            set
            {

                isSelected = value;
            }
        }


        public System.Drawing.Rectangle SrcImageBounds
        {
            get
            {

                return srcImageBounds;
            }
            set
            {

                srcImageBounds = value;
            }
        }

        public Point ThumbImageLocation
        {
            get
            {

                return thumbImageLocation;
            }
            set
            {

                thumbImageLocation = value;
            }
        }
    }
}
