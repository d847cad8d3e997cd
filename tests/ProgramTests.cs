using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ARCS_CalibrationTool.Tests
{
    public class ProgramTests
    {
        private const string VIEWERS = "'Image Viewer|Snapshot|Corner'";
        private static readonly string Exe = Path.Combine(AppContext.BaseDirectory, "../../../../src/source/ARCS_CalibrationTool/bin",
            new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net48/ARCS_CalibrationTool.exe");

        // Runs the built program under mono as a user would: the menu input typed, then 17 (exit); each of the
        // given number of viewer windows answered with Return and closed, under the X display of DISPLAY.
        internal static string Run(string input, int windows = 0, string cameras = null, string args = "")
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Exe + "\" " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            if (cameras != null)
            {
                start.Environment["STUB_CAMERAS"] = cameras;
            }
            Process program = Process.Start(start);
            StringBuilder output = new StringBuilder();
            program.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            program.BeginOutputReadLine();
            program.StandardInput.Write(input + "\n17\n");
            program.StandardInput.Close();
            for (int w = 0; w < windows; ++w)
            {
                string window = Shell("timeout 60 xdotool search --sync --onlyvisible --name " + VIEWERS);
                Assert.NotEqual("", window);
                Shell("xdotool windowactivate --sync " + window + " key Return; wmctrl -i -c " + window);
                while (Shell("xdotool search --onlyvisible --name " + VIEWERS).Contains(window))
                {
                    Thread.Sleep(100);
                }
            }
            Assert.True(program.WaitForExit(60000), "the program did not exit");
            program.WaitForExit();
            Assert.Equal(0, program.ExitCode);
            return output.ToString();
        }

        private static string Shell(string command)
        {
            Process shell = Process.Start(new ProcessStartInfo("sh", new[] { "-c", command }) { RedirectStandardOutput = true });
            string output = shell.StandardOutput.ReadToEnd().Trim();
            shell.WaitForExit();
            return output;
        }

        [Fact]
        public void SetCamera_OutOfRangeIndexSetsNothing_ShowCameraShowsTheSetOne()
        {
            string output = Run("1\n7\n3\n1\n0\n3");
            Assert.Contains("ERROR!: Selected camera index not within range!", output);
            Assert.Contains("ERROR!: No camera device is set yet!", output);
            Assert.Contains("Camera index: 0\nDevice name: board-cam", output);
        }

        [Fact]
        public void ListCameras_ListsTheCameraFolders()
        {
            Assert.Contains("0. board-cam", Run("2"));
        }

        [Fact]
        public void SetPattern_RejectsWidthThatIsNotANumber_ShowPatternShowsTheSetOne()
        {
            string output = Run("4\nwide\n5\n4\n22.5\n15\n9\n6\n5");
            Assert.Contains("ERROR!: Invalid pattern width!", output);
            Assert.Contains("ERROR!: No pattern is set to display!", output);
            Assert.Contains("Pattern width (cm): 22.5\nPattern height (cm): 15\n# Pattern cells in X direction: 9\n"
                + "# Pattern cells in Y direction: 6", output);
        }

        [Fact]
        public void SetCalibrationFile_ShownByShowCalibrationFile()
        {
            string output = Run("7\n6\nmine.xml\n7");
            Assert.Contains("ERROR!: No calibration file is set to display!", output);
            Assert.Contains("Calibration file: mine.xml", output);
        }

        [Fact]
        public void CalibrationFileOption_ShownByShowCalibrationFile()
        {
            Assert.Contains("Calibration file: given.xml", Run("7", args: "-cf given.xml"));
        }

        [Fact]
        public void AddSnapshot_NeedsCamera_TakesFramesFromTheViewer()
        {
            string output = Run("8\n1\n0\n8\n8", windows: 2);
            Assert.Contains("ERROR!: Cannot take a snapshot, camera device not set!", output);
            Assert.Contains("Added snapshot with id: 0 size: 640x480", output);
            Assert.Contains("Added snapshot with id: 1 size: 640x480", output);
        }

        [Fact]
        public void Exit_EndsTheMenu()
        {
            Assert.DoesNotContain("Listing camera hardware", Run("17\n2"));
        }
    }
}
