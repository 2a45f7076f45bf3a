/*
 * Contract for collecting conversion results or files into one output. The output is saved to a
 * path and released through Dispose.
 */
using System;
using System.Drawing.Imaging;
using Zaltenor.Toys;

namespace Zaltenor.SmartFormats
{
    public interface IAccumulator : IDisposable
    {
        /// <summary>
        /// Reports whether anything has been appended yet.
        /// </summary>
        bool IsEmpty { get; }
        PropertyStorage Properties { get; set; }

        void Append(IConvData data);
        void AppendFile(string fname);
        void Save(string pathToFile);
    }
}
