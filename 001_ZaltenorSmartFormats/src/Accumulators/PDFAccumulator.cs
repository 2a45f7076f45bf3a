/*
 * Builds one PDF by merging inputs in order inside a private temporary folder. Append writes
 * stream input to a temp file and passes it, or the input's own file, to AppendFile. AppendFile
 * copies the first file in as the running result and merges each later file with it into a fresh
 * file that takes its place. Save copies the result out, and Dispose deletes the folder and clears
 * the state.
 */
using System;
using Zaltenor.Toys;
using System.IO;
using Zaltenor.SmartFormats.Converters;
using DebenuPDFLibraryDLL0914;

namespace Zaltenor.SmartFormats.Accumulators
{
	/// <summary>
	/// Accumulator class for PDF output format
	/// </summary>
	class PDFAccumulator : IAccumulator, IDisposable
	{
		#region Fields
		private string tmpFolder;
		private string currentPdfFile;
		private bool disposed;
		#endregion
		#region Properties
		#region IsEmpty

		/// <summary>
		/// True until the first AppendFile succeeds, and again after Dispose.
		/// </summary>
		public bool IsEmpty
		{
			get { return currentPdfFile == null; }
		}
		#endregion
		#region Properties

		PropertyStorage _props = new PropertyStorage();
		public PropertyStorage Properties
		{
			get{return _props;}
			set{_props = value;}
		}
		#endregion
		#endregion
		
		#region IAccumulator implementation

		public void Append(IConvData data)
		{
			string toRemove = null;
			try
			{
				string fName;
				// Stream data has no path for the merge, so it is saved to a temp .pdf that the
				// finally block deletes afterwards.
				if ((data.Status & ConvDataState.Stream) != 0)
				{
					if (string.IsNullOrEmpty(tmpFolder))
					{
						tmpFolder = TempFolder.CreateFolder();
					}
					fName = Path.Combine(tmpFolder, Path.GetRandomFileName()+".pdf");
					data.Save(fName);
					toRemove = fName;
				}else
				{
					fName = data.FileName;
				}
				AppendFile(fName);
			}
			finally
			{
				if (!string.IsNullOrEmpty(toRemove))
				{
					try
					{
						File.Delete(toRemove);
					}
					catch
					{
					}
				}
			}
		}

		public void  AppendFile(string fname)
		{
			if (string.IsNullOrEmpty(tmpFolder))
			{
				tmpFolder = TempFolder.CreateFolder();
			}
			string toRemove = null;
			try
			{
				// The first file is copied, not referenced, so deleting the source later leaves
				// the result intact; clearing toRemove stops the finally block from deleting the
				// copy.
				if (string.IsNullOrEmpty(currentPdfFile))
				{
					toRemove = Path.Combine(tmpFolder, Path.GetRandomFileName() + ".pdf");
					File.Copy(fname, toRemove, true);
					currentPdfFile = toRemove;
					toRemove = null;
				}
				else
				{
					PDFLibrary pdf = PdfHelper.QuickPDF;
					toRemove = Path.Combine(tmpFolder, Path.GetRandomFileName() + ".pdf");
					int res = pdf.MergeFiles(currentPdfFile, fname, toRemove);
					// On success the roles swap, so the finally block deletes the previous result
					// instead of the new one.
					if (res == 1)
					{
						string toRm = currentPdfFile;
						currentPdfFile = toRemove;
						toRemove = toRm;
					}
					else
					{
						// On failure the new output path is deleted and currentPdfFile keeps its
						// earlier content; the failure is thrown with the engine's error code.
						int err = pdf.LastErrorCode();
						throw new ApplicationException("Cannot append " + fname + " to the PDF, error code " + err);
					}
				}
			}
			finally
			{
				if (!string.IsNullOrEmpty(toRemove))
				{
					try
					{
						File.Delete(toRemove);
					}
					catch
					{
					}
				}
			}
		}

		public void Save(string pathToFile)
		{
			// Before any append currentPdfFile is null and File.Copy throws.
			File.Copy(currentPdfFile, pathToFile, true);
		}

		#endregion
		#region IDisposable implementation

		private void Dispose(bool disposing)
		{
			if (!disposed)
			{
				//it`s safe to dispose managed resourses even if disposing==false
				//unmanaged resourses will be freed
				//in any situation - so do it
				try
				{
					#region release managed if (disposing)
					try
					{
						// Removes every intermediate PDF along with the folder; errors are traced
						// at low level, not rethrown.
						Directory.Delete(tmpFolder, true);
					}catch(Exception e)
					{
						Tracer.TraceException(e, false, ErrorLevel.Low);
					}

					#endregion
				}
				finally
				{
					#region release unmanaged (always executing code)
					tmpFolder= null;
					currentPdfFile = null;
					#endregion
				}
				disposed = true;
			}
		}
		public virtual void Dispose()
		{
			Dispose(true);
		}

		#endregion
	}
}
