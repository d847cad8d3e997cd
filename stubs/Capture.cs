// Stand-in for Emgu CV's camera capture: camera N plays the image files of the N-th camera folder (see README).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    public class Capture : IDisposable
    {
        private static readonly Dictionary<string, int> s_nextFile = new Dictionary<string, int>();
        private readonly Image<Bgr, Byte> m_frame;

        public Capture(int camIndex)
        {
            string folder = DirectShowLib.DsDevice.CameraFolders()[camIndex];
            string[] files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.Ordinal);
            int next;
            s_nextFile.TryGetValue(folder, out next);
            s_nextFile[folder] = next + 1;
            using (Bitmap bitmap = new Bitmap(files[next % files.Length]))
            {
                m_frame = new Image<Bgr, Byte>(bitmap.Width, bitmap.Height, null);
                Image<Bgr, Byte>.CopyPixels(bitmap, m_frame.m_data, false);
            }
        }

        /// <summary>
        /// Every call gives the one frame read when the capture was made, unlike Emgu CV, which
        /// grabs a new frame each time.
        /// </summary>
        public Image<Bgr, Byte> QueryFrame()
        {
            return m_frame;
        }

        // the stand-in holds no device to release
        public void Dispose()
        {
        }
    }
}
