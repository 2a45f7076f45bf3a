using System;

namespace Zaltenor.SmartFormats.Converters.MSOffice
{
    // Placeholder until the Office work lands.
    internal static class HelperWord
    {
        internal static void Register(Factory factory) { }
        internal static string[] GetInFormats() { return new string[] { }; }
        internal static IConverter Create(string from, string to) { return null; }
    }
}
