using System;

namespace Zaltenor.SmartFormats.Converters
{
    // Placeholder until the HTML to PDF work lands.
    internal class Html2Pdf : BaseConverter
    {
        public override IConvData Convert(IConvData data) { throw new NotImplementedException(); }
    }

    internal class Mht2Pdf : Html2Pdf
    {
    }
}
