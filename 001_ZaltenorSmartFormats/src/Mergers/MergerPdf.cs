/*
 * Merges two PDF inputs into a new file in TmpFolder using the native PDF library from PdfHelper.
 * Stream-backed inputs are first saved to randomly named temporary .pdf files, so every merge runs
 * on paths. On failure the first document is returned, marked with MergeFailure and the library's
 * last error code. Merge2 merges through EvoPdf documents instead and returns the result as a new
 * PDFConvData.
 */
using System.IO;
using EvoPdf;
using log4net;

namespace Zaltenor.SmartFormats.Mergers
{
	internal class MergerPdf : MergerBase
	{
		private string tmpFolder;
		public string TmpFolder
		{
			get { return tmpFolder; }
			set { tmpFolder = value; }
		}

		public override IConvData Merge(IConvData doc1, IConvData doc2)
		{
			// Status is tested by its flags; a document with both flags set is taken from its stream.
			if ((doc1.Status & ConvDataState.Stream) != 0 && (doc2.Status & ConvDataState.Stream) != 0)
			{
				// Both inputs are written to temporary files because MergeFiles takes only file
				// names.
				string tmpDocPath = Path.Combine(TmpFolder, Path.GetRandomFileName() + ".pdf");
				doc1.Save(tmpDocPath);
				string tmpDocPath2 = Path.Combine(TmpFolder, Path.GetRandomFileName() + ".pdf");
				doc2.Save(tmpDocPath2);

				DebenuPDFLibraryDLL0914.PDFLibrary qp = Converters.PdfHelper.QuickPDF;
				// The output name has no .pdf extension; the output and a temporary copy returned
				// on failure stay in TmpFolder as the result's file, the other copies are deleted.
				string destPath = Path.Combine(TmpFolder, Path.GetRandomFileName());
				int iRetVal = qp.MergeFiles(tmpDocPath, tmpDocPath2, destPath);
				// The second temporary copy is deleted whether or not the merge succeeded.
				File.Delete(tmpDocPath2);
				bool fail = iRetVal == 0;
				if (fail)
				{
					IConvData orig = ConvData.CreateFromFile(tmpDocPath);
					orig.MergeErrorCode = qp.LastErrorCode();
					orig.MergeFailure = true;
					return orig;
				}
				else
				{
					File.Delete(tmpDocPath);
					return ConvData.CreateFromFile(destPath);
				}
			}
			else if ((doc1.Status & ConvDataState.Stream) != 0 && (doc2.Status & ConvDataState.File) != 0)
			{
				string tmpDocPath = Path.Combine(TmpFolder, Path.GetRandomFileName() + ".pdf");
				doc1.Save(tmpDocPath);

				DebenuPDFLibraryDLL0914.PDFLibrary qp = Converters.PdfHelper.QuickPDF;
				string destPath = Path.Combine(TmpFolder, Path.GetRandomFileName());
				int iRetVal = qp.MergeFiles(tmpDocPath, doc2.FileName, destPath);
				bool fail = iRetVal == 0;
				if (fail)
				{
					IConvData orig = ConvData.CreateFromFile(tmpDocPath);
					orig.MergeErrorCode = qp.LastErrorCode();
					orig.MergeFailure = true;
					return orig;
				}
				else
				{
					File.Delete(tmpDocPath);
					return ConvData.CreateFromFile(destPath);
				}
			}
			else if ((doc1.Status & ConvDataState.File) != 0 && (doc2.Status & ConvDataState.Stream) != 0)
			{
				string tmpDocPath2 = Path.Combine(TmpFolder, Path.GetRandomFileName() + ".pdf");
				doc2.Save(tmpDocPath2);

				DebenuPDFLibraryDLL0914.PDFLibrary qp = Converters.PdfHelper.QuickPDF;
				string destPath = Path.Combine(TmpFolder, Path.GetRandomFileName());
				int iRetVal = qp.MergeFiles(doc1.FileName, tmpDocPath2, destPath);
				File.Delete(tmpDocPath2);
				bool fail = iRetVal == 0;
				if (fail)
				{
					// On failure, doc1's own file is reopened as the result, not a temporary copy.
					IConvData orig = ConvData.CreateFromFile(doc1.FileName);
					orig.MergeErrorCode = qp.LastErrorCode();
					orig.MergeFailure = true;
					return orig;
				}
				else
				{
					return ConvData.CreateFromFile(destPath);
				}
			}
			else if (doc1.Status == ConvDataState.File && doc2.Status == ConvDataState.File)
			{

				DebenuPDFLibraryDLL0914.PDFLibrary qp = Converters.PdfHelper.QuickPDF;
				string destPath = Path.Combine(TmpFolder, Path.GetRandomFileName());
				int iRetVal = qp.MergeFiles(doc1.FileName, doc2.FileName, destPath);
				// A return value of 0 from MergeFiles is treated as failure, and any other value
				// as success.
				bool fail = iRetVal == 0;
				if (fail)
				{
					IConvData orig = ConvData.CreateFromFile(doc1.FileName);
					orig.MergeErrorCode = qp.LastErrorCode();
					orig.MergeFailure = true;
					return orig;
				}
				else
				{
					return ConvData.CreateFromFile(destPath);
				}
			}
			return null;
		}

