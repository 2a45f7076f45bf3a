/*
 * Adds an instance ID to the shutdown list held by this DLL object.
 */
namespace DebenuPDFLibraryDLL0914
{
    partial class DLL
    {
        public void RegisterForShutdown(int instanceID)
        {
            shutDownList.Add(instanceID);
        }
    }
}
