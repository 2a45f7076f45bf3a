using System;

namespace Zaltenor.SmartFormats.Converters
{
    /// <summary>
    /// This class is copied form Itenso.Rtf.Converter.Html.HtmlConverter class , 
    /// because the original class is private (and i need it (-:
    /// </summary>
    internal class PreceedingDomTextInfo
    {
        /// <summary>
        /// Shared by reference, so every holder sees an update made through any of them.
        /// </summary>
        public readonly BoolWrapper IsFirstTextOfDocWritten;

        public PreceedingDomTextInfo(BoolWrapper isFirstTextOfDocWritten)
        {
            IsFirstTextOfDocWritten = isFirstTextOfDocWritten;
        }


        public bool WritePrecedingWhiteSpace { get; set; }
        public bool LastCharWasSpace { get; set; }
        public int ListIndex { get; set; }
    }


    /// <summary>
    /// A BoolWrapper is used like a "ref bool" parameter, because C# does not
    /// allow default values for "ref" parameters, like this:  ref bool x = false
    /// But default values are vital for many public methods on this converter!
    /// The workaround solution is to use a BoolWrapper class in methods instead
    /// of a simple c# bool (no ref keyword needed in this case).
    /// NOTE: this class is copied form Itenso.Rtf.Converter.Html.HtmlConverter class , 
    /// because the original class is private (and i need it (-:
    /// </summary>
    internal class BoolWrapper
    {
        public bool Value { get; set; }

        public BoolWrapper()
        {

        }

        /// <summary>
        /// Converting from null throws, because the Value property is read directly.
        /// </summary>
        public static implicit operator bool(BoolWrapper boolWrapper)
        {
            return boolWrapper.Value;
        }

        public static implicit operator BoolWrapper(bool value)
        {
            // Each conversion from bool creates a new wrapper, so the resulting object is not
            // shared with any other.
            return new BoolWrapper{Value = value};
        }
    }
}
