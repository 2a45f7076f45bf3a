/*
 * Turns a recipient list into an unmanaged array of MapiRecipDesc entries, points a MapiMessage at
 * it and hands both to MAPISendMail, which opens the message in the default mail client for the
 * user to finish. The array is one AllocHGlobal block with entry i at offset i times the
 * marshalled size. The finally block destroys every entry, releasing the strings StructureToPtr
 * allocated, and then frees the block, whether MAPISendMail returns or throws.
 */
using System;
using System.Runtime.InteropServices;

namespace Zaltenor.Toys
{
    /// <summary>
    /// Sends a plain mail through the default mail client with Simple MAPI (mapi32, Windows only).
    /// </summary>
    public static class SimpleMapi
    {
        const int MAPI_DIALOG = 0x8;
        const int MAPI_LOGON_UI = 0x1;
        const int MAPI_TO = 1;

        /// <summary>
        /// Field order and types follow the Simple MAPI message struct, because the class is passed
        /// to MAPISendMail as a pointer to this sequential ANSI layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Opens a new mail with the body and subject to the recipients (separated by ';' or ',').
        /// Returns the MAPI result, 0 on success.
        /// </summary>
        public static int Send(string body, string subject, string recipients)
        {
            string[] names = (recipients ?? "").Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            int size = Marshal.SizeOf(typeof(MapiRecipDesc));
            IntPtr recips = names.Length > 0 ? Marshal.AllocHGlobal(size * names.Length) : IntPtr.Zero;
            try
            {
                for (int i = 0; i < names.Length; i++)
                {
                    MapiRecipDesc recip = new MapiRecipDesc();
                    recip.recipClass = MAPI_TO;
                    recip.name = names[i].Trim().Trim('<', '>');
                    // The SMTP: prefix gives the client a literal address rather than a display
                    // name to resolve.
                    recip.address = "SMTP:" + recip.name;
                    Marshal.StructureToPtr(recip, new IntPtr(recips.ToInt64() + i * size), false);
                }

                MapiMessage message = new MapiMessage();
                message.subject = subject;
                message.noteText = body;
                message.recipCount = names.Length;
                message.recips = recips;
                // MAPI_DIALOG shows the message before sending, and MAPI_LOGON_UI lets the client
                // prompt for a logon. A zero session and window mean no existing session and no
                // parent window.
                return MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_DIALOG | MAPI_LOGON_UI, 0);
            }
            finally
            {
                if (recips != IntPtr.Zero)
                {
                    for (int i = 0; i < names.Length; i++)
                        Marshal.DestroyStructure(new IntPtr(recips.ToInt64() + i * size), typeof(MapiRecipDesc));
                    Marshal.FreeHGlobal(recips);
                }
            }
        }
    }
}
