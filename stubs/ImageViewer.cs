// Stand-in for Emgu CV's ImageViewer: a plain Windows Forms window that shows its image.
using System;
using System.Windows.Forms;

namespace Emgu.CV.UI
{
    public class ImageViewer : Form
    {
        private IImage m_image;

        public ImageViewer()
        {
            Text = "Image Viewer";
        }

        public IImage Image
        {
            get { return m_image; }
            set
            {
                // the program hands the same frame on each idle turn: draw it once
                if (value == m_image)
                {
                    return;
                }
                m_image = value;
                BackgroundImage = value.Bitmap;
                ClientSize = BackgroundImage.Size;
            }
        }

        public static void Show(IImage image, String caption)
        {
            using (ImageViewer viewer = new ImageViewer())
            {
                viewer.Text = caption;
                viewer.Image = image;
                viewer.ShowDialog();
            }
        }
    }
}
