/*
 * Extracts the visible text of a PDF file as one string. Each page's content stream is parsed and
 * walked recursively, and each object's runtime type picks a matching overload, so that only
 * strings shown by the Tj and TJ operators are appended. Each operator's output is followed by a
 * space and each page by a newline. An object of any type not listed makes the walk throw
 * NotImplementedException.
 */
using System;
using System.Linq;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;

namespace Zaltenor.SmartFormats.Converters
{
    public static class PdfTextExtractor
    {
        public static string GetText(string pdfFileName)
        {
            // Opened read-only from the file path, and the document is disposed after the text has
            // been built.
            using (var document = PdfReader.Open(pdfFileName, PdfDocumentOpenMode.ReadOnly))
            {
                var stringBuilder = new StringBuilder();

                // Walked as pages: enumerated as the dictionary it also is, it would give none.
                foreach (PdfPage page in document.Pages)
                {
                    var content = ContentReader.ReadContent(page);
                    ExtractText(content, stringBuilder);
                    // Ends each page with a line break, so pages stay on separate lines even when
                    // a page yields no text.
                    stringBuilder.AppendLine();
                }

                return stringBuilder.ToString();
            }
        }

        private static void ExtractText(CObject cObject, StringBuilder stringBuilder)
        {
            // Entry point for every element: operands and sequence elements are typed as CObject,
            // so they land here and the cast picks the typed overload. CArray is tested before
            // CSequence so that arrays reach their own overload.
            if (cObject is CArray)
                ExtractText(((CArray)cObject), stringBuilder);
            else if (cObject is CComment)
                ExtractText(((CComment)cObject), stringBuilder);
            else if (cObject is CInteger)
                ExtractText(((CInteger)cObject), stringBuilder);
            else if (cObject is CName)
                ExtractText(((CName)cObject), stringBuilder);
            else if (cObject is CNumber)
                ExtractText(((CNumber)cObject), stringBuilder);
            else if (cObject is COperator)
                ExtractText(((COperator)cObject), stringBuilder);
            else if (cObject is CReal)
                ExtractText(((CReal)cObject), stringBuilder);
            else if (cObject is CSequence)
                ExtractText(((CSequence)cObject), stringBuilder);
            else if (cObject is CString)
                ExtractText(((CString)cObject), stringBuilder);
            else
                throw new NotImplementedException(cObject.GetType().AssemblyQualifiedName);
        }

        private static void ExtractText(CArray cArray, StringBuilder stringBuilder)
        {
            // Walked through its CSequence base, so each element goes back through the CObject
            // dispatcher.
            foreach (var element in (CSequence)cArray)
                ExtractText(element, stringBuilder);
        }

        private static void ExtractText(CComment value, StringBuilder stringBuilder)
        {
            //Ignore
        }

        private static void ExtractText(CInteger value, StringBuilder stringBuilder)
        {
            //Ignore
        }

        private static void ExtractText(CName value, StringBuilder stringBuilder)
        {
            //Ignore
        }

        private static void ExtractText(CNumber value, StringBuilder stringBuilder)
        {
            //Ignore
        }

        private static void ExtractText(COperator cOperator, StringBuilder stringBuilder)
        {
            if (cOperator.OpCode.OpCodeName == OpCodeName.Tj ||
                cOperator.OpCode.OpCodeName == OpCodeName.TJ)
            {
                foreach (var cOperand in cOperator.Operands)
                    ExtractText(cOperand, stringBuilder);

                // The space separates operators' output: Tj (Hello) then TJ [(Wor) -30 (ld)] gives
                // "Hello World ", with the numeric spacing value ignored.
                stringBuilder.Append(" ");
            }
        }

        private static void ExtractText(CReal value, StringBuilder stringBuilder)
        {
            //Ignore
        }

        private static void ExtractText(CSequence cSequence, StringBuilder stringBuilder)
        {
            foreach (var element in cSequence)
                ExtractText(element, stringBuilder);
        }

        private static void ExtractText(CString cString, StringBuilder stringBuilder)
        {
            stringBuilder.Append(cString.Value);
        }
    }
}
