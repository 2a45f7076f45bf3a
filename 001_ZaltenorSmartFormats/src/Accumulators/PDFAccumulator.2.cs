/*
 * Folds a list of converted items into one PDF result. Each usable PDF entry is copied without its
 * document into a list that Merge takes, and each non-PDF entry is rendered as a short error-text
 * PDF queued on the worker's PDF list. When no usable PDF exists, ErrorConvData entries are
 * gathered into the worker's error list. The merged stream becomes the result, and a blank default
 * document stands in when merging fails and the worker is not busy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using EvoPdf;
using Zaltenor.Toys;
using Zaltenor.SmartFormats.Converters;

namespace Zaltenor.SmartFormats.Accumulators
{
    internal partial class PDFAccumulator : IAccumulator
    {
        #region IAccumulator Members
        public bool Create(PropertyStorage props, List<KeyValuePair<string, IConvData>> source, out IConvData res)
        {
            res = null;

            List<PDFConvData> sources = new List<PDFConvData>();

            // The worker is replaced on every call and carries this call's source list.
            _worker = new BackgroundWorker
            {
                Source = source,
                IsBusy = false
            };

            // Null or empty input gives false with a null result; every other path ends by
            // returning true.
            if (source == null || source.Count == 0)
            {
                res = null;
                return false;
            }

            int indexLastPDF = -1;
            bool badDoc = false;
            for (int i = 0; i < source.Count; ++i)
            {
                if (source[i].Value is PDFConvData)
                {
                    PDFConvData pdfData = source[i].Value as PDFConvData;
                    if (pdfData != null)
                    {
                        // Each read of Document saves and reloads the whole PDF, so this test
                        // round-trips it twice. An entry without pages, or one flagged
                        // MergeFailure, only sets badDoc.
                        if (pdfData.Document != null && pdfData.Document.Pages.Count > 0 && !pdfData.MergeFailure)
                        {
                            indexLastPDF = i;
                            sources.Add(new PDFConvData() { Default = pdfData.Default,
                                                             BrCumbElem = pdfData.BrCumbElem,
                                                             Source = pdfData.Source }); // Don't include document - we keep if for ourselves.
                        }
                        else
                        {
                            badDoc = true;
                        }
                    }
                }
                else if (!(source[i].Value is ErrorConvData) || source.Count == 1)
                {
                    IConvData convData = source[i].Value;
                    res = Factory.CreateNewPDFData(props);

                    // Turn this convdata into a PDF with just a "this data could not be converted into PDF" message.
                    Txt2Pdf textConverter = new Txt2Pdf();
                    textConverter.Properties = new PropertyStorage();
                    textConverter.Properties.Add("font", new EUP_Font("\"Tahoma\", 12f" ));

                    IConvData converted = textConverter.Convert(new ConvDataText(convData.ToString() + 
                        Environment.NewLine + Environment.NewLine + Properties.Resources.ERROR_FILTERID));
                    // Only a converted result with at least one page is queued. An empty one is
                    // dropped, but the entry still counts as the last PDF and as bad.
                    if (converted is PDFConvData && (converted as PDFConvData).Document.Pages.Count > 0)
                        _worker.PDFList.Add(converted as PDFConvData);

                    indexLastPDF = i;
                    badDoc = true;
                }
            }

            if (badDoc)
            {
                // For [good pdf, pdf without pages], indexLastPDF is 0, which is less than 1, so a
                // blank default entry follows the good one. For [good pdf, txt] it is 1 and
                // nothing is added.
                if (sources.Count > 0 && indexLastPDF > -1 && indexLastPDF < source.Count - 1)
                    sources.Add(new PDFConvData() { Default = true }); // Add empty document between good doc and other document...
                else if (sources.Count == 0 && source.Count > _worker.PDFList.Count)
                    for (int i = 0; i < source.Count; ++i)
                        if (source[i].Value is ErrorConvData)
                            _worker.ErrorList.Add(source[i].Value as ErrorConvData);
            }

            // A single entry is returned as its copy, which carries no document.
            if (sources.Count == 1)
                res = sources[0];
            else
            {
                MemoryStream mergeOut = new MemoryStream();
                bool mergeSuccess = Merge(sources, mergeOut);
                if (!mergeSuccess)
                {
                    // A busy worker yields a null result instead of a placeholder.
                    if (_worker != null && _worker.IsBusy)
                        res = null;
                    else
                    {
                        bool OneInGroupMerged = false;
                        if (sources.Count > 0)
                            foreach (PDFConvData d in sources)
                                if (!d.MergeFailure)
                                {
                                    OneInGroupMerged = true;
                                    break;
                                }
                        // Props reach the blank result only when some entry is not flagged
                        // MergeFailure. With null props, CreateNewDocumentPDF falls back to a
                        // plain document, because reading the null storage throws inside its
                        // catch.
                        if (OneInGroupMerged)
                            res = Factory.CreateNewPDFData(props);
                        else
                            res = Factory.CreateNewPDFData(null);
                    }
                }
                else
                {
                    res = Factory.CreateNewPDFData(props);
                    // The merged bytes in mergeOut replace the blank document only when the
                    // props-based one could be created.
                    if (res is PDFConvData && (res as PDFConvData).Document != null)
                        res = PDFConvData.CreateFromDoc(Factory.CreateNewDocumentPDF(mergeOut));
                }
            }
            return true;
        }
        #endregion
        public PDFAccumulator()
        {
        }
    }
}
