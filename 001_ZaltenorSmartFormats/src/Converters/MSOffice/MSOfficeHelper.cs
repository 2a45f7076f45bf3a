/*
 * Picks the Office helper for a source format. Word's input formats are checked first, then
 * Excel's, then PowerPoint's. The first helper that lists the format creates the converter, and
 * null is returned when none does.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Word;
using System.Collections.Generic;
using System.Linq;
using Zaltenor.Toys;

namespace Zaltenor.SmartFormats.Converters.MSOffice
{
    internal class MSOfficeHelper
    {
        #region Factory
        /// <summary>
        /// Because of this order, a format listed by more than one helper goes to the earliest of
        /// them. The target format is not checked here and is passed on unchanged.
        /// </summary>
        public static IConverter Create(string from, string to)
        {
            List<string> formats = new List<string>(HelperWord.GetInFormats());
            if ( formats.Contains(from) )
            {
				return HelperWord.Create(from, to);
            }
            
			formats = new List<string>(HelperExcel.GetInFormats());
            if ( formats.Contains(from) )
            {
				return HelperExcel.Create(from, to);
            }
			
			formats = new List<string>(HelperPowerPoint.GetInFormats());
            if ( formats.Contains(from) )
            {
				return HelperPowerPoint.Create(from, to);
            }

			return null;
        }
        #endregion 
    }
}
