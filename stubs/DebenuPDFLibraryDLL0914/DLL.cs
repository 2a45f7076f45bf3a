// Rest of the vendor's managed wrapper for the Quick PDF library (DLL 09.14), which the files in
// 001_ZaltenorSmartFormats/src/DebenuPDFLibraryDLL0914 extend; compiled into Zaltenor.SmartFormats.
// The native library is Windows-only and licensed and is not here: nothing is loaded, and each
// function answers 0 as an engine that is not there.
using System;
using System.Collections.Generic;

namespace DebenuPDFLibraryDLL0914
{
    partial class DLL
    {
        List<int> shutDownList = new List<int>();

        internal int DebenuPDFLibraryAddToBuffer(int instanceID, IntPtr Buffer, IntPtr Source, int SourceLength) { return 0; }
        /// <summary>
        /// Answers IntPtr.Zero without allocating, whereas the vendor's wrapper returns a buffer of
        /// BufferLength bytes from the native library, so nothing can be written into it.
        /// </summary>
        internal IntPtr DebenuPDFLibraryCreateBuffer(int instanceID, int BufferLength) { return IntPtr.Zero; }
        internal int DebenuPDFLibraryEmbeddedFileCount(int instanceID) { return 0; }
        internal int DebenuPDFLibraryLastErrorCode(int instanceID) { return 0; }
        internal int DebenuPDFLibraryLoadFromFile(int instanceID, string FileName, string Password) { return 0; }
        internal int DebenuPDFLibraryMergeFiles(int instanceID, string FirstFileName, string SecondFileName, string OutputFileName) { return 0; }
        internal int DebenuPDFLibraryReleaseBuffer(int instanceID, IntPtr Buffer) { return 0; }
        internal int DebenuPDFLibraryRemoveDocument(int instanceID, int DocumentID) { return 0; }
        internal int DebenuPDFLibrarySelectedDocument(int instanceID) { return 0; }
        internal int DebenuPDFLibrarySetTextUnderlineDistance(int instanceID, double UnderlineDistance) { return 0; }
        internal int DebenuPDFLibrarySetTextUnderlineWidth(int instanceID, double UnderlineWidth) { return 0; }
        internal int DebenuPDFLibrarySetTextWordSpacing(int instanceID, double WordSpacing) { return 0; }
        internal int DebenuPDFLibrarySetTransparency(int instanceID, int Transparency) { return 0; }
        internal int DebenuPDFLibrarySetViewerPreferences(int instanceID, int Option, int NewValue) { return 0; }
        internal int DebenuPDFLibrarySetXFAFormFieldAccess(int instanceID, string XFAFieldName, int NewAccess) { return 0; }
        internal int DebenuPDFLibrarySetXFAFormFieldBorderColor(int instanceID, string XFAFieldName, double Red, double Green, double Blue) { return 0; }
        internal int DebenuPDFLibrarySetXFAFormFieldBorderPresence(int instanceID, string XFAFieldName, int NewPresence) { return 0; }
        internal int DebenuPDFLibrarySetXFAFormFieldBorderWidth(int instanceID, string XFAFieldName, double BorderWidth) { return 0; }
        internal int DebenuPDFLibrarySetXFAFormFieldValue(int instanceID, string XFAFieldName, string NewValue) { return 0; }
        internal int DebenuPDFLibrarySetXFAFromString(int instanceID, IntPtr Buffer, int Options) { return 0; }
        internal int DebenuPDFLibrarySetupCustomPrinter(int instanceID, string CustomPrinterName, int Setting, int NewValue) { return 0; }
        internal int DebenuPDFLibrarySignFile(int instanceID, string InputFileName, string OpenPassword, string SignatureFieldName, string OutputFileName, string PFXFileName, string PFXPassword, string Reason, string Location, string ContactInfo) { return 0; }
        internal int DebenuPDFLibrarySplitPageText(int instanceID, int Options) { return 0; }
        internal int DebenuPDFLibraryStartPath(int instanceID, double StartX, double StartY) { return 0; }
        internal int DebenuPDFLibraryStoreCustomDataFromFile(int instanceID, string Key, string FileName, int Location, int Options) { return 0; }
        internal int DebenuPDFLibraryStoreCustomDataFromString(int instanceID, string Key, IntPtr Buffer, int Location, int Options) { return 0; }
        internal int DebenuPDFLibraryStringResultLength(int instanceID) { return 0; }
        internal int DebenuPDFLibraryTestTempPath(int instanceID) { return 0; }
        internal int DebenuPDFLibraryTransformFile(int instanceID, string InputFileName, string Password, string OutputFileName, int TransformType, int Options) { return 0; }
        /// <summary>
        /// The key is ignored, and 0 means not unlocked; the real library answers 1 for a valid
        /// key.
        /// </summary>
        internal int DebenuPDFLibraryUnlockKey(int p1, string p2) { return 0; }
        internal int DebenuPDFLibraryUnlocked(int p1) { return 0; }
        internal int DebenuPDFLibraryUpdateAndFlattenFormField(int instanceID, int Index) { return 0; }
        internal int DebenuPDFLibraryUpdateAppearanceStream(int instanceID, int Index) { return 0; }
        internal int DebenuPDFLibraryUseKerning(int instanceID, int Kern) { return 0; }
        internal int DebenuPDFLibraryUseUnsafeContentStreams(int instanceID, int SafetyLevel) { return 0; }
    }
}
