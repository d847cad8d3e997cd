using System;
using System.Collections.Generic;
using System.Text;
using DirectShowLib;
using Emgu.CV;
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
        private static bool m_isCalibrationFileSet = false;
        private static bool m_isCalibrated = false;

        private static List<Image<Gray, Byte>> m_snapshots = new List<Image<Gray, Byte>>();
        private static List<Image<Gray, Byte>> m_cornershots = new List<Image<Gray, Byte>>();

        private static String m_deviceString = "";
        private static Double m_patternWidth = 0.0;
        private static Double m_patternHeight = 0.0;
        private static int m_numPatternCellsX = 0;
        private static int m_numPatternCellsY = 0;
        private static String m_calibrationFile = "ARCS_CameraParameters.xml";
        private static int m_selectedCameraIndex;
        private static string m_selectedCameraName;
        private static bool m_isCameraSelected = false;

        // frame viewer for taking snapshots
        private static ImageViewer m_snapshotViewer = null;
        private static Capture m_snapshotCapture = null;

        //----------------------------//
        // ENTRY POINT                //
        //----------------------------//
        private static void Main(string[] args)
        {
            _printHeader();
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
                    opCode = (eOpCode)Convert.ToInt32(Console.ReadLine());
                }
                catch (Exception)
                {
                    Console.WriteLine("ERROR!: Invalid choice!");
                    opCode = eOpCode.NO_CODE;
                }

                _process(opCode);

            } while (opCode != eOpCode.EXIT);

        }
        private static void _process(eOpCode opCode)
        {
            switch (opCode)
            {
                case eOpCode.NO_CODE:
                    break;

                case eOpCode.SET_CAMERA:
                    {
                        Console.WriteLine("\nListing camera hardware...\n");
                        List<KeyValuePair<int, String>> cameras = _queryCameraDevices();
                        foreach (KeyValuePair<int, String> device in cameras)
                        {
                            Console.WriteLine(device.Key + ". " + device.Value);
                        }
                        Console.Write("Please make a choice and press enter: ");
                        int cameraIndex = 0;
                        try
                        {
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

                        m_snapshotViewer.KeyDown += new System.Windows.Forms.KeyEventHandler(snapshotTakeEvent);
                        System.Windows.Forms.Application.Idle += new EventHandler(snapshotVideoStreamEvent);

                        // show the viewer
                        m_snapshotViewer.ShowDialog();

                        Console.WriteLine("\nDone.\n");
                    }
                    break;

                case eOpCode.LIST_SNAPSHOTS:
                    break;

                case eOpCode.SHOW_SNAPSHOT:
                    break;

                case eOpCode.REMOVE_SNAPSHOT:
                    break;

                case eOpCode.CALIBRATE:
                    break;

                case eOpCode.SHOW_CALIBRATION:
                    break;

                case eOpCode.SAVE_CALIBRATION:
                    break;

                case eOpCode.LIST_CORNER_IMAGES:
                    break;

                case eOpCode.SHOW_CORNER_IMAGE:
                    break;

                case eOpCode.EXIT:
                    break;
            }
        }
        private static void _processArg(String cmd, String param)
        {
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
            DsDevice[] videoInputDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

            int index = 0;
            foreach (DsDevice device in videoInputDevices)
            {
                cameras.Add(new KeyValuePair<int, String>(index, device.Name));
                ++index;
            }
            return cameras;
        }
        private static void snapshotVideoStreamEvent(object sender, EventArgs e)
        {
            // call QueryFrame on the capture and connect to the viewer
            m_snapshotViewer.Image = m_snapshotCapture.QueryFrame();
        }
        private static void snapshotTakeEvent(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                Image<Bgr, Byte> viewedImage = (Image<Bgr, Byte>)m_snapshotViewer.Image;
                Image<Gray, Byte> snapshot = viewedImage.Convert<Gray, Byte>();
                Console.WriteLine("Added snapshot with id: " + m_snapshots.Count + " size: " + snapshot.Width + "x" + snapshot.Height);
                m_snapshots.Add(snapshot);
            }
        }
    }
}
