/*
 * Displays tiled map images in a MultiImagePanel and draws outlines over them for grid cells,
 * selected images and a region of interest. Each MapImage is kept in a local list in the same
 * order as the base panel's image list, so one index names the same tile in both. The selection is
 * rebuilt from the ROI by SetSelectImageInRoi, and the stored indices are kept valid as images are
 * removed. DrawFigure draws the overlay in image or screen coordinates. ImagesBounds and
 * GetImageBounds widen the scrollable extent so that grids still show when no image is loaded.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Win32API;
using MiraTo.Imaging;
using MiraTo;
using eTiling;


namespace eTiling.Stage
{
    /// <summary>
    /// Summary description for MapViewPanel.
    /// </summary>
    internal class MapViewPanel : MultiImagePanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// When true, DrawFigure outlines every grid and ImagesBounds includes gridBounds, unless
        /// highlight-only mode is on.
        /// </summary>
        private bool _bVisibleImageGrid;
        /// <summary>
        /// When true, DrawFigure draws only the highlight outline and skips the grids, the
        /// selection outlines and the ROI; it starts false, the default for bool.
        /// </summary>
        private bool _bVisibleHighlightGridOnly;

        /// <summary>
        /// Must stay index-aligned with the base class's images, because RemoveMapImageAt removes
        /// the same index from both.
        /// </summary>
        List<MapImage> images = new List<MapImage>();
        List<MapGrid> grids = new List<MapGrid>();
        /// <summary>
        /// A MapImage, not a MapGrid, so its outline is computed in screen space through
        /// GetRectangle.
        /// </summary>
        MapImage highlightGrid = null;
        /// <summary>
        /// Union of every grid's Bounds in image coordinates; it is recomputed in AddGrid and reset
        /// to Empty by ClearGrids.
        /// </summary>
        Rectangle gridBounds = Rectangle.Empty;
        /// <summary>
        /// Held in image coordinates; it is converted to screen coordinates in SetSelectImageInRoi
        /// and when drawn.
        /// </summary>
        Rectangle roi = Rectangle.Empty;
        /// <summary>
        /// Set from the calibration passed with the most recent image add; RemoveMapImageAll sets
        /// it back to null.
        /// </summary>
        StageCalibration imageCoordinates = null;
        /// <summary>
        /// Indices into images; they are shifted down when an earlier image is removed.
        /// </summary>
        List<int> selectedMapImageIndexList = new List<int>();

        public MapViewPanel()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            _bVisibleImageGrid = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        public bool VisibleImageGrid
        {
            set { _bVisibleImageGrid = value; }
            get { return _bVisibleImageGrid; }
        }

        public bool VisibleHighlightGridOnly
        {
            set { _bVisibleHighlightGridOnly = value; }
            get { return _bVisibleHighlightGridOnly; }
        }

        public MapImage HighlightGrid
        {
            set { highlightGrid = value; }
            get { return highlightGrid; }
        }

        public MapImage[] MapImages
        {
            // Returns a new array on each call, so changing it does not change the panel's list.
            get { return images.ToArray(); }
        }

        public MapGrid[] Grids
        {
            get { return grids.ToArray(); }
        }

        public Rectangle Roi
        {
            get { return roi; }
            set { roi = value; }
        }

        public override Rectangle ImagesBounds
        {
            get
            {
                Rectangle bounds = base.ImagesBounds;
                // Example: base bounds (0,0,100,100) and gridBounds (50,50,100,100) give the union
                // (0,0,150,150).
                if (ImagesVisible && VisibleImageGrid) // if image and grid all visible
                {
                    // With no base images the base rectangle is taken to be empty, and a union
                    // with it would stretch the extent to the origin, so the grid bounds are
                    // returned alone.
                    if (Images.Count <= 0 && grids.Count > 0) // no image ?
                        return gridBounds;
                    return Rectangle.Union(bounds, gridBounds);
                }
                else if (!ImagesVisible && VisibleImageGrid) // only grid visible
                    return gridBounds;
                else if (ImagesVisible && !VisibleImageGrid) // only image visible
                    return bounds;
                // Neither images nor grids visible: falls back to the base bounds.
                return bounds;
            }
        }

        public StageCalibration ImageCoordinates
        {
            get { return imageCoordinates; }
        }

        public int[] SelectedMapImageIndexList
        {
            get { return selectedMapImageIndexList.ToArray(); }
        }

        #region // images
        /// <summary>
        /// Skips an image the list already Contains, and in that case also leaves the stored
        /// calibration unchanged. The tile's ThumbDibImage goes to the base panel so the indices
        /// line up.
        /// </summary>
        public void AddMapImage(MapImage _image, bool _updateFrame, StageCalibration _imageCorrdinates)
        {
            if (!images.Contains(_image))
            {
                images.Add(_image);
                AddDibImage(_image.Image, _updateFrame);
                imageCoordinates = _imageCorrdinates;
            }
        }

        /// <summary>
        /// Appends every item without a duplicate check, building the ThumbDibImage array in the
        /// same order so that one base call keeps both lists aligned.
        /// </summary>
        public void AddRangeMapImage(MapImage[] _images, bool _updateFrame, StageCalibration _imageCorrdinates)
        {
            images.AddRange(_images);
            ThumbDibImage[] tImages = new ThumbDibImage[_images.Length];
            for (int i = 0; i < _images.Length; ++i)
                tImages[i] = _images[i].Image;
            AddRangeDibImage(tImages, _updateFrame);
            imageCoordinates = _imageCorrdinates;
        }

        /// <summary>
        /// An index at or beyond Count does nothing. Example: selection [1,3,4], remove 3: the
        /// entry 3 is dropped giving [1,4], then 4 shifts to 3 giving [1,3].
        /// </summary>
        public void RemoveMapImageAt(int _index)
        {
            if (images.Count > _index)
            {
                images.RemoveAt(_index);
                // Removes the same position from the base panel so the two lists stay aligned.
                DeleteImage(_index);

                // The matching entry is dropped; selected indices above _index are shifted down
                // by one.
                for (int i = 0; i < selectedMapImageIndexList.Count; ++i)
                {
                    if (selectedMapImageIndexList[i] == _index)
                    {
                        selectedMapImageIndexList.RemoveAt(i);
                        // Stops at the first match; SetSelectImageInRoi adds each index at most
                        // once.
                        break;
                    }
                }
                for (int i = 0; i < selectedMapImageIndexList.Count; ++i)
                {
                    if (selectedMapImageIndexList[i] > _index)
                        selectedMapImageIndexList[i]--;
                }
            }
        }

        /// <summary>
        /// Resets images, the base panel, the calibration and the selection; grids and the ROI are
        /// left as they are.
        /// </summary>
        public void RemoveMapImageAll()
        {
            images.Clear();
            Clear();
            imageCoordinates = null;
            selectedMapImageIndexList.Clear();
        }

        /// <summary>
        /// Rebuilds the selection from scratch. The ROI is converted to screen space and tested
        /// against each image's clipped screen rectangle; any overlap selects the image and
        /// anything else deselects it. Indices are added in ascending order.
        /// </summary>
        public void SetSelectImageInRoi()
        {
            selectedMapImageIndexList.Clear();
            Rectangle roi = ImagePosToScreenPos(Roi);
            Size clientSize = GetClientSize();
            for (int i = 0; i < images.Count; ++i)
            {
                MapImage image = images[i];
                Rectangle bounds = GetRectangle(image, clientSize);
                Rectangle intersect = Rectangle.Intersect(roi, bounds);
                image.IsSelected = !intersect.IsEmpty;
                if (image.IsSelected)
                    selectedMapImageIndexList.Add(i);
            }
        }

        /// <summary>
        /// Clears both the per-image flag and the index list, so they agree.
        /// </summary>
        public void UnselectAllMapImage()
        {
            foreach (MapImage image in images)
                image.IsSelected = false;
            selectedMapImageIndexList.Clear();
        }
        
        #endregion

        #region // grids
        /// <summary>
        /// Recomputes the union over all grids on every add, costing one pass per call. Example:
        /// grids (0,0,10,10) and (20,5,10,10) give left 0, top 0, right 30, bottom 15, so
        /// (0,0,30,15).
        /// </summary>
        public void AddGrid(MapGrid _grid)
        {
            grids.Add(_grid);
            int left = int.MaxValue;
            int top = int.MaxValue;
            int right = int.MinValue;
            int bottom = int.MinValue;
            foreach (MapGrid grid in grids)
            {
                left = Math.Min(left, grid.Bounds.Left);
                top = Math.Min(top, grid.Bounds.Top);
                right = Math.Max(right, grid.Bounds.Right);
                bottom = Math.Max(bottom, grid.Bounds.Bottom);
            }
            gridBounds = new Rectangle(left, top, right - left, bottom - top);
        }

        public void ClearGrids()
        {
            grids.Clear();
            gridBounds = Rectangle.Empty;
        }
        #endregion

        /// <summary>
        /// Takes over only when both layers are visible, the base has no images and grids exist. It
        /// reports the grid extent as both the content edges and imageRight/imageBottom; in every
        /// other case the base decides.
        /// </summary>
        protected override void GetImageBounds(ref int left, ref int top, ref int right, ref int bottom, ref int imageRight, ref int imageBottom)
        {
            if (ImagesVisible && VisibleImageGrid && Images.Count <= 0 && grids.Count > 0) // no image ?
            {
                Rectangle bounds = ImagesBounds;
                left = bounds.Left;
                top = bounds.Top;
                right = bounds.Right;
                bottom = bounds.Bottom;
                imageRight = right;
                imageBottom = bottom;
            }
            else
                base.GetImageBounds(ref left, ref top, ref right, ref bottom, ref imageRight, ref imageBottom);
        }
        
        public MapImage GetMapImage(int index)
        {
            // The List indexer throws ArgumentOutOfRangeException for an index outside 0..Count-1.
            return images[index];
        }

        protected override void DrawFigure(IntPtr memDC)
        {
            if (_bVisibleHighlightGridOnly)
            {
                if (highlightGrid != null) // only highlight grid
                {
                    Size clientSize = GetClientSize();
                    Rectangle rect = GetRectangle(highlightGrid, clientSize);
                    DrawRectangle2(memDC, rect, MapGrid.SelectedColor);
                }
            }
            else
            {
                if (_bVisibleImageGrid) // if all grid are visible.
                {
                    // Each grid falls into one bucket by priority Selected, then Hover, then
                    // InRange. The buckets are drawn in rising priority, so a higher-state outline
                    // is painted over an overlapping lower one.
                    List<MapGrid> normalGrids = new List<MapGrid>();
                    List<MapGrid> inRangeGrids = new List<MapGrid>();
                    List<MapGrid> hoverGrids = new List<MapGrid>();
                    List<MapGrid> selectedGrids = new List<MapGrid>();
                    foreach (MapGrid grid in grids)
                    {
                        if (grid.Selected)
                            selectedGrids.Add(grid);
                        else if (grid.Hover)
                            hoverGrids.Add(grid);
                        else if (grid.InRange)
                            inRangeGrids.Add(grid);
                        else
                            normalGrids.Add(grid);
                    }

                    foreach (MapGrid grid in normalGrids)
                        DrawRectangle(memDC, grid.Bounds, grid.Color);
                    foreach (MapGrid grid in inRangeGrids)
                        DrawRectangle(memDC, grid.Bounds, grid.Color);
                    foreach (MapGrid grid in hoverGrids)
                        DrawRectangle(memDC, grid.Bounds, grid.Color);
                    foreach (MapGrid grid in selectedGrids)
                        DrawRectangle(memDC, grid.Bounds, grid.Color);
                }


                #region // Draw Rectangle of image drag
                // Image outlines come from GetRectangle, already in screen space, so
                // DrawRectangle2 is called directly. The ROI goes through DrawRectangle, which
                // converts from image coordinates.
                Size clientSize2 = GetClientSize();
                foreach (MapImage image in images)
                {
                    if (image.IsSelected)
                    {
                        Rectangle rect = GetRectangle(image, clientSize2);
                        DrawRectangle2(memDC, rect, Color.Orange);
                    }
                }

                DrawRectangle(memDC, roi, Color.Cyan);
                #endregion
            }

        }

        /// <summary>
        /// Converts the image's offset and size to screen space, then clips the rectangle to the
        /// client area. Example: X=-20, Width=100, client width 50: left=20, Right=80 so right=30,
        /// width=50, X becomes 0, and the outline spans 0..50.
        /// </summary>
        private Rectangle GetRectangle(MapImage mi, Size clientSize)
        {
            Rectangle rect = this.ImagePosToScreenPos(mi.Image.Offset, mi.Image.Size);
            int left = 0;
            if (rect.Left < 0)
                left = -rect.Left;
            int right = 0;
            if (rect.Right > clientSize.Width)
                right = rect.Right - clientSize.Width;
            int top = 0;
            if (rect.Top < 0)
                top = -rect.Top;
            int bottom = 0;
            if (rect.Bottom > clientSize.Height)
                bottom = rect.Bottom - clientSize.Height;
            int width = rect.Width - left - right;
            int height = rect.Height - top - bottom;
            return new Rectangle(left > 0 ? 0 : rect.X, top > 0 ? 0 : rect.Y, width, height);
        }

        /// <summary>
        /// Takes a rectangle in image coordinates; DrawRectangle2 expects screen coordinates.
        /// </summary>
        private void DrawRectangle(IntPtr memDC, Rectangle imageRect, Color color)
        {
            Rectangle rect = this.ImagePosToScreenPos(imageRect);
            DrawRectangle2(memDC, rect, color);
        }

        /// <summary>
        /// Draws an unfilled one-pixel outline using only the color's R, G and B. The null stock
        /// brush keeps GDI Rectangle from filling the area. The finally block puts back the
        /// previous pen and brush before deleting the new pen, because a pen still selected into a
        /// DC should not be deleted.
        /// </summary>
        private void DrawRectangle2(IntPtr memDC, Rectangle imageRect, Color color)
        {
            IntPtr hPen = GDI32.CreatePen(GDI32.PenStyles.PS_SOLID, 1, GDI32.RGB(color.R, color.G, color.B));
            GDI32.SetROP2(memDC, 13);//R2_COPYPEN
            IntPtr hPenOld = GDI32.SelectObject(memDC, hPen);
            IntPtr hBrushOld = GDI32.SelectObject(memDC, GDI32.GetStockObject(5)); // NULL_BRUSH
            try
            {
                GDI32.Rectangle(memDC, imageRect.Left, imageRect.Top, imageRect.Right, imageRect.Bottom);
            }
            finally
            {
                GDI32.SelectObject(memDC, hBrushOld);
                GDI32.SelectObject(memDC, hPenOld);
                GDI32.DeleteObject(hPen);
            }
        }
    }
}
