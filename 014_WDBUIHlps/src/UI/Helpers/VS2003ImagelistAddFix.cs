using System.Drawing;
using System.Windows.Forms;

namespace WDBUIHlps.UI.Helpers {
    /// <summary>
    /// An image list drops the alpha channel of the images added to it, so semi-transparent
    /// edges turn black. The image is drawn over the background colour first and that copy is
    /// added instead.
    /// </summary>
    public static class VS2003ImagelistAddFix {
        public static void AddToImageList(Image img, ImageList il, Color bkcolor) {
            Bitmap bmp = new Bitmap(il.ImageSize.Width, il.ImageSize.Height);
            using (Graphics g = Graphics.FromImage(bmp)) {
                g.Clear(bkcolor);
                if (img != null) {
                    g.DrawImage(img, 0, 0, bmp.Width, bmp.Height);
                }
            }
            il.Images.Add(bmp);
        }
    }
}
