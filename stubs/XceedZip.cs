// Stand-in for XceedZipLib.XceedZip (a paid COM zip component): zips through DotNetZip.
// xcdWarning lives in SmartFormats, so Warning hands over its number as an int.
using System;
using System.Collections.Generic;
using System.IO;

namespace XceedZipLib
{
    public enum xcdCompressionLevel
    {
        xclNone = 0,
        xclLow = 1,
        xclMedium = 6,
        xclHigh = 9,
    }

    public enum xcdError
    {
        xerSuccess = 0,
        xerNothingToDo,
    }

    public delegate void WarningEventHandler(string sFilename, int xWarning);

    public class XceedZip
    {
        // xcdWarning.xwrNoFilesMatched
        const int NoFilesMatched = 323;

        readonly List<string> _files = new List<string>();

        public xcdCompressionLevel CompressionLevel { get; set; } = xcdCompressionLevel.xclMedium;
        public string EncryptionPassword { get; set; }
        public bool ProcessSubfolders { get; set; }
        public string BasePath { get; set; }
        public string ZipFilename { get; set; }

        public event WarningEventHandler Warning;

        public void AddFilesToProcess(string files)
        {
            _files.Add(files);
        }

        /// <summary>
        /// Packs the files to process into ZipFilename. Each is a file, a folder or a mask, taken
        /// relative to BasePath; folders and masks reach into subfolders when ProcessSubfolders.
        /// Names in the archive are relative to BasePath when beneath it, else to the entry's folder.
        /// </summary>
        public xcdError Zip()
        {
            string basePath = String.IsNullOrEmpty(BasePath) ? "" : Path.GetFullPath(BasePath);
            SearchOption option = ProcessSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                // The component's level numbers are DotNetZip's Level0 to Level9.
                zip.CompressionLevel = (Ionic.Zlib.CompressionLevel)(int)CompressionLevel;
                if (!String.IsNullOrEmpty(EncryptionPassword))
                    zip.Password = EncryptionPassword;

                foreach (string entry in _files)
                {
                    string path = Path.GetFullPath(Path.Combine(basePath, entry)).TrimEnd(Path.DirectorySeparatorChar);
                    string root = Path.GetDirectoryName(path);
                    string[] found;
                    if (Directory.Exists(path))
                        found = Directory.GetFiles(path, "*", option);
                    else if (path.IndexOfAny(new[] { '*', '?' }) >= 0 && Directory.Exists(root))
                        found = Directory.GetFiles(root, Path.GetFileName(path), option);
                    else
                        found = File.Exists(path) ? new[] { path } : new string[0];

                    if (found.Length == 0 && Warning != null)
                        Warning(entry, NoFilesMatched);
                    if (basePath != "" && path.StartsWith(basePath + Path.DirectorySeparatorChar))
                        root = basePath;
                    foreach (string file in found)
                    {
                        string name = file.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar);
                        zip.UpdateFile(file, Path.GetDirectoryName(name));
                    }
                }

                if (zip.Count == 0)
                    return xcdError.xerNothingToDo;
                zip.Save(ZipFilename);
            }
            return xcdError.xerSuccess;
        }
    }
}
