/*
 * Runs an interactive console tool that calibrates a camera from chessboard snapshots. Main prints
 * a banner and applies an optional -cf tag that sets the output XML path. It then loops over a
 * numbered menu, casts each choice to eOpCode and passes it to _process. All state lives in static
 * fields shared across menu actions: the chosen DirectShow device index, the board dimensions, the
 * grayscale snapshots taken in an Emgu viewer, and the corner images, intrinsic parameters and
 * reprojection error that calibration produces. Calibrating needs a pattern and at least one
 * snapshot in which the board is found. Showing and saving a result need a calibration that
 * reached CalibrateCamera.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml;
using DirectShowLib;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.UI;
using Emgu.CV.Structure;

namespace ARCS_CalibrationTool
{
    internal class Program
    {
        //--------------------------//
        // STATIC CONSTANT STRINGS  //
        //--------------------------//
        private static readonly string AUTHOR_STRING = "Jordan Reyes";
        private static readonly string EMAIL_STRING = "jreyes@mail.example";
        private static readonly string ORGANIZATION_STRING = "Imaging Lab, Northfield Institute";
        private static readonly string VERSION_STRING = "v0.1";
        private static readonly string TITLE_STRING = "ARCS CAMERA CALIBRATION TOOL";
        private static readonly string DATE_STRING = "28.01.2013";

        //----------------------------//
        // COMMAND LINE TAGS          //
        //----------------------------//
        private static readonly string TAG_CF = "-cf";

        //----------------------------//
        // STATIC MEMBERS             //
        //----------------------------//
        private static bool m_isPatternSet = false;
        /// <summary>
        /// Set by the -cf tag or by menu option 6. It only decides whether option 7 shows the path,
        /// because saving always writes to m_calibrationFile, which starts with a default name.
        /// </summary>
        private static bool m_isCalibrationFileSet = false;
        /// <summary>
        /// Set by the first calibration that reaches CalibrateCamera and never cleared. A later
        /// calibration that stops early therefore leaves the earlier result still shown and
        /// saveable.
        /// </summary>
        private static bool m_isCalibrated = false;

        /// <summary>
        /// Grayscale frames taken in the snapshot viewer. A frame's list index is the id shown to
        /// the user, so removing one shifts every later id down by one.
        /// </summary>
        private static List<Image<Gray, Byte>> m_snapshots = new List<Image<Gray, Byte>>();
        /// <summary>
        /// Copies of the snapshots in which the board was found, with their corners drawn. The list
        /// is rebuilt on each calibration that passes its input checks, so its ids count only those
        /// snapshots and can differ from snapshot ids.
        /// </summary>
        private static List<Image<Gray, Byte>> m_cornershots = new List<Image<Gray, Byte>>();

        private static String m_deviceString = "";
        /// <summary>
        /// Board size in centimetres and its cell counts. The cell spacing is size divided by cell
        /// count; for example, 24 cm over 8 cells gives 3 cm.
        /// </summary>
        private static Double m_patternWidth = 0.0;
        private static Double m_patternHeight = 0.0;
        private static int m_numPatternCellsX = 0;
        private static int m_numPatternCellsY = 0;
        /// <summary>
        /// A relative name, so the file is resolved against the current working directory when it
        /// is saved.
        /// </summary>
        private static String m_calibrationFile = "ARCS_CameraParameters.xml";
        /// <summary>
        /// The device's position in the DirectShow enumeration, passed unchanged to the Emgu
        /// Capture constructor.
        /// </summary>
        private static int m_selectedCameraIndex;
        private static string m_selectedCameraName;
        private static bool m_isCameraSelected = false;
        /// <summary>
        /// Filled in by CalibrateCamera and null until the first calibration, which is why showing
        /// and saving check m_isCalibrated first.
        /// </summary>
        private static IntrinsicCameraParameters m_intrinsicParameters = null;
        private static Double m_reprojectionError = 0.0;

        // frame viewer for taking snapshots
        private static ImageViewer m_snapshotViewer = null;
        /// <summary>
        /// Kept in fields because the static Idle and KeyDown handlers reach the viewer and capture
        /// only through them. Both are replaced on every Add Snapshot.
        /// </summary>
        private static Capture m_snapshotCapture = null;

        //----------------------------//
        // ENTRY POINT                //
        //----------------------------//
        private static void Main(string[] args)
        {
            _printHeader();
            // Arguments are applied before the menu starts, so a -cf path is already in place for
            // the first save.
            _parseArgs(args);
            _menuLoop();
        }

        //----------------------------//
        // PRIVATE METHODS            //
        //----------------------------//
        private static void _printHeader()
        {
            Console.WriteLine("************************************************************");
            Console.WriteLine("* " + TITLE_STRING + " " + VERSION_STRING);
            Console.WriteLine("* ");
            Console.WriteLine("*-----------------------------------------------------------");
            Console.WriteLine("* Date: " + DATE_STRING);
            Console.WriteLine("* Author: " + AUTHOR_STRING);
            Console.WriteLine("* E-Mail: " + EMAIL_STRING);
            Console.WriteLine("* Organization: " + ORGANIZATION_STRING);
            Console.WriteLine("*-----------------------------------------------------------");
            Console.WriteLine("************************************************************\n");
        }
        private static void _parseArgs(String [] args)
        {
            // Arguments come in tag/value pairs, so the index steps by two. For example, {"-cf",
            // "a.xml"} makes a single call with cmd "-cf" and param "a.xml".
            for (int a = 0; a < args.Length; a += 2)
            {
                String cmd = args[a];
                String param = "";
                if (a + 1 < args.Length)
                {
                    param = args[a + 1];
                }
                else
                {
                    // A trailing tag with no value ends parsing; the pairs before it have already
                    // been applied.
                    Console.Write("No input provided for command tag" + cmd);
                    break;
                }
                _processArg(cmd, param);
            }
        }
        private static void _menuLoop()
        {
            eOpCode opCode = eOpCode.NO_CODE;
            do
            {
                Console.WriteLine("------------------------------");
                Console.WriteLine("-          MAIN MENU         -");
                Console.WriteLine("------------------------------");
                Console.WriteLine("1. Set Camera");
                Console.WriteLine("2. List Cameras");
                Console.WriteLine("3. Show Camera\n");
                Console.WriteLine("4. Set Pattern");
                Console.WriteLine("5. Show Pattern\n");
                Console.WriteLine("6. Set Calibration File");
                Console.WriteLine("7. Show Calibration File\n");
                Console.WriteLine("8. Add Snapshot");
                Console.WriteLine("9. List Snapshots");
                Console.WriteLine("10. Show Snapshot");
                Console.WriteLine("11. Remove Snapshot\n");
                Console.WriteLine("12. Calibrate");
                Console.WriteLine("13. Show Calibration");
                Console.WriteLine("14. Save Calibration\n");
                Console.WriteLine("15. List Corner Images");
                Console.WriteLine("16. Show Corner Image\n");
                Console.WriteLine("17. Exit");
                Console.WriteLine("------------------------------\n");
                Console.Write("Please make a choice and press enter: ");
                try
                {
                    String choice = Console.ReadLine();
                    // A null line means standard input has ended, and it is treated as Exit so the
                    // loop stops. A non-numeric or overflowing line throws in Convert.ToInt32 and
                    // becomes NO_CODE, which just shows the menu again.
                    opCode = (choice == null) ? eOpCode.EXIT : (eOpCode)Convert.ToInt32(choice);
                }
                catch (Exception)
                {
                    Console.WriteLine("ERROR!: Invalid choice!");
                    opCode = eOpCode.NO_CODE;
                }

                // Numbers outside 0..17 cast without error but match no case, so they do nothing
                // and the menu repeats.
                _process(opCode);

            } while (opCode != eOpCode.EXIT);

        }
        /// <summary>
        /// Runs one menu action. Each action checks its inputs and prerequisites first and breaks
        /// out of its case with a message when they fail.
        /// </summary>
        private static void _process(eOpCode opCode)
        {
            switch (opCode)
            {
                case eOpCode.NO_CODE:
                    break;

                case eOpCode.SET_CAMERA:
                    {
                        Console.WriteLine("\nListing camera hardware...\n");
                        // The device list is enumerated afresh here, and the number typed in is
                        // checked against the count of this list.
                        List<KeyValuePair<int, String>> cameras = _queryCameraDevices();
                        foreach (KeyValuePair<int, String> device in cameras)
                        {
                            Console.WriteLine(device.Key + ". " + device.Value);
                        }
                        Console.Write("Please make a choice and press enter: ");
                        int cameraIndex = 0;
                        try
                        {
                            // Convert.ToInt32 returns 0 for a null line, so input that has ended
                            // picks device 0 when one exists.
                            cameraIndex = Convert.ToInt32(Console.ReadLine());
                        }
                        catch (Exception)
                        {
                            Console.WriteLine("ERROR!: Invalid choice!");
                            break;
                        }

                        if (cameraIndex < 0 || cameraIndex >= cameras.Count)
                        {
                            Console.WriteLine("ERROR!: Selected camera index not within range!");
                            break;
                        }
                        m_selectedCameraIndex = cameraIndex;
                        // The name is stored only so Show Camera can print it.
                        m_selectedCameraName = cameras[cameraIndex].Value;
                        m_isCameraSelected = true;
                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.LIST_CAMERAS:
                    {
                        Console.WriteLine("\nListing camera hardware...\n");
                        List<KeyValuePair<int, String>> cameras = _queryCameraDevices();
                        foreach (KeyValuePair<int, String> device in cameras)
                        {
                            Console.WriteLine(device.Key + ". " + device.Value);
                        }
                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.SHOW_CAMERA:
                    {
                        if (m_isCameraSelected == false)
                        {
                            Console.WriteLine("ERROR!: No camera device is set yet!");
                            break;
                        }
                        Console.WriteLine("\nDisplaying currently set camera...\n");
                        Console.WriteLine("Camera index: " + m_selectedCameraIndex);
                        Console.WriteLine("Device name: " + m_selectedCameraName);
                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.SET_PATTERN:
                    {
                        // Values are read into locals and copied to the fields only after all four
                        // parse. A bad entry at any step therefore leaves the previous pattern
                        // unchanged.
                        Double patternHeight = 0.0;
                        Double patternWidth  = 0.0;
                        int    numPatternCellsX = 0;
                        int    numPatternCellsY = 0;
                        Console.WriteLine("\nSetting pattern configuration...\n");

                        Console.Write("Enter pattern width (cm): ");
                        try
                        {
                            patternWidth  = Convert.ToDouble(Console.ReadLine());
                        }
                        catch (Exception)
                        {
                            Console.WriteLine("ERROR!: Invalid pattern width!");
                            break;
                        }

                        Console.Write("Enter pattern height (cm): ");
                        try
                        {
                            patternHeight = Convert.ToDouble(Console.ReadLine());
                        }
                        catch (Exception)
                        {
                            Console.WriteLine("ERROR!: Invalid pattern height!");
                            break;
                        }

                        Console.Write("Enter number of pattern cells in X direction: ");
                        try
                        {
                            numPatternCellsX = Convert.ToInt32(Console.ReadLine());
                        }
                        catch (Exception)
                        {
                            Console.WriteLine("ERROR!: Invalid pattern cell number for X direction!");
                            break;
                        }

                        Console.Write("Enter number of pattern cells in Y direction: ");
                        try
                        {
                            numPatternCellsY = Convert.ToInt32(Console.ReadLine());
                        }
                        catch (Exception)
                        {
                            Console.WriteLine("ERROR!: Invalid pattern cell number for Y direction!");
                            break;
                        }

                        m_patternWidth = patternWidth;
                        m_patternHeight = patternHeight;
                        m_numPatternCellsX = numPatternCellsX;
                        m_numPatternCellsY = numPatternCellsY;
                        m_isPatternSet = true;
                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.SHOW_PATTERN:
                    {
                        if (m_isPatternSet == false)
                        {
                            Console.WriteLine("\nERROR!: No pattern is set to display!");
                            break;
                        }
                        Console.WriteLine("\nDisplaying pattern configuration...\n");
                        Console.WriteLine("Pattern width (cm): "                 + m_patternWidth);
                        Console.WriteLine("Pattern height (cm): "                + m_patternHeight);
                        Console.WriteLine("# Pattern cells in X direction: " + m_numPatternCellsX);
                        Console.WriteLine("# Pattern cells in Y direction: " + m_numPatternCellsY);
                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.SET_CALIBRATION_FILE:
                    {
                        Console.WriteLine("\nSetting calibration file...\n");

                        Console.Write("Enter path for the calibration file (XML): ");
                        // The path is not checked here; a bad path shows up only as an error when
                        // saving.
                        m_calibrationFile = Console.ReadLine();
                        m_isCalibrationFileSet = true;

                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.SHOW_CALIBRATION_FILE:
                    {
                        if (m_isCalibrationFileSet == false)
                        {
                            Console.WriteLine("\nERROR!: No calibration file is set to display!");
                            break;
                        }
                        Console.WriteLine("\nDisplaying calibration file...\n");
                        Console.WriteLine("\nCalibration file: " + m_calibrationFile);
                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.ADD_SNAPSHOT:
                    {
                        if (m_isCameraSelected == false)
                        {
                            Console.WriteLine("ERROR!: Cannot take a snapshot, camera device not set!");
                            break;
                        }

                        Console.WriteLine("\nCreating Snapshot Viewer...\n");
                        Console.WriteLine("Press enter to take a snapshot");

                        // create the viewer and associated resource to capture a frame
                        m_snapshotViewer = new ImageViewer();
                        m_snapshotCapture = new Capture(m_selectedCameraIndex);

                        // Pressing Enter in the viewer keeps the frame it is showing. The Idle
                        // handler replaces that frame whenever the message loop has nothing else
                        // to do, which gives a live preview.
                        m_snapshotViewer.KeyDown += new System.Windows.Forms.KeyEventHandler(snapshotTakeEvent);
                        System.Windows.Forms.Application.Idle += new EventHandler(snapshotVideoStreamEvent);

                        // show the viewer
                        m_snapshotViewer.ShowDialog();
                        // ShowDialog blocks until the viewer is closed. Only then is the Idle
                        // handler removed and the camera released. Removing it with a new delegate
                        // works because delegates for the same static method compare equal.
                        System.Windows.Forms.Application.Idle -= new EventHandler(snapshotVideoStreamEvent);
                        m_snapshotCapture.Dispose();

                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.LIST_SNAPSHOTS:
                    _listImages(m_snapshots, "Snapshot");
                    break;

                case eOpCode.SHOW_SNAPSHOT:
                    _showImage(m_snapshots, "Snapshot");
                    break;

                case eOpCode.REMOVE_SNAPSHOT:
                    {
                        // _readImageId has already printed the reason when it returns -1.
                        int snapshotId = _readImageId(m_snapshots, "Snapshot");
                        if (snapshotId < 0)
                        {
                            break;
                        }
                        m_snapshots.RemoveAt(snapshotId);
                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.CALIBRATE:
                    {
                        if (m_isPatternSet == false || m_snapshots.Count == 0)
                        {
                            Console.WriteLine("ERROR!: Cannot calibrate, pattern or snapshots not set!");
                            break;
                        }
                        // Four cells each way gives a grid of at least 3 by 3 inner corners.
                        if (m_numPatternCellsX < 4 || m_numPatternCellsY < 4)
                        {
                            Console.WriteLine("ERROR!: Cannot calibrate, pattern needs at least 4 cells in each direction!");
                            break;
                        }
                        Console.WriteLine("\nCalibrating camera...\n");

                        // the inner corners of the board, and their places on it (cm, z = 0)
                        Size patternSize = new Size(m_numPatternCellsX - 1, m_numPatternCellsY - 1);
                        // Board points run row by row, with X changing fastest. For example, 8x6
                        // cells on a 24 x 18 cm board give 7x5 = 35 points spaced 3 cm apart.
                        // Point 9 sits at column 9 % 7 = 2 and row 9 / 7 = 1, which places it at
                        // (6, 3, 0).
                        MCvPoint3D32f[] boardPoints = new MCvPoint3D32f[patternSize.Width * patternSize.Height];
                        for (int p = 0; p < boardPoints.Length; ++p)
                        {
                            // p / patternSize.Width is an integer division, so it gives the row
                            // index before any scaling is applied.
                            boardPoints[p] = new MCvPoint3D32f((float)(p % patternSize.Width * m_patternWidth / m_numPatternCellsX),
                                                               (float)(p / patternSize.Width * m_patternHeight / m_numPatternCellsY), 0.0f);
                        }

                        // The same boardPoints array is added once per usable snapshot, so
                        // objectPoints and imagePoints keep equal length and pair up by position.
                        List<MCvPoint3D32f[]> objectPoints = new List<MCvPoint3D32f[]>();
                        List<PointF[]> imagePoints = new List<PointF[]>();
                        // Corner images from a previous run are dropped before any snapshot is
                        // searched.
                        m_cornershots.Clear();
                        for (int s = 0; s < m_snapshots.Count; ++s)
                        {
                            // The flags make the search binarise with an adaptive threshold and
                            // normalise the image first. A null result is treated as the board not
                            // being found, and that snapshot is skipped.
                            PointF[] corners = CameraCalibration.FindChessboardCorners(m_snapshots[s], patternSize,
                                CALIB_CB_TYPE.ADAPTIVE_THRESH | CALIB_CB_TYPE.NORMALIZE_IMAGE);
                            if (corners == null)
                            {
                                Console.WriteLine("Pattern not found in snapshot with id: " + s + ", skipped.");
                                continue;
                            }
                            // Corners are drawn on a copy, so the stored snapshot stays unmarked
                            // for later calibrations.
                            Image<Gray, Byte> cornershot = m_snapshots[s].Copy();
                            CameraCalibration.DrawChessboardCorners(cornershot, patternSize, corners);
                            m_cornershots.Add(cornershot);
                            objectPoints.Add(boardPoints);
                            imagePoints.Add(corners);
                        }
                        // With no usable view, CalibrateCamera is never called. The corner list is
                        // now empty, and any earlier intrinsics and error stay as they were.
                        if (imagePoints.Count == 0)
                        {
                            Console.WriteLine("ERROR!: Pattern not found in any snapshot, camera not calibrated!");
                            break;
                        }

                        ExtrinsicCameraParameters[] extrinsicParameters;
                        // A new parameter object replaces any earlier one and is filled in by
                        // CalibrateCamera. The image size is taken from snapshot 0. The returned
                        // value is the reprojection error, in pixels, between the detected corners
                        // and the board points projected through the result. The per-view
                        // extrinsics are not kept.
                        m_intrinsicParameters = new IntrinsicCameraParameters();
                        m_reprojectionError = CameraCalibration.CalibrateCamera(objectPoints.ToArray(), imagePoints.ToArray(),
                            new Size(m_snapshots[0].Width, m_snapshots[0].Height), m_intrinsicParameters, CALIB_TYPE.DEFAULT,
                            out extrinsicParameters);
                        m_isCalibrated = true;
                        Console.WriteLine("Reprojection error: " + m_reprojectionError);
                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.SHOW_CALIBRATION:
                    {
                        if (m_isCalibrated == false)
                        {
                            Console.WriteLine("ERROR!: No calibration to display, camera not calibrated!");
                            break;
                        }
                        Console.WriteLine("\nDisplaying calibration...\n");
                        // The camera matrix is printed one row per line; the distortion
                        // coefficients go on a single line.
                        Console.WriteLine("Camera matrix:\n" + _matrixString(m_intrinsicParameters.IntrinsicMatrix, "\n"));
                        Console.WriteLine("Distortion coefficients: " + _matrixString(m_intrinsicParameters.DistortionCoeffs, " "));
                        Console.WriteLine("Reprojection error: " + m_reprojectionError);
                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.SAVE_CALIBRATION:
                    {
                        if (m_isCalibrated == false)
                        {
                            Console.WriteLine("ERROR!: No calibration to save, camera not calibrated!");
                            break;
                        }
                        Console.WriteLine("\nSaving calibration...\n");
                        try
                        {
                            // XmlWriter.Create replaces any existing file at this path. The using
                            // block flushes and closes the file before success is reported.
                            using (XmlWriter writer = XmlWriter.Create(m_calibrationFile, new XmlWriterSettings { Indent = true }))
                            {
                                writer.WriteStartElement("CameraParameters");
                                // Rows are joined with spaces here, so the 3x3 camera matrix
                                // becomes nine numbers in row-major order. XmlConvert formats
                                // numbers independently of the system culture.
                                writer.WriteElementString("CameraMatrix", _matrixString(m_intrinsicParameters.IntrinsicMatrix, " "));
                                writer.WriteElementString("DistortionCoeffs", _matrixString(m_intrinsicParameters.DistortionCoeffs, " "));
                                writer.WriteElementString("ReprojectionError", XmlConvert.ToString(m_reprojectionError));
                                writer.WriteEndElement();
                            }
                        }
                        catch (Exception e)
                        {
                            // Any path or I/O error is reported, and the success lines below are
                            // skipped.
                            Console.WriteLine("ERROR!: Cannot save calibration, " + e.Message);
                            break;
                        }
                        Console.WriteLine("Calibration saved to: " + System.IO.Path.GetFullPath(m_calibrationFile));
                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.LIST_CORNER_IMAGES:
                    // These ids count only the snapshots in which the last calibration found the
                    // board.
                    _listImages(m_cornershots, "Corner image");
                    break;

                case eOpCode.SHOW_CORNER_IMAGE:
                    _showImage(m_cornershots, "Corner image");
                    break;

                case eOpCode.EXIT:
                    break;
            }
        }
        private static void _processArg(String cmd, String param)
        {
            // Tags are matched case-insensitively, so "-CF" works too. A repeated -cf keeps the
            // last path given.
            String cmdLower = cmd.ToLower();
            if (cmdLower.Equals(TAG_CF))
            {
                m_calibrationFile = param;
                m_isCalibrationFileSet = true;
            }
            else
            {
                Console.WriteLine("Command line argument with command tag "+ cmd + " is undefined. This argument is skipped.");
            }
        }
        private static List<KeyValuePair<int,String>> _queryCameraDevices()
        {
            List<KeyValuePair<int, String>> cameras = new List<KeyValuePair<int, String>>();
            // Each video input device gets its position in this enumeration as its index. Set
            // Camera stores that number and Add Snapshot passes it to Capture.
            DsDevice[] videoInputDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

            int index = 0;
            foreach (DsDevice device in videoInputDevices)
            {
                cameras.Add(new KeyValuePair<int, String>(index, device.Name));
                ++index;
            }
            return cameras;
        }
        private static void _listImages(List<Image<Gray, Byte>> images, String name)
        {
            // Ids are list positions, the same numbers _readImageId accepts.
            for (int id = 0; id < images.Count; ++id)
            {
                Console.WriteLine(name + " with id: " + id + " size: " + images[id].Width + "x" + images[id].Height);
            }
            Console.WriteLine("\nDone.\n");
        }
        private static void _showImage(List<Image<Gray, Byte>> images, String name)
        {
            // Reading the id and checking its range are left to _readImageId, which returns -1
            // after printing an error.
            int id = _readImageId(images, name);
            if (id >= 0)
            {
                ImageViewer.Show(images[id], name + " " + id);
                Console.WriteLine("\nDone.\n");
            }
        }
        // asks for the id of one of the images; on an invalid or out-of-range id, says so and returns -1
        private static int _readImageId(List<Image<Gray, Byte>> images, String name)
        {
            Console.Write("Enter " + name.ToLower() + " id: ");
            int id = 0;
            try
            {
                id = Convert.ToInt32(Console.ReadLine());
            }
            catch (Exception)
            {
                Console.WriteLine("ERROR!: Invalid id!");
                return -1;
            }

            // Valid ids are 0 to Count - 1, so an empty list rejects every id.
            if (id < 0 || id >= images.Count)
            {
                Console.WriteLine("ERROR!: Selected " + name.ToLower() + " id not within range!");
                return -1;
            }
            return id;
        }
        // the values of a matrix, separated by spaces, and its rows by the given text
        private static String _matrixString(Matrix<double> matrix, String rowSeparator)
        {
            // Each row string starts as null and is built by appending. Concatenating with a null
            // string acts like concatenating with an empty one, so the first value gets no leading
            // space.
            String[] rows = new String[matrix.Rows];
            for (int row = 0; row < matrix.Rows; ++row)
            {
                for (int col = 0; col < matrix.Cols; ++col)
                {
                    // For example, rows [1, 0, 2] and [0, 1, 3] give "1 0 2" and "0 1 3". With
                    // "\n" as the separator these print as two lines; with " " they become one
                    // line of six numbers.
                    rows[row] += (col == 0 ? "" : " ") + XmlConvert.ToString(matrix[row, col]);
                }
            }
            return String.Join(rowSeparator, rows);
        }
        /// <summary>
        /// Runs whenever the open viewer's WinForms message loop goes idle, so the viewer shows the
        /// newest frame from the capture.
        /// </summary>
        private static void snapshotVideoStreamEvent(object sender, EventArgs e)
        {
            // call QueryFrame on the capture and connect to the viewer
            m_snapshotViewer.Image = m_snapshotCapture.QueryFrame();
        }
        private static void snapshotTakeEvent(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Only the Enter key acts. It keeps the frame currently displayed rather than grabbing
            // a new one, converted to grayscale, the form that corner detection and the image
            // listings use.
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                Image<Bgr, Byte> viewedImage = (Image<Bgr, Byte>)m_snapshotViewer.Image;
                Image<Gray, Byte> snapshot = viewedImage.Convert<Gray, Byte>();
                // The id printed is Count before the Add, which is the index the new snapshot will
                // have.
                Console.WriteLine("Added snapshot with id: " + m_snapshots.Count + " size: " + snapshot.Width + "x" + snapshot.Height);
                m_snapshots.Add(snapshot);
            }
        }
    }
}
