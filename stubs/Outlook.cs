// Stand-in for Microsoft.Office.Interop.Outlook: only the application type that a library
// caller hands in through IConverter.App. Nothing in this library calls its members.
namespace Microsoft.Office.Interop.Outlook
{
    public interface _Application
    {
    }
}
