using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Zaltenor.SmartFormats.Converters
{
    class Gzip : BaseConverter
    {
        /// <summary>
        /// Reads the whole input from its current position into one buffer, so Length must be
        /// supported and fit in an int.
        /// </summary>
        public override IConvData Convert(IConvData data)
        {
            Stream input = (data.Status & ConvDataState.Stream) != 0 ? data.Stream : new MemoryStream(File.ReadAllBytes(data.FileName));

            MemoryStream output = new MemoryStream();
            // leaveOpen is true so that Close can write the gzip trailer without closing output.
            // Close must come before returning.
            GZipStream gZipStream = new GZipStream(output, CompressionMode.Compress, true);
            byte[] bytes = new byte[input.Length];

            input.Read(bytes, 0, (int)input.Length);
            gZipStream.Write(bytes, 0, (int)input.Length);
            gZipStream.Close();

            return ConvData.CreateFromStream(output);
        }
    }


    class GUnzip : BaseConverter
    {
        public override IConvData Convert(IConvData data)
        {
            Stream input = (data.Status & ConvDataState.Stream) != 0 ? data.Stream : new MemoryStream(File.ReadAllBytes(data.FileName));

            MemoryStream output = new MemoryStream();
            // Decompresses from the input's current position to its end.
            GZipStream gZipStream = new GZipStream(input, CompressionMode.Decompress);
            gZipStream.CopyTo(output);

            return ConvData.CreateFromStream(output);
        }
    }
}
