// Rest of the vendor's managed wrapper for the Quick PDF library (PDFLibrary's constructor and the
// members that Zaltenor.SmartFormats calls); compiled into Zaltenor.SmartFormats. The native DLL is
// Windows-only and licensed and is not here, so the wrapper loads nothing: dll stays null and
// every call returns 0, UnlockKey included.
namespace DebenuPDFLibraryDLL0914
{
    public partial class PDFLibrary
    {
        private DLL dll;
        private int instanceID;

        public PDFLibrary(string dllFileName)
        {
            dll = null;
        }

        public int LoadFromFile(string FileName, string Password) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryLoadFromFile(instanceID, FileName, Password);
        }

        public int SelectedDocument() {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySelectedDocument(instanceID);
        }

        public int EmbeddedFileCount() {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryEmbeddedFileCount(instanceID);
        }

        public int RemoveDocument(int DocumentID) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryRemoveDocument(instanceID, DocumentID);
        }

        public int MergeFiles(string FirstFileName, string SecondFileName, string OutputFileName) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryMergeFiles(instanceID, FirstFileName, SecondFileName, OutputFileName);
        }

        public int LastErrorCode() {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryLastErrorCode(instanceID);
        }
    }
}
