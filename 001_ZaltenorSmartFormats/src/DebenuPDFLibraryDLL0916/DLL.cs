/*
 * Records instance IDs in the shutDownList field that this partial class shares.
 */
namespace DebenuPDFLibraryDLL0916
{
    partial class DLL
    {
        public void RegisterForShutdown(int instanceID)
        {
            shutDownList.Add(instanceID);
        }

    }
}
