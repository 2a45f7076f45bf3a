/*
 * Holds the string keys of the internal format's headers and the fixed values some of those
 * headers take, as compile-time constants. Because const values are copied into every assembly
 * that uses them, changing one means rebuilding those callers.
 */
namespace Zaltenor.Export
{
    /// <summary>
    /// Имена хидеров внутреннего формата 
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// The only key here containing a space.
        /// </summary>
        public const string SourceFormat = "Source Format";
        public const string AdvExpr = "AdvExpr";
        public const string RootFolder = "RootFolder";
        public const string FillString = "FillString";
        public const string FileNaming = "FileNaming";
        public const string AttachmentFileTypes = "AttachmentFileTypes";
        public const string InvalidNameHandler = "InvalidNameHandler";
        public const string Method = "Method";
        public const string PickString = "PickString";
        public const string SingleFileAction = "SingleFileAction";
        public const string SingleFileAsk = "SingleFileAsk";
        public const string SingleFileMethod = "SingleFileMethod";
        public const string SingleFileName = "SingleFileName";

        public const string Zip = "Zip";
        public const string ZipAdv = "ZipAdv";
        public const string ZipAsk = "ZipAsk";
        public const string ZipFile = "ZipFile";
        public const string ZipLevel = "ZipLevel";
        public const string ZipPasswd = "ZipPasswd";
        public const string ZipProtect = "ZipProtect";

        // значения для некоторых полей
        public const string ADDSUFFIX = "AddSuffix";
        public const string ADVANCED = "Advanced";
        public const string ALLINONE = "AllInOne";
        public const string APPEND = "Append";
        public const string APPENDCONTENT = "AppendContent";
        public const string ASK = "Ask";
        public const string FILL = "Fill";
        public const string INDIVIDUAL = "Individual";
        public const string OVERWRITE = "Overwrite";
        public const string PREDEFINED = "Predefined";
        public const string WIZARD = "Wizard";
        /// <summary>
        /// Same text as Source below, and SUBJECT is the same text as Subject, so these pairs
        /// cannot be told apart by value.
        /// </summary>
        public const string SOURCE = "Source";
        public const string SUBJECT = "Subject";
        public const string CUSTOM = "Custom";
        /// <summary>
        /// "True" and "False" match what bool.ToString returns, so a flag written that way compares
        /// equal to these.
        /// </summary>
        public const string TRUE = "True";
        public const string FALSE = "False";
        public const string NONE = "None";
        public const string LOW = "Low";
        public const string NORMAL = "Normal";
        public const string MEDIUM = "Medium";
        public const string HIGH = "High";

        public const string Ansi = "Ansi";
        public const string Unicode = "Unicode";
        public const string Utf8 = "UTF-8";

        public const string From = "From";
        public const string Name = "Name";
        public const string Email = "Email";
        /// <summary>
        /// A combined form: the Name and Email texts joined with brackets.
        /// </summary>
        public const string NameEmail = "Name[Email]";
        public const string To = "To";

        public const string Importance = "Importance";
        public const string Subject = "Subject";
        public const string Increment = "Increment";
        public const string Sent = "Sent";
        public const string Received = "Received";
        public const string Exported = "Exported";
        public const string Filename = "Filename";

        public const string Format = "Format";
        public const string AsFolder = "AsFolder";
        public const string AsFile = "AsFile";

        /// <summary>
        /// Upper-case TO differs from To above: an ordinal comparison tells them apart, but a
        /// case-insensitive one would not.
        /// </summary>
        public const string TO = "TO";
        public const string CC = "CC";
        public const string BCC = "BCC";
        public const string Source = "Source";
        public const string Internal = "Internal";

        public const string EvoPDFLicenseKey = "YOUR_EVOPDF_LICENSE_KEY";

    }
}
