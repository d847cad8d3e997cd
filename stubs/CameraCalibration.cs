// Stand-in for Emgu CV's camera calibration: the members the tool calls, with Emgu CV 2.x's names; the work is
// handed on to Debian's OpenCV through the shim cvshim.cpp (libcvshim.so beside the exe).
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV.CvEnum
{
    [Flags]
    public enum CALIB_CB_TYPE
    {
        ADAPTIVE_THRESH = 1,
        NORMALIZE_IMAGE = 2,
    }

    public enum CALIB_TYPE
    {
        DEFAULT = 0,
    }
}

namespace Emgu.CV.Structure
{
    public struct MCvPoint3D32f
    {
        public float x, y, z;

        public MCvPoint3D32f(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}

namespace Emgu.CV
{
    // double-precision values only, row after row
    public class Matrix<TDepth>
    {
        internal readonly double[] m_data;

        public Matrix(int rows, int cols)
        {
            Rows = rows;
            Cols = cols;
            m_data = new double[rows * cols];
        }

        public int Rows { get; }
        public int Cols { get; }
        /// <summary>
        /// The indexer here only reads, unlike Emgu CV's Matrix, whose indexer can also set an
        /// element.
        /// </summary>
        public double this[int row, int col] { get { return m_data[row * Cols + col]; } }
    }

    public class IntrinsicCameraParameters
    {
        public Matrix<double> IntrinsicMatrix = new Matrix<double>(3, 3);
        public Matrix<double> DistortionCoeffs = new Matrix<double>(5, 1);
    }

    // a view's pose: none of its members is called
    public class ExtrinsicCameraParameters
    {
    }

    public static class CameraCalibration
    {
        public static PointF[] FindChessboardCorners(Image<Gray, Byte> image, Size patternSize, CALIB_CB_TYPE flags)
        {
            PointF[] corners = new PointF[patternSize.Width * patternSize.Height];
            bool isFound = cvshim_find_corners(image.m_data, image.Width, image.Height, patternSize.Width,
                patternSize.Height, (int)flags, corners);
            return isFound ? corners : null;
        }

        public static void DrawChessboardCorners(Image<Gray, Byte> image, Size patternSize, PointF[] corners)
        {
            cvshim_draw_corners(image.m_data, image.Width, image.Height, patternSize.Width, patternSize.Height,
                corners, corners.Length, corners.Length == patternSize.Width * patternSize.Height);
        }

        public static double CalibrateCamera(MCvPoint3D32f[][] objectPoints, PointF[][] imagePoints, Size imageSize,
            IntrinsicCameraParameters intrinsicParam, CALIB_TYPE flags, out ExtrinsicCameraParameters[] extrinsicParams)
        {
            double error = cvshim_calibrate(imagePoints.Length, Array.ConvertAll(imagePoints, points => points.Length),
                objectPoints.SelectMany(points => points).ToArray(), imagePoints.SelectMany(points => points).ToArray(),
                imageSize.Width, imageSize.Height, (int)flags, intrinsicParam.IntrinsicMatrix.m_data,
                intrinsicParam.DistortionCoeffs.Rows, intrinsicParam.DistortionCoeffs.m_data);
            // Each view gets an empty object here, unlike Emgu CV, which fills in each view's
            // rotation and translation.
            extrinsicParams = Array.ConvertAll(imagePoints, points => new ExtrinsicCameraParameters());
            return error;
        }

        [DllImport("cvshim")]
        private static extern bool cvshim_find_corners(byte[] gray, int width, int height, int patternW, int patternH,
            int flags, PointF[] corners);

        [DllImport("cvshim")]
        private static extern void cvshim_draw_corners(byte[] gray, int width, int height, int patternW, int patternH,
            PointF[] corners, int count, bool isFound);

        [DllImport("cvshim")]
        private static extern double cvshim_calibrate(int views, int[] counts, MCvPoint3D32f[] objectPoints,
            PointF[] imagePoints, int width, int height, int flags, double[] cameraMatrix, int numDistortion,
            double[] distortion);
    }
}
