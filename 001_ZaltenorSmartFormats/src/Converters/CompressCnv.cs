using System;
using System.IO;

using Zaltenor.Toys;

namespace Zaltenor.SmartFormats.Converters
{
    class Zip : BaseConverter
    {
        public Zip()
        {        
            Properties.Add(
                 "FileList",
                 new Property(
                     new string[] { },
                     "File list to compress"
                 )
            );

            Properties.Add(
                 "BasePath",
                 new Property()
            );

            Properties.Add(
              "ProcessSubfolders",
              new Property(
                  false,
                  "ProcessSubfolders"
              )
            );         
        }

        private void zip_Warning(string sFilename, XceedZipLib.xcdWarning xWarning)
        {
        }
    
        /// <summary>
        /// Copies the optional compression properties onto the zip component.
        /// </summary>
        private void Tune(XceedZipLib.XceedZip zip)
        {
            string z;

            z = Properties["ZipLevel"].Value;
            if (!String.IsNullOrEmpty(z))
            {
                try
                {
                    // The level name gets an "xcl" prefix and is parsed ignoring case. An unknown
                    // name leaves the component's level unchanged.
                    zip.CompressionLevel = (XceedZipLib.xcdCompressionLevel)Enum.Parse(
                        typeof(XceedZipLib.xcdCompressionLevel), "xcl" + z, true
                    );
                }
                catch { }
            }

            z = Properties["ZipPasswd"].Value;
            if (!String.IsNullOrEmpty(z))
            {
                // A password is set only when the value is non-empty.
                zip.EncryptionPassword = z;
            }

            // A missing or unparsable value becomes false, and the result is always assigned.
            bool need = false;
            try
            {
                need = Boolean.Parse(Properties["ProcessSubfolders"].Value);
            }
            catch
            { }
            zip.ProcessSubfolders = need;
        }
    }

    class UnZip : BaseConverter
    {
        public override IConvData Convert(IConvData data)
        {
            return null;
        }
    }
}
