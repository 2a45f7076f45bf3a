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

        internal int DebenuPDFLibraryAddToBuffer(int p1, IntPtr p2, IntPtr p3, int p4) { return 0; }
        internal IntPtr DebenuPDFLibraryCreateBuffer(int p1, int p2) { return IntPtr.Zero; }
        internal int DebenuPDFLibraryEmbeddedFileCount(int p1) { return 0; }
        internal int DebenuPDFLibraryLastErrorCode(int p1) { return 0; }
        internal int DebenuPDFLibraryLoadFromFile(int p1, string p2, string p3) { return 0; }
        internal int DebenuPDFLibraryMergeFiles(int p1, string p2, string p3, string p4) { return 0; }
        internal int DebenuPDFLibraryReleaseBuffer(int p1, IntPtr p2) { return 0; }
        internal int DebenuPDFLibraryRemoveDocument(int p1, int p2) { return 0; }
        internal int DebenuPDFLibrarySelectedDocument(int p1) { return 0; }
        internal int DebenuPDFLibrarySetTextUnderlineDistance(int p1, double p2) { return 0; }
        internal int DebenuPDFLibrarySetTextUnderlineWidth(int p1, double p2) { return 0; }
        internal int DebenuPDFLibrarySetTextWordSpacing(int p1, double p2) { return 0; }
        internal int DebenuPDFLibrarySetTransparency(int p1, int p2) { return 0; }
        internal int DebenuPDFLibrarySetViewerPreferences(int p1, int p2, int p3) { return 0; }
        internal int DebenuPDFLibrarySetXFAFormFieldAccess(int p1, string p2, int p3) { return 0; }
        internal int DebenuPDFLibrarySetXFAFormFieldBorderColor(int p1, string p2, double p3, double p4, double p5) { return 0; }
        internal int DebenuPDFLibrarySetXFAFormFieldBorderPresence(int p1, string p2, int p3) { return 0; }
        internal int DebenuPDFLibrarySetXFAFormFieldBorderWidth(int p1, string p2, double p3) { return 0; }
        internal int DebenuPDFLibrarySetXFAFormFieldValue(int p1, string p2, string p3) { return 0; }
        internal int DebenuPDFLibrarySetXFAFromString(int p1, IntPtr p2, int p3) { return 0; }
        internal int DebenuPDFLibrarySetupCustomPrinter(int p1, string p2, int p3, int p4) { return 0; }
        internal int DebenuPDFLibrarySignFile(int p1, string p2, string p3, string p4, string p5, string p6, string p7, string p8, string p9, string p10) { return 0; }
        internal int DebenuPDFLibrarySplitPageText(int p1, int p2) { return 0; }
        internal int DebenuPDFLibraryStartPath(int p1, double p2, double p3) { return 0; }
        internal int DebenuPDFLibraryStoreCustomDataFromFile(int p1, string p2, string p3, int p4, int p5) { return 0; }
        internal int DebenuPDFLibraryStoreCustomDataFromString(int p1, string p2, IntPtr p3, int p4, int p5) { return 0; }
        internal int DebenuPDFLibraryStringResultLength(int p1) { return 0; }
        internal int DebenuPDFLibraryTestTempPath(int p1) { return 0; }
        internal int DebenuPDFLibraryTransformFile(int p1, string p2, string p3, string p4, int p5, int p6) { return 0; }
        internal int DebenuPDFLibraryUnlockKey(int p1, string p2) { return 0; }
        internal int DebenuPDFLibraryUnlocked(int p1) { return 0; }
        internal int DebenuPDFLibraryUpdateAndFlattenFormField(int p1, int p2) { return 0; }
        internal int DebenuPDFLibraryUpdateAppearanceStream(int p1, int p2) { return 0; }
        internal int DebenuPDFLibraryUseKerning(int p1, int p2) { return 0; }
        internal int DebenuPDFLibraryUseUnsafeContentStreams(int p1, int p2) { return 0; }
    }
}
