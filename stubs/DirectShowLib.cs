// Stand-in for DirectShowLib's list of video input devices: the stand-in cameras' folders (see README).
using System;
using System.IO;

namespace DirectShowLib
{
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    public class DsDevice
    {
        public string Name { get; private set; }

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            string[] folders = category == FilterCategory.VideoInputDevice ? CameraFolders() : new string[0];
            // Device names here are the folder names, not the system's names for the video
            // devices.
            return Array.ConvertAll(folders, folder => new DsDevice { Name = Path.GetFileName(folder) });
        }

        internal static string[] CameraFolders()
        {
            string root = Environment.GetEnvironmentVariable("STUB_CAMERAS")
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cameras");
            string[] folders = Directory.GetDirectories(root);
            Array.Sort(folders, StringComparer.Ordinal);
            return folders;
        }
    }
}
