using System;

namespace Zaltenor.SmartFormats.Converters
{
    // Placeholder until the EMF work lands.
    internal class Html2Emf : BaseConverter
    {
        public override IConvData Convert(IConvData data) { throw new NotImplementedException(); }
    }
}
