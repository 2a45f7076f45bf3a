/*
 * Contract for a conversion input or result, held as a file, a stream or both, along with its
 * breadcrumb, source path and merge error details.
 */
using System;
using System.IO;
using Zaltenor.Toys;

namespace Zaltenor.SmartFormats
{
    /// <summary>
    /// Memory is an alias of Stream, and All is File and Stream together. Loaders test the Stream
    /// bit with &amp; and fall back to FileName, so data marked All is read from the stream.
    /// </summary>
    [Flags]
    public enum ConvDataState
    {
        Empty = 0,
        File = 1,
        Stream = 2,
        Memory = Stream,
        All = File | Stream
    }

    public interface IConvData : IDisposable
    {
        Zaltenor.SmartFormats.Converters.BrCumbElem BrCumbElem { get; set; }

        string FileName { get; }
        Stream Stream { get; }
        bool Empty { get; }
        ConvDataState Status { get; }

        void Save(string pathToFile);

        string Source { get; set; }
        bool MergeFailure { get; set; }
        int MergeErrorCode { get; set; }
    }
}
