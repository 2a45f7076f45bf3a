using System;

namespace Zaltenor.SmartFormats.Converters
{
    // Placeholder until the HTML to text work lands.
    internal class Html2Txt : BaseConverter
    {
        public override IConvData Convert(IConvData data) { throw new NotImplementedException(); }
    }
}