		public IConvData Merge2(IConvData doc1, IConvData doc2)
		{
			//double PDF document
			if (doc1.GetType() == typeof (PDFConvData) && doc2.GetType() == typeof (PDFConvData))
			{
				PDFConvData sd1 = (PDFConvData) doc1;
				PDFConvData sd2 = (PDFConvData) doc2;
				// sd1's Document is changed in place and then wrapped again, so doc1 also holds
				// the appended content.
				sd1.Document.AppendDocument(sd2.Document);
				return PDFConvData.CreateFromDoc(sd1.Document);
			}

			//file merges with PDF
			Document d1 = null;

			if (doc1.GetType() == typeof (PDFConvData))
			{
				PDFConvData sd1 = (PDFConvData) doc1;
				d1 = sd1.Document;
			}
			else if ((doc1.Status & ConvDataState.Stream) != 0)
			{
				// The stream is rewound to 0 so that loading starts from its first byte.
				doc1.Stream.Position = 0;
				d1 = Factory.CreateNewDocumentPDF(doc1.Stream);
			}
			else
			{
				d1 = Factory.CreateNewDocumentPDF(doc1.FileName);
			}

			Document d2 = null;

			if (doc2.GetType() == typeof (PDFConvData))
			{
				PDFConvData sd2 = (PDFConvData) doc2;
				d2 = sd2.Document;
			}
			else if ((doc2.Status & ConvDataState.Stream) != 0)
			{
				doc2.Stream.Position = 0;
				d2 = Factory.CreateNewDocumentPDF(doc2.Stream);
			}
			else
			{
				d2 = Factory.CreateNewDocumentPDF(doc2.FileName);
			}

			// d2 is appended into d1; when doc1 is a PDFConvData, d1 is that object's own
			// Document.
			d1.AppendDocument(d2);
			return PDFConvData.CreateFromDoc(d1);
		}

		private Stream CreateStreamFromData(IConvData data)
		{
			Stream stm = null;
			if ((data.Status & ConvDataState.Stream) != 0)
			{
				data.Stream.Position = 0;
				stm = data.Stream;
			}
			else
			{
				stm = new FileStream(data.FileName, FileMode.OpenOrCreate);
			}
			return stm;
		}

		/// <summary>
		/// Creates the temporary folder if it does not exist; Factory.GetMerger hands it a new one.
		/// The parameterless constructor leaves TmpFolder to be set before Merge.
		/// </summary>
		public MergerPdf(string tmpFolder)
		{
			this.tmpFolder = tmpFolder;
			DirectoryInfo tmpDir = new DirectoryInfo(tmpFolder);
			if (!tmpDir.Exists)
				tmpDir.Create();
		}
		public MergerPdf() { }

		static readonly ILog Log = LogManager.GetLogger(typeof(MergerPdf));
	}
}
