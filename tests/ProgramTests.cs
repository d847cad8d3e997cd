/*
 * Drives the built calibration tool end to end through its text menu. Each test hands Run a string
 * of menu choices, and Run starts the program under mono, answers every viewer window it expects
 * through xdotool and wmctrl on the display, and returns all the program printed. The tests then
 * look for the program's messages in that text, and one reads the saved XML calibration back.
 * Cameras are the stub's folders of image files: the cameras folder beside the program, or a root
 * given through STUB_CAMERAS. Tests run one at a time, since Run finds viewers by title among all
 * visible windows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARCS_CalibrationTool.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Goes four levels up from the test output folder, then into the program's build folder of
        /// the same configuration: for a base of /r/tests/bin/Debug/net8.0/ the parent folder name
        /// is Debug and the path becomes
        /// /r/src/source/ARCS_CalibrationTool/bin/Debug/net48/ARCS_CalibrationTool.exe.
        /// </summary>
        private static readonly string Exe = Path.Combine(AppContext.BaseDirectory, "../../../../src/source/ARCS_CalibrationTool/bin",
            new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net48/ARCS_CalibrationTool.exe");

        // Runs the built program under mono with the menu input typed, then the exit choice (none: the input ends);
        // answers each of the given number of viewer windows with Return and closes it, and notes its title in the output as "[viewer] TITLE".
        private static string Run(string input, int windows = 0, string cameras = null, string args = "", string exit = "17")
        {
            // The exe path is quoted so spaces in it survive, while args is appended as typed, so
            // a test passes options such as -cf given.xml through it.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Exe + "\" " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            if (cameras != null)
            {
                // Points the camera stub at another root of camera folders instead of the cameras
                // folder beside the program.
                start.Environment["STUB_CAMERAS"] = cameras;
            }
            Process program = Process.Start(start);
            StringBuilder output = new StringBuilder();
            // Output lines arrive on another thread while the window loop below also appends,
            // hence the lock on the builder.
            program.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            program.BeginOutputReadLine();
            // All input is written at once and standard input is then closed, so the program reads
            // end of input after the exit choice; with exit set to an empty string, Run("2", exit:
            // "") writes just 2 and an empty line.
            program.StandardInput.Write(input + "\n" + exit + "\n");
            program.StandardInput.Close();
            try
            {
                List<string> answered = new List<string>();
                for (int w = 0; w < windows; ++w)
                {
                    string window = null;
                    // Polls about every tenth of a second, for up to 60 seconds, for a visible
                    // window whose title holds Viewer, Snapshot or Corner and whose id is not yet
                    // answered; xdotool prints one id per line, and the stub viewer's default
                    // title Image Viewer matches.
                    Assert.True(SpinWait.SpinUntil(() => (window = Shell("sleep 0.1; xdotool search --onlyvisible --name 'Viewer|Snapshot|Corner'")
                        .Split('\n').Except(answered).FirstOrDefault(id => id != "")) != null, 60000), "no viewer opened");
                    answered.Add(window);
                    // Only getwindowname prints anything, so the result is the title; the window
                    // is then activated, sent Return and closed by its id.
                    string title = Shell("xdotool getwindowname " + window + " windowactivate --sync " + window + " key Return; wmctrl -i -c " + window);
                    lock (output) output.AppendLine("[viewer] " + title);
                }
                // Waits only once every expected window has been answered; a program still waiting
                // on a window would time out here.
                Assert.True(program.WaitForExit(60000), "the program did not exit");
            }
            finally
            {
                // Runs even when an assertion above throws, so a stuck program does not outlive
                // the test.
                program.Kill();
            }
            // Waiting without a timeout also lets the asynchronous output reader finish, so the
            // returned text is complete.
            program.WaitForExit();
            Assert.Equal(0, program.ExitCode);
            return output.ToString();
        }

        private static string Shell(string command)
        {
            // The command goes to sh -c as one argument, so it needs no further quoting; its error
            // output is discarded so only standard output comes back.
            Process shell = Process.Start(new ProcessStartInfo("sh", new[] { "-c", command + " 2>/dev/null" }) { RedirectStandardOutput = true });
            string output = shell.StandardOutput.ReadToEnd().Trim();
            shell.WaitForExit();
            return output;
        }

        [Fact]
        public void SetCamera_OutOfRangeIndexSetsNothing_ShowCameraShowsTheSetOne()
        {
            // Index 7 is rejected, so showing the camera still finds none set; after index 0 it
            // shows the first camera folder, board-cam.
            string output = Run("1\n7\n3\n1\n0\n3");
            Assert.Contains("ERROR!: Selected camera index not within range!", output);
            Assert.Contains("ERROR!: No camera device is set yet!", output);
            Assert.Contains("Camera index: 0\nDevice name: board-cam", output);
        }

        [Fact]
        public void ListCameras_ListsTheCameraFolders_EndOfInputExits()
        {
            // The exit choice is left out, so only the end of input can end the program, and Run
            // still requires exit code 0.
            Assert.Contains("0. board-cam", Run("2", exit: ""));
        }

        [Fact]
        public void SetPattern_RejectsWidthThatIsNotANumber_ShowPatternShowsTheSetOne()
        {
            // The width wide is refused before any pattern is set, so 5 reports none; the second
            // try sets 22.5 by 15 cm with 9 by 6 cells.
            string output = Run("4\nwide\n5\n4\n22.5\n15\n9\n6\n5");
            Assert.Contains("ERROR!: Invalid pattern width!", output);
            Assert.Contains("ERROR!: No pattern is set to display!", output);
            Assert.Contains("Pattern width (cm): 22.5\nPattern height (cm): 15\n# Pattern cells in X direction: 9\n"
                + "# Pattern cells in Y direction: 6", output);
        }

        [Fact]
        public void SetCalibrationFile_ShownByShowCalibrationFile()
        {
            // Choice 7 comes once before and once after 6 sets mine.xml.
            string output = Run("7\n6\nmine.xml\n7");
            Assert.Contains("ERROR!: No calibration file is set to display!", output);
            Assert.Contains("Calibration file: mine.xml", output);
        }

        [Fact]
        public void CalibrationFileOption_ShownByShowCalibrationFile()
        {
            // The -cf option sets the file with no menu input.
            Assert.Contains("Calibration file: given.xml", Run("7", args: "-cf given.xml"));
        }

        [Fact]
        public void AddSnapshot_NeedsCamera_TakesFramesFromTheViewer()
        {
            // The first 8 comes before a camera is set and opens no window, so only the two
            // snapshots after choosing camera 0 need answering.
            string output = Run("8\n1\n0\n8\n8", windows: 2);
            Assert.Contains("ERROR!: Cannot take a snapshot, camera device not set!", output);
            Assert.Contains("Added snapshot with id: 0 size: 640x480", output);
            Assert.Contains("Added snapshot with id: 1 size: 640x480", output);
        }

        [Fact]
        public void Calibrate_NeedsPattern_FindsTheRenderingCameraInTheSixFrames_ShowsAndSavesIt()
        {
            string file = Path.GetTempFileName();
            // Display and save fail before any calibration, then calibrate fails with no pattern
            // and again with a 3 by 6 pattern below the 4-cell minimum; the -cf path lies inside a
            // temp file, which is no folder, so the first save after calibrating fails until 6
            // sets the temp file itself. The six windows are the six snapshots.
            string output = Run("13\n14\n1\n0\n8\n8\n8\n8\n8\n8\n12\n4\n7.5\n5\n3\n6\n12\n4\n22.5\n15\n9\n6\n9\n12\n13\n14\n6\n" + file
                + "\n14\n15", 6, args: "-cf " + Path.Combine(file, "in-a-file.xml"));
            Assert.Contains("ERROR!: No calibration to display, camera not calibrated!", output);
            Assert.Contains("ERROR!: No calibration to save, camera not calibrated!", output);
            Assert.Contains("ERROR!: Cannot calibrate, pattern or snapshots not set!", output);
            Assert.Contains("ERROR!: Cannot calibrate, pattern needs at least 4 cells in each direction!", output);
            Assert.Contains("ERROR!: Cannot save calibration, ", output);
            Assert.Contains("Snapshot with id: 5 size: 640x480", output);
            Assert.Contains("Corner image with id: 5 size: 640x480", output);
            // The printed matrix must show the saved values' first two rows in the same text form.
            string[] values = XDocument.Load(file).Root.Element("CameraMatrix").Value.Split(' ');
            Assert.Contains("Camera matrix:\n" + string.Join(" ", values[0..3]) + "\n" + string.Join(" ", values[3..6]) + "\n", output);
            double[] matrix = values.Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToArray();
            // Elements 0 and 4 are the focal lengths in pixels, expected within 16 of 800;
            // elements 2 and 5 are the principal point, within 10 of the centre 320, 240 of the
            // 640x480 frames.
            Assert.InRange(matrix[0], 784, 816);
            Assert.InRange(matrix[4], 784, 816);
            Assert.InRange(matrix[2], 310, 330);
            Assert.InRange(matrix[5], 230, 250);
        }

        [Fact]
        public void ShowSnapshotAndCornerImage_OpenTheChosenImage_RejectBadIds()
        {
            // Four windows: the two snapshots, snapshot 1 chosen after the id first is refused,
            // and corner image 0 chosen after id 2 is refused.
            string output = Run("1\n0\n8\n8\n10\nfirst\n10\n1\n4\n22.5\n15\n9\n6\n12\n16\n2\n16\n0", 4);
            Assert.Contains("ERROR!: Invalid id!", output);
            Assert.Contains("ERROR!: Selected corner image id not within range!", output);
            Assert.Contains("[viewer] Snapshot 1", output);
            Assert.Contains("[viewer] Corner image 0", output);
        }

        [Fact]
        public void RemoveSnapshot_ShiftsTheIds_CalibrateSkipsSnapshotWithoutTheBoard()
        {
            // camera "mixed" plays a board view, a blank image, another board view
            string cameras = Directory.CreateTempSubdirectory().FullName, mixed = Path.Combine(cameras, "mixed");
            string boardCam = Path.Combine(Path.GetDirectoryName(Exe), "cameras/board-cam");
            Directory.CreateDirectory(mixed);
            File.Copy(Path.Combine(boardCam, "view0.png"), Path.Combine(mixed, "a.png"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "../../../data/blank.png"), Path.Combine(mixed, "b.png"));
            File.Copy(Path.Combine(boardCam, "view1.png"), Path.Combine(mixed, "c.png"));
            // With one camera folder, index 0 is mixed, and the stub cycles its sorted files, so
            // the four snapshots are expected to be a, b, c and a. Id 4 is out of range; removing
            // id 0 leaves the blank image as id 0 and ids 0 to 2 in all, so calibration skips id 0
            // and makes corner images 0 and 1.
            string output = Run("4\n22.5\n15\n9\n6\n1\n0\n8\n8\n8\n8\n11\n4\n11\n0\n9\n12\n15", 4, cameras);
            Assert.Contains("ERROR!: Selected snapshot id not within range!", output);
            Assert.Contains("Snapshot with id: 2 size", output);
            Assert.DoesNotContain("Snapshot with id: 3 size", output);
            Assert.Contains("Pattern not found in snapshot with id: 0, skipped.", output);
            Assert.Contains("Corner image with id: 1 size", output);
            Assert.DoesNotContain("Corner image with id: 2 size", output);
        }

        [Fact]
        public void Exit_EndsTheMenu()
        {
            // Choice 17 comes first, so the camera listing that the following 2 would print never
            // appears.
            Assert.DoesNotContain("Listing camera hardware", Run("17\n2"));
        }
    }
}
