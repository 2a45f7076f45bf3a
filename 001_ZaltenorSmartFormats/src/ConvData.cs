/*
 * Holds one piece of conversion input or output, either as a stream or as a file path, and records
 * which in a ConvDataState. The static factories choose the form: a string is written as UTF-8
 * into a memory stream, a stream is wrapped and rewound, and a path is wrapped either as borrowed
 * (CreateFromFile) or as owned (HoldFile), the owned file being deleted on disposal. Consumers
 * test Status or Empty, then use Stream or FileName, since the wrong accessor throws. Save writes
 * either form to a path, and disposal leaves the object Empty.
 */
using System;
using System.IO;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats
{
    public class ConvData : IConvData
    {
        /// <summary>
        /// PDFConverter.Convert reads this: when it is set, its ToString becomes the header text of
        /// the produced PDF.
        /// </summary>
        public BrCumbElem BrCumbElem { get; set; }
        /// <summary>
        /// PdfHelper.IncludeAttachment sets this to the attachment's file name on the converted
        /// PDF.
        /// </summary>
        public string Source { get; set; }
        public bool MergeFailure { get; set; }
        public int MergeErrorCode { get; set; }
        private ConvDataState _state;
        
        private Stream _stream;
        private String _fileName;
        private bool _fileAutoErase;
        private bool disposed;

        #region IConvData Members
        /// <summary>
        /// The StreamWriter is flushed but not disposed, so the MemoryStream stays open. With
        /// Encoding.UTF8 the bytes begin with the UTF-8 byte order mark, which Txt2Pdf's reader can
        /// detect.
        /// </summary>
        public static IConvData CreateFromString(string s)
        {
            var ms = new MemoryStream();
            var sw = new StreamWriter(ms, System.Text.Encoding.UTF8);
            sw.Write(s);
            sw.Flush();
            ms.Seek(0, SeekOrigin.Begin);
            return CreateFromStream(ms);
        }

        /// <summary>
        /// A null stream yields null rather than an Empty instance, so callers must null-check. The
        /// file factories do the same for a null or empty path.
        /// </summary>
        public static IConvData CreateFromStream(Stream stream)
        {
            IConvData result = null;
            if (stream != null)
            {
                result = new ConvData(stream);
            }
            return result;
        }

        public static IConvData CreateFromFile(string fileName)
        {
            IConvData result = null;
            if (!String.IsNullOrEmpty(fileName))
            {
                result = new ConvData(fileName, false);
            }
            return result;
        }

        /// <summary>
        /// Unlike CreateFromFile, the object takes ownership of the file: Dispose or finalization
        /// deletes it and ignores any error from the delete.
        /// </summary>
        public static IConvData HoldFile(string fileName)
        {
            IConvData result = null;
            if (!String.IsNullOrEmpty(fileName))
            {
                result = new ConvData(fileName, true);
            }
            return result;
        }

        ConvData() {}

        /// <summary>
        /// Only readable streams are rewound; any other stream keeps its current position.
        /// </summary>
        ConvData(Stream stream)
        {
            _stream = stream;
            if (_stream.CanRead)
            {
                _stream.Position = 0;
            }
            _state = (stream != null) ? ConvDataState.Stream : ConvDataState.Empty;
        }

        ConvData(string fileName, bool autoErase)
        {
            _fileName = fileName;
            _state = ConvDataState.File;
            _fileAutoErase = autoErase;
        }

        /// <summary>
        /// The finalizer runs the same cleanup as Dispose, so a held file is still deleted when
        /// Dispose was never called.
        /// </summary>
        ~ConvData()
        {
            Dispose(false);
        }
        [System.Diagnostics.DebuggerNonUserCode]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public Stream Stream
        {
            // A file-backed instance has no stream, so this throws instead of opening the file.
            // File consumers go through FileName or Save.
            get
            {
                if (Empty)
                {
                    throw new ApplicationException("Exception during ConvData::Stream - ConvData is empty");
                }
                if (_stream == null)
                {
                    throw new ApplicationException("Exception during ConvData::Stream - ConvData is file, use Save()");
                }
                return _stream;
            }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        [System.Diagnostics.DebuggerNonUserCode]
        public string FileName
        {
            // Throws for stream-backed data. The converters therefore test Status against
            // ConvDataState.Stream before choosing this or Stream.
            get
            {
                if (Empty)
                {
                    throw new ApplicationException("Exception during ConvData::FileName - ConvData is empty");
                }
                if (String.IsNullOrEmpty(_fileName))
                {
                    throw new ApplicationException("Exception during ConvData::FileName - ConvData is stream, use");
                }
                return _fileName;
            }
        }

        /// <summary>
        /// Stream data is copied from its current position to the end and then rewound. File data
        /// is copied with overwrite, so both paths replace an existing file at pathToFile.
        /// </summary>
        public void Save(string pathToFile)
        {
            if (_stream != null)
            {
                Dump(pathToFile);
                return;
            }
            File.Copy(_fileName, pathToFile, true);
        }

        public bool Empty
        {
            get { return _state == ConvDataState.Empty; }
        }

        public ConvDataState Status
        {
            get { return _state; }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the first call does any work; the disposed flag turns every later call, including
        /// the finalizer's, into a no-op.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        /// <summary>
        /// Clears only the references named by the flag bits in state, without closing or deleting
        /// anything. For example, passing File | Stream drops both.
        /// </summary>
        private void Cleanup(ConvDataState state)
        {
            if ((state & ConvDataState.File) != 0)
            {
                _fileName = null;
            }
            if ((state & ConvDataState.Stream) != 0)
            {
                _stream = null;
            }
        }

        private void Dump(String path)
        {
            // Copying goes on until a read returns no bytes.
            using (var fs = File.Create(path))
            {
                // Uses a 64 KiB buffer. The last pass writes zero bytes, which has no effect.
                const int BufferSize = 64 * 1024;
                int bytes_read = 0;
                Byte[] buffer = new Byte[BufferSize];
                do
                {
                     bytes_read = _stream.Read(buffer, 0, BufferSize);
                     fs.Write(buffer, 0, bytes_read);
                }while (bytes_read > 0);
            }
            // Rewinding afterwards lets later consumers read the same stream again, so the stream
            // must be seekable.
            _stream.Position = 0;
        }

        private Stream LoadFileToMemory(string path)
        {
            var ms = new MemoryStream();
            using (var fs = File.Open(path, FileMode.Open))
            {
                // Capacity is preset from the file length so the memory stream is sized before the
                // copy fills it.
                ms.Capacity = (int)fs.Length;
                const int BufferSize = 64 * 1024;
                int bytes_read = 0;
                Byte[] buffer = new Byte[BufferSize];
                do
                {
                    bytes_read = fs.Read(buffer, 0, BufferSize);
                    ms.Write(buffer, 0, bytes_read);
                } while (bytes_read > 0);

                // The copy is rewound and returned open, and the caller owns it.
                ms.Position = 0;
                fs.Close();
            }
            return ms;
        }

        /// <summary>
        /// Builds a random file name with the .smartformats extension inside a folder from
        /// Toys.TempFolder.CreateFolder; no file is created here.
        /// </summary>
        private string GetTmpFileName()
        {
            string path = Toys.TempFolder.CreateFolder();
            return Path.Combine(path, Path.GetRandomFileName() + ".smartformats");
        }

        /// <summary>
        /// The disposing flag is not consulted, so the finalizer and Dispose take the same path. A
        /// held file is deleted, a borrowed one is left on disk, and in either case the state ends
        /// as Empty, after which Stream and FileName throw.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (_stream != null)
                {
                    _stream.Close();
                    _stream.Dispose();
                    _stream = null;
                }
                if (!String.IsNullOrEmpty(_fileName))
                {
                    if (_fileAutoErase)
                    {
                        try
                        {
                            File.Delete(_fileName);
                        }
                        catch
                        {
                        }
                    }
                    _fileName = null;
                }
                _state = ConvDataState.Empty;
                disposed = true;
            }
        }
    }
}
