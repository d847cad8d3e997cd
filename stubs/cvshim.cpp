// Shim for the stand-in of Emgu CV's CameraCalibration (CameraCalibration.cs): plain C functions that hand
// chessboard detection, drawing and camera calibration on to Debian's OpenCV (libopencv-calib3d-dev).
#include <opencv2/calib3d.hpp>
#include <cstring>

extern "C"
{
    // when the inner corners (patternW x patternH) are found in the gray image, writes their x, y and returns 1
    int cvshim_find_corners(unsigned char* gray, int width, int height, int patternW, int patternH, int flags,
                            float* corners)
    {
        std::vector<cv::Point2f> found;
        bool isFound = cv::findChessboardCorners(cv::Mat(height, width, CV_8UC1, gray),
                                                 cv::Size(patternW, patternH), found, flags);
        if (isFound)
        {
            std::memcpy(corners, found.data(), found.size() * sizeof(cv::Point2f));
        }
        return isFound;
    }

    void cvshim_draw_corners(unsigned char* gray, int width, int height, int patternW, int patternH,
                             float* corners, int count, int isFound)
    {
        cv::drawChessboardCorners(cv::Mat(height, width, CV_8UC1, gray), cv::Size(patternW, patternH),
                                  cv::Mat(count, 1, CV_32FC2, corners), isFound);
    }

    // calibrates from counts[v] board points (x, y, z) and image points (x, y) of each view v; writes the camera
    // matrix and the distortion coefficients, and returns the reprojection error
    double cvshim_calibrate(int views, const int* counts, float* objectPoints, float* imagePoints, int width,
                            int height, int flags, double* cameraMatrix, int numDistortion, double* distortion)
    {
        std::vector<cv::Mat> objects, images, rvecs, tvecs;
        for (int v = 0; v < views; objectPoints += 3 * counts[v], imagePoints += 2 * counts[v], ++v)
        {
            objects.push_back(cv::Mat(counts[v], 1, CV_32FC3, objectPoints));
            images.push_back(cv::Mat(counts[v], 1, CV_32FC2, imagePoints));
        }
        cv::Mat K(3, 3, CV_64F, cameraMatrix), D(numDistortion, 1, CV_64F, distortion);
        return cv::calibrateCamera(objects, images, cv::Size(width, height), K, D, rvecs, tvecs, flags);
    }
}
