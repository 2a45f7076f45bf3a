using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xceed.Words.NET;

namespace Zaltenor.SmartFormats.Accumulators
{
    /// <summary>
    /// Accumulates Word documents and merges them in order, with a page break before each appended
    /// document.
    /// </summary>
    internal class DocAccumulator : BaseAccumulator
    {

        public DocAccumulator(AccumulatorFilesInfo accumFilesInfo) : base(accumFilesInfo)
        {

        }

        protected override void SetExtension()
        {
          ext = ".docx";
        }

        public override void Save(String pathToFile)
        {
            // Save merges the original sources listed in accumFilesInfo and ignores currentFile.
            var filesList = new List<string>();
            foreach (var tempFileInfo in accumFilesInfo.filesList)
            {
                // sources are no temp files any more, because they might be in disposed temp folder!
                filesList.Add(tempFileInfo.FilePath);
            }
            documentsMerge(pathToFile, filesList);
        }

        public override void Combine(String fname1, String fname2, String resultName)
        {
            var filesList = new List<string>();
            filesList.Add(fname1);
            filesList.Add(fname2);
            documentsMerge(resultName, filesList);
        }

      
        private void documentsMerge(object fileName, List<string> arrayList)
        {
            var aSize = arrayList.Count;
            // An empty list writes no output file.
            if (aSize == 0)
                return; 
            if (aSize == 1)
            {
                String firstPath = arrayList[0];
                // A single source is copied, overwriting an existing target as the merge does.
                if (File.Exists(firstPath) && firstPath != fileName.ToString())
                {
                    System.IO.File.Copy(firstPath, fileName.ToString(), true);
                }
                return;
            }
    
            // -------------------------------------------------------------
            using (DocX documentBase = DocX.Load(arrayList[0]))
            {
                foreach (var file in arrayList.Skip(1))
                {
                    try
                    {

                        // The page break goes in before each following document, so each one
                        // starts on a new page.
                        documentBase.InsertParagraph().InsertPageBreakAfterSelf();

                        using (DocX hd = DocX.Load(file)) //Open the second document.
                        {
                            hd.InsertParagraph();
                            documentBase.InsertDocument(hd, true, true, Xceed.Document.NET.MergingMode.Both);
                        }

                    }
                    catch (Exception e)
                    {
                        // A document that cannot be read or merged fails the save, rather than
                        // being left out behind a stray page break.
                        throw new ApplicationException("Cannot merge " + file, e);
                    }
                }
                documentBase.SaveAs(fileName.ToString());
            }
        }

    }

}
