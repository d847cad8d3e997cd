// Stand-in for Emgu CV's image types: 8-bit images in Bgr or Gray, their pixels row after row.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Emgu.CV.Structure
{
    public struct Bgr { }
    public struct Gray { }
}

namespace Emgu.CV
{
    using Emgu.CV.Structure;

    public interface IImage
    {
        Bitmap Bitmap { get; }
    }

    public class Image<TColor, TDepth> : IImage
    {
        internal readonly byte[] m_data;

        internal Image(int width, int height, byte[] data)
        {
            Width = width;
            Height = height;
            m_data = data ?? new byte[width * height * Channels];
        }

        public int Width { get; }
        public int Height { get; }
        internal int Channels { get { return typeof(TColor) == typeof(Gray) ? 1 : 3; } }

        public Image<TOtherColor, TOtherDepth> Convert<TOtherColor, TOtherDepth>()
        {
            Image<TOtherColor, TOtherDepth> result = new Image<TOtherColor, TOtherDepth>(Width, Height, null);
            int from = Channels, to = result.Channels;
            for (int p = 0; p < Width * Height; ++p)
            {
                byte gray = from == 1 ? m_data[p]
                    : (byte)((114 * m_data[3 * p] + 587 * m_data[3 * p + 1] + 299 * m_data[3 * p + 2] + 500) / 1000);
                for (int c = 0; c < to; ++c)
                {
                    result.m_data[p * to + c] = from == to ? m_data[p * to + c] : gray;
                }
            }
            return result;
        }

        public Image<TColor, TDepth> Copy()
        {
            return new Image<TColor, TDepth>(Width, Height, (byte[])m_data.Clone());
        }

        public Bitmap Bitmap
        {
            get
            {
                // A new 24-bit bitmap is built on each read from a copy of the pixels, unlike Emgu
                // CV, where a Gray or Bgr byte image gives a bitmap sharing its memory, an 8-bit
                // indexed one for Gray.
                Bitmap bitmap = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
                CopyPixels(bitmap, Convert<Bgr, Byte>().m_data, true);
                return bitmap;
            }
        }

        // copies 24-bit BGR rows between a bitmap and a pixel array, in the direction given
        internal static void CopyPixels(Bitmap bitmap, byte[] bgr, bool toBitmap)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(Point.Empty, bitmap.Size),
                toBitmap ? ImageLockMode.WriteOnly : ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            int row = bitmap.Width * 3;
            for (int y = 0; y < bitmap.Height; ++y)
            {
                if (toBitmap)
                {
                    Marshal.Copy(bgr, y * row, data.Scan0 + y * data.Stride, row);
                }
                else
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, bgr, y * row, row);
                }
            }
            bitmap.UnlockBits(data);
        }
    }
}
