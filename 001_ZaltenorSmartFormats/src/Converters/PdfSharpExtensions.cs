/*
 * Lazily yields the text strings of a PDF page: the page's content stream is parsed into objects
 * and walked recursively, yielding only strings reached through the operands of the Tj and TJ
 * text-showing operators.
 */
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;

namespace Zaltenor.SmartFormats.Converters
{
    public static class PdfSharpExtensions
    {
        public static IEnumerable<string> ExtractText(this PdfPage page)
        {
            return PdfSharpExtensions.ExtractText(ContentReader.ReadContent(page));
        }

        public static IEnumerable<string> ExtractText(this CObject cObject)
        {
            if (cObject is COperator)
            {
                var cOperator = cObject as COperator;
                // Operators are matched by name, and any other operator and its operands
                // contribute nothing.
                if (cOperator.OpCode.Name == OpCodeName.Tj.ToString() ||
                    cOperator.OpCode.Name == OpCodeName.TJ.ToString())
                {
                    foreach (var cOperand in cOperator.Operands)
                        foreach (var txt in ExtractText(cOperand))
                            yield return txt;
                }
            }
            else if (cObject is CSequence)
            {
                var cSequence = cObject as CSequence;
                // A TJ operand is an array and is walked here, so its strings are yielded and its
                // numeric spacing values dropped: [(Hel) -20 (lo)] gives "Hel" then "lo".
                foreach (var element in cSequence)
                    foreach (var txt in ExtractText(element))
                        yield return txt;
            }
            else if (cObject is CString)
            {
                var cString = cObject as CString;
                yield return cString.Value;
            }
        }
    }
}
