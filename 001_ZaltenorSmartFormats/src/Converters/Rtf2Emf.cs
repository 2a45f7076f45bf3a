using System;

namespace Zaltenor.SmartFormats.Converters
{
    // Placeholder until the EMF work lands.
    internal class Rtf2Emf : BaseConverter
    {
        public override IConvData Convert(IConvData data) { throw new NotImplementedException(); }
    }
}
