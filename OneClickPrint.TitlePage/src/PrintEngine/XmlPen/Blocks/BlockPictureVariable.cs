/*
 * Draws a picture whose source is the data-set value named by the block's ValRef: a string is
 * taken as a file path and read from disk, and any other value is taken as a byte array of image
 * data. Images decoded from files are cached by path and disposed with the block. The block's size
 * can follow the image's proportions and pixel size before BlockBase turns the position into a
 * rectangle. When no image can be obtained, the block's border is drawn in its place.
 */
using System;
using System.Xml;
using CoDIA.Infrastructure;
using System.Drawing;
using System.Collections.Generic;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.PrintEngine.XmlPen.Blocks
{
    internal class BlockPictureVariable : BlockBase
    {
        /// <summary>
        /// Images keyed by the file path string from the data set; they are owned by this block and
        /// disposed in ClearImages.
        /// </summary>
        readonly Dictionary<string,Image> imageDictionary;
        private bool disposed = false;

        public BlockPictureVariable()
        {
            imageDictionary = new Dictionary<string, Image>();
        }

        public override BlockType Type
        {
            get { return BlockType.Picture; }
        }

        public new void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Images are disposed only on explicit disposal; the finalizer path leaves them alone,
        /// since other managed objects may already be finalized then.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    ClearImages();
                }
                               
                // Set so that a second Dispose call does not dispose the cached images again.
                disposed = true;
            }
            base.Dispose(disposing); 
        }

        ~BlockPictureVariable()
        {
            Dispose(false);
        }

        private void ClearImages()
        {
            foreach (Image img in imageDictionary.Values)
            {
                img.Dispose();
            }
            imageDictionary.Clear();
        }

        public override bool Initialize(XmlNode xmlBlockDef)
        {
            bool bSuccess = base.Initialize(xmlBlockDef);

            return bSuccess;
        }

        /// <summary>
        /// Adjusts position from the image before the base computes the rectangle; without an image
        /// none of these adjustments run and position is used as defined.
        /// </summary>
        public override RectangleF GetDrawingSize(ref System.Drawing.Graphics gr, RectangleF childBlocksSize, bool bClippedByParent, out bool bOutOfDrawingArea)
        {
            bOutOfDrawingArea = false;
            RectangleF rect = childBlocksSize;

            Image img = PrivateGetImage();
            if (null != img)
            {
                // Keeps the image's aspect ratio by deriving one side of position from the other:
                // in the first branch width follows height, otherwise height follows width.
                if ((float)img.Height / img.Width > 1)
                {
                    position.Width = img.Width * (position.Height / img.Height);
                }
                else
                {
                    position.Height = img.Height * (position.Width / img.Width);
                }

            // Autosizing replaces the width. With relative coordinates it becomes a percentage of
            // the parent's width, so a 200-pixel image in a parent 800 wide gives 25. With fixed
            // coordinates it becomes the pixel width. A parent of width 0 gives 0 instead of a
            // division by zero.
            if (AutosizeX == true)
                {
                if (UseFixedCoordinatesDX == false)
                {
                    if(childBlocksSize.Width != 0.0f)
                    {
                        position.Width = (float) img.Width / childBlocksSize.Width * 100;
                    }
                    else
                    {
                        position.Width = 0;
                    }
                    
                }
                else
                {
                    position.Width = (float) img.Width;
                }
              
               }   
            
            // Same rule for the height, measured against the parent's height.
            if (AutosizeY == true)
            {
                if (UseFixedCoordinatesDY == false)
                {
                    if (childBlocksSize.Height != 0.0f)
                    {
                        position.Height = (float)img.Height / childBlocksSize.Height * 100;
                    }
                    else
                    {
                        position.Height = 0;
                    }
                }
                else
                {
                    position.Height = (float)img.Height ;
                }
            }
            }

            rect = base.GetDrawingSize(ref gr, childBlocksSize, bClippedByParent, out bOutOfDrawingArea);

            return rect;

        }

        /// <summary>
        /// Returns the data value only when it is a string, that is a file path; byte-array values
        /// give null.
        /// </summary>
        private string PrivateGetImageName()
        {
            string imageName = null;

            object objData;


            if (ProtectedGetDataFromDataSet(this.ValRef, out objData))
            {
                string s = objData as string;
                if (s != null)
                {
                    imageName = s;
                }
            }            

            return imageName;
        }


        /// <summary>
        /// Looks the image up in the cache by file path; byte-array data has no name, so it is
        /// decoded anew on every call and never stored.
        /// </summary>
        private Image PrivateGetImage()
        {
            Image img;
            string strImageFile = PrivateGetImageName();
            if (null != strImageFile && imageDictionary.ContainsKey(strImageFile))
            {
                img = imageDictionary[strImageFile];
            }
            else
            {
                img = PrivateLoadImage();

                if (null != strImageFile && null != img)
                {
                    imageDictionary.Add(strImageFile, img);
                }
            }

            return img;

        }

        public override void DrawBlock(ref System.Drawing.Graphics gr, System.Drawing.RectangleF rectDrawRegion, PointF offset)
        {
        
            Image img = PrivateGetImage();

            bool bDummy = false;
            // The image was fetched above and GetDrawingSize fetches it again; for path data the
            // second fetch comes from the cache.
            RectangleF rect = GetDrawingSize(ref gr, rectDrawRegion, true, out bDummy);

            rect.X += offset.X;
            rect.Y += offset.Y;

            if (img != null)
            {
                gr.DrawImage(img, rect);
            }
            else
            {
                // draw frame around image if there's no image provided
                ProtectedDoDrawBorder(ref gr, rect, rectDrawRegion);

            }
        }
        
        /// <summary>
        /// Loads image bytes from the data value and decodes them. Returns null when there is no
        /// data value, the file is missing or unreadable, or the bytes are not an image.
        /// </summary>
        private Image PrivateLoadImage()
        {
            Image img = null;
            byte[] data = null;

            object objData;

            if (ProtectedGetDataFromDataSet(this.ValRef, out objData))
            {
                data = GetData(objData, data);

                if (data != null)
                {
                    img = GetImage(data, img);
                }
            }

            return img;
        }


        /// <summary>
        /// An empty array returns img unchanged; a decoding exception is swallowed and also leaves
        /// img as passed in, which is null from PrivateLoadImage.
        /// </summary>
        private static Image GetImage(byte[] data, Image img)
        {
            if (data.GetLength(0) > 0)
            {
                System.IO.MemoryStream msData = new System.IO.MemoryStream(data);

                try
                {
                   img = Image.FromStream(msData);
                            
                }
                catch
                {
                    msData.Close();
                }
            }
            return img;
        }

        /// <summary>
        /// A string is read as a path: an existing file is read whole into a new array, and a
        /// missing one leaves data as passed. Any other object is cast to byte[], and a failed cast
        /// leaves data unchanged.
        /// </summary>
        private static byte[] GetData(object obj, byte[] data)
        {
            string strFilePath = obj as string;
            if (strFilePath == null)
            {
                try
                {
                    data = (byte[])obj;
                }
                catch { }
            }
            else
            {
                System.IO.FileStream fstr = null; 
                try
                {      
                    string strFileName = strFilePath;
                    if (System.IO.File.Exists(strFileName) == true)
                    {
                        fstr = new System.IO.FileStream(strFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                        data = new byte[fstr.Length];

                        fstr.Read(data, 0, (int)fstr.Length);
            
                    }
                }
                catch { }
                finally
                {
                    if ( fstr != null)
                    {
                        fstr.Close();
                    }
                }

            }
            return data;
        }
    }
}
