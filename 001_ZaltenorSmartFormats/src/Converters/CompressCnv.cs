/*
 * Holds two converters built on an Xceed zip component. Zip makes sure its input is a file,
 * writing stream data to a temporary folder when needed. It then applies the ZipLevel, ZipPasswd
 * and ProcessSubfolders settings in Tune and adds the input plus every non-empty FileList entry.
 * The archive is written to a fresh temporary folder and returned as a held file. The temporary
 * copy of stream input is disposed in the finally block, whether zipping succeeds or throws. UnZip
 * returns null for any input.
 */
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

            // BasePath has no default value. Convert passes its value straight to the zip's
            // BasePath.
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

        /// <summary>
        /// Warnings raised by the zip engine arrive here and are ignored, so they never stop the
        /// run.
        /// </summary>
        private void zip_Warning(string sFilename, XceedZipLib.xcdWarning xWarning)
        {
        }

        /// <summary>
        /// Packs the input (its file, or its stream saved under its source's name) with the
        /// FileList entries into a temporary zip file, which is deleted with the result.
        /// </summary>
        public override IConvData Convert(IConvData data)
        {
            string input;
            IConvData saved = null;
            if ((data.Status & ConvDataState.File) != 0)
            {
                input = data.FileName;
            }
            else
            {
                // Without a source name the saved copy is called "data", so a stream whose source
                // is C:\in\report.txt is saved as report.txt in a new temporary folder.
                string name = String.IsNullOrEmpty(data.Source) ? "data" : Path.GetFileName(data.Source);
                input = Path.Combine(Zaltenor.Toys.TempFolder.CreateFolder(), name);
                data.Save(input);
                // saved is set only for this temporary copy, so the finally block disposes only
                // what Convert itself created.
                saved = ConvData.HoldFile(input);
            }

            try
            {
                XceedZipLib.XceedZip zip = new XceedZipLib.XceedZip();
                Tune(zip);
                // The lambda casts the event's raw warning value to the enum the handler takes.
                zip.Warning += (file, warning) => zip_Warning(file, (XceedZipLib.xcdWarning)warning);
                zip.BasePath = Properties["BasePath"].Value;
                zip.AddFilesToProcess(input);
                foreach (string entry in Properties["FileList"].ValueToArray())
                {
                    // An empty list reads back as one empty entry.
                    if (!String.IsNullOrEmpty(entry))
                        zip.AddFilesToProcess(entry);
                }
                // The archive takes the input's name without its extension, so report.txt becomes
                // report.zip in another new temporary folder.
                zip.ZipFilename = Path.Combine(Zaltenor.Toys.TempFolder.CreateFolder(),
                    Path.GetFileNameWithoutExtension(input) + ".zip");

                // Any result other than success throws, with the error code in the message.
                XceedZipLib.xcdError result = zip.Zip();
                if (result != XceedZipLib.xcdError.xerSuccess)
                    throw new Exception("Zip convert: " + result);
                return ConvData.HoldFile(zip.ZipFilename);
            }
            finally
            {
                if (saved != null)
                    saved.Dispose();
            }
        }
    
        /// <summary>
        /// Reads three settings into the zip. A ZipLevel value is prefixed with "xcl" and parsed
        /// case-insensitively. A value that matches no enum name leaves the component's level
        /// unchanged. A password is set only when ZipPasswd is non-empty. ProcessSubfolders falls
        /// back to false when its value does not parse as a boolean.
        /// </summary>
        private void Tune(XceedZipLib.XceedZip zip)
        {
            string value;

            value = Properties["ZipLevel"].Value;
            if (!String.IsNullOrEmpty(value))
            {
                try
                {
                    zip.CompressionLevel = (XceedZipLib.xcdCompressionLevel)Enum.Parse(
                        typeof(XceedZipLib.xcdCompressionLevel), "xcl" + value, true
                    );
                }
                catch { }
            }

            value = Properties["ZipPasswd"].Value;
            if (!String.IsNullOrEmpty(value))
            {
                zip.EncryptionPassword = value;
            }

            bool processSubfolders = false;
            try
            {
                processSubfolders = Boolean.Parse(Properties["ProcessSubfolders"].Value);
            }
            catch
            { }
            zip.ProcessSubfolders = processSubfolders;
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
