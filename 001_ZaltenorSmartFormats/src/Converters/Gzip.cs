/*
 * Gzip compresses, and GUnzip decompresses, data entirely in memory with GZipStream. Stream input
 * is read where it is, and file input is first loaded whole into a MemoryStream. Each converter
 * returns a new stream result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Zaltenor.SmartFormats.Converters
{
    class Gzip : BaseConverter
    {
        /// <summary>
        /// Compresses the input from its current position to its end.
        /// </summary>
        public override IConvData Convert(IConvData data)
        {
            Stream input = (data.Status & ConvDataState.Stream) != 0 ? data.Stream : new MemoryStream(File.ReadAllBytes(data.FileName));

            MemoryStream output = new MemoryStream();
            // leaveOpen is true, so closing the gzip stream writes the gzip footer without closing
            // output, which the result still needs.
            GZipStream gZipStream = new GZipStream(output, CompressionMode.Compress, true);
            input.CopyTo(gZipStream);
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
            // leaveOpen is true here as well, so the caller's input stream stays open after
            // decompression.
            using (GZipStream gZipStream = new GZipStream(input, CompressionMode.Decompress, true))
                gZipStream.CopyTo(output);

            return ConvData.CreateFromStream(output);
        }
    }
}
