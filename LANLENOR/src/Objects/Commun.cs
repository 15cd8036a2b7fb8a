/*
 * Helpers that turn an image into PNG bytes or rebuild an image through an in-memory PNG, plus a
 * shared row height value.
 */
using LANLENOR.BD;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace LANLENOR.Objects
{
    public class Commun
    {
        public byte[] ImageToByteArray(Image mImage)
        {
            // A null image yields null, not an empty array.
            if (mImage == null) return null;
            using (var ms = new MemoryStream())
            {
                mImage.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }
        
        public Image BitmapToImage(Bitmap bitmap)
        {
            // The stream is left open because an Image loaded with Image.FromStream needs its
            // stream for as long as the image is used.
            var ms = new MemoryStream();
            bitmap.Save(ms, ImageFormat.Png);
            return Image.FromStream(ms);

        }

        public static int ROW_HEIGTH = 20;

    }
}
