/*
 * Draws an image taken from the block's bound data value, which may be raw image bytes or a file
 * path, and sizes the block to fit it. GetDrawingSize and DrawBlock each load their own image
 * through GetImage and dispose it after use. GetDrawingSize rewrites the inherited position to the
 * image's proportions and then lets the base class compute the final rectangle. When no image can
 * be loaded, DrawBlock draws only the border.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.PrintEngine.XmlPen.Blocks
{
    using System;
    using System.Drawing;
    using System.IO;

    class BlockPictureVariable : BlockBase
    {

        public override BlockType Type { get { return BlockType.Picture; } }

        public new void Dispose()
        {
            base.Dispose();
        }

        public override RectangleF GetDrawingSize(ref Graphics gr, RectangleF childBlocksSize, bool clippedByParent, out bool outOfDrawingArea)
        {
            outOfDrawingArea = false;

            // call super and take base area

            RectangleF rect = childBlocksSize;

            // get image info
            Image loadedImage = GetImage();

            // Without an image the position stays as the template set it, and only the base sizing
            // runs.
            if (loadedImage != null)
            {
                // Keeps the aspect ratio. A portrait image takes its width from the set height;
                // any other image takes its height from the set width. For a 200 x 400 image and a
                // height of 50, the width becomes 200 * (50 / 400) = 25.
                if ((((float)loadedImage.Height / loadedImage.Width) > 1))
                {
                    position.Width = loadedImage.Width * (position.Height / loadedImage.Height);
                }
                else
                {
                    position.Height = loadedImage.Height * (position.Width / loadedImage.Width);
                }

                if (AutosizeX)
                {
                    if (UseFixedCoordinatesDX == false)
                    {
                        // Width becomes a percentage of the region: an image 300 wide in a region
                        // 600 wide gives 50. A zero-width region gives 0 instead of dividing by
                        // zero.
                        position.Width = childBlocksSize.Width != 0 ? (loadedImage.Width / childBlocksSize.Width) * 100 : 0;
                    }
                    else
                    {
                        // With fixed coordinates the image's own width is used unchanged; the
                        // height branch below follows the same two rules.
                        position.Width = loadedImage.Width;
                    }
                }

                if (AutosizeY)
                {
                    if (UseFixedCoordinatesDY == false)
                    {
                        position.Height = childBlocksSize.Height != 0 ? (loadedImage.Height / childBlocksSize.Height) * 100 : 0;
                    }
                    else
                    {
                        position.Height = loadedImage.Height;
                    }
                }

                loadedImage.Dispose();
            }

            // The base call turns the adjusted position into the final rectangle and sets
            // outOfDrawingArea.
            rect = base.GetDrawingSize(ref gr, childBlocksSize, clippedByParent, out outOfDrawingArea);

            return rect;
        }

        public override void DrawBlock(ref Graphics gr, RectangleF rectDrawRegion, PointF offset)
        {
            Image img = GetImage();

            bool outOfDrawingArea;

            // Sizing runs clipped by the parent in region coordinates, and the offset is added
            // only afterwards.
            RectangleF rectDraw = GetDrawingSize(ref gr, rectDrawRegion, true, out outOfDrawingArea);

            rectDraw.X += offset.X; 
            rectDraw.Y += offset.Y;

            if (img != null)
            {
                // The image is stretched to the computed rectangle and then released; the image
                // loaded inside GetDrawingSize was a separate load, already disposed.
                gr.DrawImage(img, rectDraw);

                img.Dispose();
            }
            else
            {
                DoDrawBorder(ref gr, rectDraw, rectDrawRegion);
            }
        }

        /// <summary>
        /// Returns a new Image that the caller must dispose, or null. Null comes back when the
        /// value is missing or null, is neither a byte array nor an existing file path, is empty,
        /// or cannot be decoded. Every exception is swallowed.
        /// </summary>
        private Image GetImage()
        {
            Image img = null;

            try
            {
                object dataObject;

                if (GetDataFromDataSet(ValRef, out dataObject) == true)
                {
                    // get image from data

                    byte[] ba = null;

                    if (dataObject.GetType() != typeof(string))
                    {
                        try
                        {
                            // A value of any other non-string type fails the cast and leaves ba
                            // null.
                            ba = (byte[])dataObject;
                        }
                        catch 
                        {
                        }
                    }
                    else
                    {
                        // read image file from path

                        try
                        {
                            string path = (string)dataObject;

                            if (System.IO.File.Exists(path))
                            {
                                FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                                ba = new byte[fs.Length];
                                fs.Read(ba, 0, (int)fs.Length);
                                fs.Close();
                            }
                        }
                        catch 
                        {
                        }
                    }

                    if (ba != null)
                    {
                        if (ba.GetLength(0) > 0)
                        {
                            // On success the stream is left open, because an Image built by
                            // FromStream keeps reading from its stream for its whole lifetime.
                            MemoryStream msImage = new MemoryStream(ba);
                            try
                            {
                                img = Image.FromStream(msImage);
                            }
                            catch
                            {
                                msImage.Close();
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return img;
        }

    }
            
}
