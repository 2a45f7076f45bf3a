// Stand-in for XceedZipLib.XceedZip (a paid COM zip component). xcdWarning lives in SmartFormats.
using System;

namespace XceedZipLib
{
    public enum xcdCompressionLevel
    {
        xclNone = 0,
        xclLow = 1,
        xclMedium = 6,
        xclHigh = 9,
    }

    public class XceedZip
    {
        public xcdCompressionLevel CompressionLevel { get; set; }
        public string EncryptionPassword { get; set; }
        public bool ProcessSubfolders { get; set; }
    }
}
