/*
 * Exposes native PDF library entry points as instance methods. Each method forwards its arguments,
 * with instanceID first, to the matching call on dll. Every method checks dll first and returns 0
 * when it is null, so a missing library looks the same as a zero native result. Byte-array inputs
 * go through a native buffer in a fixed order: the array is pinned and copied in, the call is
 * made, the buffer is released, and the pin is freed.
 */
namespace DebenuPDFLibraryDLL0914 {
    using System;
    using System.Runtime.InteropServices;

    public partial class PDFLibrary {
        public int SetTextUnderlineDistance(double UnderlineDistance) {
            // The null guard returns before any native call is made and raises no error.
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetTextUnderlineDistance(instanceID, UnderlineDistance);
        }

        public int SetTextUnderlineWidth(double UnderlineWidth) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetTextUnderlineWidth(instanceID, UnderlineWidth);
        }

        public int SetTextWordSpacing(double WordSpacing) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetTextWordSpacing(instanceID, WordSpacing);
        }

        /// <summary>
        /// Transparency is forwarded as a raw int with no range check on this side.
        /// </summary>
        public int SetTransparency(int Transparency) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetTransparency(instanceID, Transparency);
        }

        /// <summary>
        /// Option and NewValue are forwarded as raw integers, and the native side decides what they
        /// mean.
        /// </summary>
        public int SetViewerPreferences(int Option, int NewValue) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetViewerPreferences(instanceID, Option, NewValue);
        }

        public int SetXFAFormFieldAccess(string XFAFieldName, int NewAccess) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetXFAFormFieldAccess(instanceID, XFAFieldName, NewAccess);
        }

        /// <summary>
        /// The three colour components are forwarded as doubles without clamping.
        /// </summary>
        public int SetXFAFormFieldBorderColor(string XFAFieldName, double Red, double Green, double Blue) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetXFAFormFieldBorderColor(instanceID, XFAFieldName, Red, Green, Blue);
        }

        public int SetXFAFormFieldBorderPresence(string XFAFieldName, int NewPresence) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetXFAFormFieldBorderPresence(instanceID, XFAFieldName, NewPresence);
        }

        public int SetXFAFormFieldBorderWidth(string XFAFieldName, double BorderWidth) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetXFAFormFieldBorderWidth(instanceID, XFAFieldName, BorderWidth);
        }

        public int SetXFAFormFieldValue(string XFAFieldName, string NewValue) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetXFAFormFieldValue(instanceID, XFAFieldName, NewValue);
        }

        public int SetXFAFromString(byte[] Source, int Options) {
            if (dll == null) {
                return 0;
            }
            // Pinning fixes the array in memory, so AddrOfPinnedObject gives an address the native
            // side can read from.
            GCHandle handle = GCHandle.Alloc(Source, GCHandleType.Pinned);
            // The buffer is sized to the full array length, which matches the byte count copied in
            // on the next line.
            IntPtr buffer = dll.DebenuPDFLibraryCreateBuffer(instanceID, Source.Length);
            dll.DebenuPDFLibraryAddToBuffer(instanceID, buffer, handle.AddrOfPinnedObject(), Source.Length);
            // The native call receives the buffer handle, not the managed array.
            int result = dll.DebenuPDFLibrarySetXFAFromString(instanceID, buffer, Options);
            // The buffer is released after the call that uses it, and the pin is freed last, so
            // the address stays valid while any native step may read it.
            dll.DebenuPDFLibraryReleaseBuffer(instanceID, buffer);
            handle.Free();
            return result;
        }

        public int SetupCustomPrinter(string CustomPrinterName, int Setting, int NewValue) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySetupCustomPrinter(instanceID, CustomPrinterName, Setting, NewValue);
        }

        /// <summary>
        /// All nine strings pass through unchanged; nothing on the managed side checks paths or
        /// passwords.
        /// </summary>
        public int SignFile(string InputFileName, string OpenPassword, string SignatureFieldName, string OutputFileName, string PFXFileName, string PFXPassword, string Reason, string Location, string ContactInfo) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySignFile(instanceID, InputFileName, OpenPassword, SignatureFieldName, OutputFileName, PFXFileName, PFXPassword, Reason, Location, ContactInfo);
        }

        public int SplitPageText(int Options) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibrarySplitPageText(instanceID, Options);
        }

        public int StartPath(double StartX, double StartY) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryStartPath(instanceID, StartX, StartY);
        }

        public int StoreCustomDataFromFile(string Key, string FileName, int Location, int Options) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryStoreCustomDataFromFile(instanceID, Key, FileName, Location, Options);
        }

        /// <summary>
        /// Follows the same pin, copy, call, release order as SetXFAFromString, with Key, Location
        /// and Options passed beside the buffer.
        /// </summary>
        public int StoreCustomDataFromString(string Key, byte[] NewValue, int Location, int Options) {
            if (dll == null) {
                return 0;
            }
            GCHandle handle = GCHandle.Alloc(NewValue, GCHandleType.Pinned);
            IntPtr buffer = dll.DebenuPDFLibraryCreateBuffer(instanceID, NewValue.Length);
            dll.DebenuPDFLibraryAddToBuffer(instanceID, buffer, handle.AddrOfPinnedObject(), NewValue.Length);
            int result = dll.DebenuPDFLibraryStoreCustomDataFromString(instanceID, Key, buffer, Location, Options);
            dll.DebenuPDFLibraryReleaseBuffer(instanceID, buffer);
            handle.Free();
            return result;
        }

        /// <summary>
        /// Returns the length the native library reports; it is also 0 when no library is loaded.
        /// </summary>
        public int StringResultLength() {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryStringResultLength(instanceID);
        }

        public int TestTempPath() {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryTestTempPath(instanceID);
        }

        public int TransformFile(string InputFileName, string Password, string OutputFileName, int TransformType, int Options) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryTransformFile(instanceID, InputFileName, Password, OutputFileName, TransformType, Options);
        }

        /// <summary>
        /// Forwards the key text as given; the returned int is the only result the caller sees.
        /// </summary>
        public int UnlockKey(string LicenseKey) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryUnlockKey(instanceID, LicenseKey);
        }

        public int Unlocked() {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryUnlocked(instanceID);
        }

        public int UpdateAndFlattenFormField(int Index) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryUpdateAndFlattenFormField(instanceID, Index);
        }

        public int UpdateAppearanceStream(int Index) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryUpdateAppearanceStream(instanceID, Index);
        }

        /// <summary>
        /// Kern is forwarded as a raw int without checking.
        /// </summary>
        public int UseKerning(int Kern) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryUseKerning(instanceID, Kern);
        }

        /// <summary>
        /// SafetyLevel is forwarded unchanged.
        /// </summary>
        public int UseUnsafeContentStreams(int SafetyLevel) {
            if (dll == null) {
                return 0;
            }
            return dll.DebenuPDFLibraryUseUnsafeContentStreams(instanceID, SafetyLevel);
        }
    }
}
