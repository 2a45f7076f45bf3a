/*
 * Reads a table of file-header signatures from an embedded XML resource the first time the class
 * is used. The static constructor takes each "Entry" row, lower-cases its "ext" value and decodes
 * its upper-cased "data" hex string through StringToByteArray. Only rows whose data decodes to at
 * least one byte are kept in types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Zaltenor.SmartFormats
{
    class BinaryFormatRecognizer
    {
        /// <summary>
        /// Pairs a lower-cased extension with the leading bytes that identify it.
        /// </summary>
        struct HeaderInfo
        {
            public string type;
            public byte[] header;

            public HeaderInfo(string type, byte[] header)
            {
                this.type = type;
                this.header = header;
            }
        }

        static HeaderInfo[] types;

        /// <summary>
        /// Decodes hex digits two at a time, the first as the high nibble, so "A0B1" gives 0xA0,
        /// 0xB1. Any character outside 0-9 and A-F, including lower-case letters and spaces, clears
        /// the result and stops the loop, so the whole string yields an empty array. An odd final
        /// digit is dropped because its byte is never completed.
        /// </summary>
        private static byte[] StringToByteArray(string data)
        {
            List<byte> vec = new List<byte>();
            bool highNibbleSet = false;
            int h = 0;
            char ch;
            int current_int;
            foreach (char c in data)
            {
                ch = c;
                current_int = 0;
                if ((ch >= '0') && (ch <= '9'))
                {
                    current_int = (ch - '0');
                }
                else 
                if ((ch >= 'A') && (ch <= 'F'))
                {
                    current_int = ((ch - 'A') + 10);
                }
                else
                {
                    vec.Clear();
                    break;
                }

                if (highNibbleSet)
                {
                    h |= current_int;
                    vec.Add((byte)h);
                    highNibbleSet = false;
                }
                else
                {
                    h = current_int << 4;
                    highNibbleSet = true;
                }
            }

            return vec.ToArray();
        }

        static BinaryFormatRecognizer()
        {
            StringReader sreader = new StringReader( Properties.Resources.FileHeaders );
            DataSet ds = new DataSet();
            ds.ReadXml(sreader);
            DataTable d = ds.Tables["Entry"];

            // With no "Entry" table in the resource, types stays null.
            if (d != null)
            {
                List<HeaderInfo> vec = new List<HeaderInfo>();

                DataRow[] rows = d.Select();
                foreach (DataRow row in rows)
                {
                    HeaderInfo hi = new HeaderInfo();
                    hi.type = row["ext"].ToString().ToLower();
                                             
                    // The data is upper-cased so that lower-case hex digits in the resource pass
                    // the decoder's A-F check.
                    string data = row["data"].ToString().ToUpper();
                    byte[] rawData = StringToByteArray( data );
                    // Rows whose data is empty or holds a non-hex character decode to nothing and
                    // are skipped.
                    if (rawData.Length > 0)
                    {
                        hi.header = rawData;
                        vec.Add(hi);
                    }
                }
                types = vec.ToArray();
            }
        }
    }
}
