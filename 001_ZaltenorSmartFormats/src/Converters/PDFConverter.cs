/*
 * Abstract base for converters that produce PDF, with a static helper that seeds default page
 * settings for the pdf format.
 */
using System;
using Zaltenor.Toys;
using EvoPdf;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// Base class for all converting to PDF formats
    /// </summary>
    internal abstract class PDFConverter : IConverter
    {
        #region IConverter Members
        /// <summary>
        /// Abstract method converting
        /// </summary>
        /// <param name="data">provided source data</param>
        /// <returns>result data in PDF format</returns>
        public abstract IConvData Convert(IConvData data);
        #endregion
        static PDFConverter()
        {
        }
        /// <summary>
        /// Fill default properties for PDF format
        /// </summary>
        /// <param name="props">the properties to be filled</param>
        public static void FillDefaultProperties(PropertyStorage props)
        {
            // The values are points at 72 per inch: 15 mm × 72 / 25.4 ≈ 42.52, and 97 mm gives ≈
            // 274.97.
            double defMargin = 42.52D/*15mm*/;
            props.Add("PageMargins_d", new Property(new PropertyValueDoubleCollection(274.97D/*97mm*/, defMargin, defMargin, defMargin)));
            // 595 × 842 points is A4 (210 × 297 mm) at 72 points per inch. The orientation and
            // page-size enums are stored as numbers after the two dimensions.
            props.Add("PageSizeOrientation_d", new Property(new PropertyValueDoubleCollection(595.0D, 842.0D, (int)PdfPageOrientation.Portrait, (int)PdfPageSize.A4)));
        }
    }
}
