/*
 * Base for converters that build a PDF from scratch. Convert creates a document from the
 * converter's Properties and applies page size, orientation, margins and metadata through
 * HandleProperties, which also adds the first page. It then adds a header when the input has a
 * BrCumbElem and lets the subclass's AddContent place the content on the last page. The static
 * helpers fill the default property set and turn property values into page settings, and the
 * public HandleProperties overload lets other code apply the same settings.
 */
using EvoPdf;
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltenor.Toys;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;
using System.Globalization;

namespace Zaltenor.SmartFormats.Converters
{
    abstract class PDFConverter : BaseConverter
    {
        protected abstract void AddContent(IConvData data, ref Document document);

        /// <summary>
        /// An IOException makes Convert close the document and return null. Any other exception
        /// closes it and rethrows. On success, the open document is wrapped through
        /// PdfHelper.CreateDataFromDocument.
        /// </summary>
        public override IConvData Convert(IConvData data)
        {
            bool success = false;
            Document document = Factory.CreateNewDocumentPDF(Properties);
            try
            {
                HandleProperties(ref document);
                if (data.BrCumbElem != null)
                {
                    PdfHelper.AddHTMLHeader(document, data.BrCumbElem.ToString());
                }
                // Runs after HandleProperties has added a page, because subclasses write onto
                // Pages[Count - 1].
                AddContent(data, ref document);
                success = true;
            }
            catch (IOException)
            {

            }
            catch
            {
                // Any other exception closes the document before it propagates.
                document.Close();
                throw;
            }

            if (success)
            {
                return PdfHelper.CreateDataFromDocument(document);
            }
            
            document.Close();
            return null;
        }

        /// <summary>
        /// Properties start from Factory's default set for "pdf". HandleProperties later reads
        /// PageSize, Orientation and the metadata keys from it.
        /// </summary>
        internal PDFConverter()
        {
            Properties = Factory.DefaultProperties("pdf");
        }
        /// <summary>
        /// PageSize becomes a choice list of PdfPageSize's public field names, with "Custom"
        /// appended if absent and the index of "Letter" as the default. For example, if Letter is
        /// the fifth name, 4 is stored; if Letter is missing, the default is 0.
        /// </summary>
        static internal void FillDefaultProperties(PropertyStorage properties)
        {
            //initialize page size property
            Type pageSizeType = typeof(PdfPageSize);
            FieldInfo[] fis = pageSizeType.GetFields();
            List<string> pageSizes = new List<string>(fis.Length);
            foreach (FieldInfo item in fis)
            {
                pageSizes.Add(item.Name);
            }
            if (pageSizes.IndexOf("Custom") == -1)
            {
                pageSizes.Add("Custom");
            }
            int defaultPageSize = pageSizes.IndexOf("Letter");
            if (defaultPageSize == -1)
            {
                defaultPageSize = 0;
            }
            properties.Add("PageSize", new Property(defaultPageSize, pageSizes.ToArray(), Localizer.Desc_PageSize));
            // Custom dimensions start as empty strings, which CustomPageSize treats as missing.
            properties.Add("CustomPageWidth", new Property("", Property.ValueType.Float, Localizer.Desc_CustomPageWidth));
            properties.Add("CustomPageHeight", new Property("", Property.ValueType.Float, Localizer.Desc_CustomPageHeight));
            properties.Add("Orientation", new Property(0, new string[] { "Portrait", "Landscape" }, Localizer.Desc_Orientation));
            //PDF / A
            properties.Add("ISO 19005-1 (PDF/A)", new Property(false, "ISO 19005-1 compliant (PDF/A)"));
        }
        /// <summary>
        /// PageSize "Custom" takes CustomPageWidth and CustomPageHeight, in points; a missing or
        /// non-positive value keeps the given size.
        /// </summary>
        static internal PdfPageSize CustomPageSize(PropertyStorage properties, PdfPageSize pageSize)
        {
            float width, height;
            // The name match ignores case, and numbers parse with the invariant culture. For
            // example, "Custom" with "595.5" and "842" gives a 595.5 by 842 page, while "595,5"
            // fails to parse and the earlier size stays.
            if (String.Compare(properties["PageSize"].Value, "Custom", true) == 0
                && float.TryParse(properties["CustomPageWidth"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out width) && width > 0
                && float.TryParse(properties["CustomPageHeight"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out height) && height > 0)
            {
                return new PdfPageSize(width, height);
            }
            return pageSize;
        }
        protected void HandleProperties(ref Document document)
        {
            HandleProperties(Properties, ref document);
        }
        /// <summary>
        /// Starts from Letter and portrait. A PageSize value that is not a PdfPageSize field name
        /// leaves Letter, and a valid custom size then overrides whichever size was chosen.
        /// </summary>
        static public void HandleProperties(PropertyStorage properties, ref Document document)
        {
            PdfPageSize pageSize = PdfPageSize.Letter;
            PdfPageOrientation pageOrientation = PdfPageOrientation.Portrait;

            string valStr = properties["PageSize"].Value;
            if (!String.IsNullOrEmpty(valStr))
            {
                try
                {
                    // Reflection lookup is case-sensitive, so the value must match a field name
                    // exactly. "Custom" has no field here and is resolved by CustomPageSize
                    // instead.
                    FieldInfo fi = typeof(PdfPageSize).GetField(valStr);
                    if (fi != null)
                    {
                        pageSize = (PdfPageSize)fi.GetValue(null);
                    }
                }
                catch (ArgumentException)
                { }
            }
            pageSize = CustomPageSize(properties, pageSize);

            valStr = properties["Orientation"].Value;
            if (!String.IsNullOrEmpty(valStr))
            {
                // Only "landscape", in any letter case, switches orientation; any other non-empty
                // text gives portrait.
                if (valStr.ToUpper() == "LANDSCAPE")
                {
                    pageOrientation = PdfPageOrientation.Landscape;
                }
                else
                {
                    pageOrientation = PdfPageOrientation.Portrait;
                }
            }

            // One margin is 0 and the other three share one value. The same Margins object is set
            // on the document and on the page added next.
            float margin = 14.400001f;
            EvoPdf.Margins margins = new EvoPdf.Margins(0, margin, margin, margin);
            
            document.Margins = margins;
            // Adds the page that AddContent writes to, so it must stay the last page when
            // AddContent runs.
            document.Pages.AddNewPage(pageSize, margins, pageOrientation);

            // Each metadata field is set only when its property is non-empty; otherwise the
            // library's value is left as it is.
            valStr = properties["Author"].Value;
            if (!String.IsNullOrEmpty(valStr))
            {
                document.DocumentInformation.Author = valStr;
            }

            valStr = properties["Subject"].Value;
            if (!String.IsNullOrEmpty(valStr))
            {
                document.DocumentInformation.Subject = valStr;
            }

            valStr = properties["Title"].Value;
            
            if (!String.IsNullOrEmpty(valStr))
            {
                document.DocumentInformation.Title = valStr;
            }
            
            valStr = properties["Producer"].Value;
            
            valStr = properties["Keywords"].Value;
            if (!String.IsNullOrEmpty(valStr))
            {
                document.DocumentInformation.Keywords = valStr;
            }
        }
    }
}
