/*
 * Computes an MD5 digest of a byte array and keeps it as an uppercase hexadecimal string.
 * Assigning Source recomputes Hash at once through the class's own MD5 instance, so Hash always
 * reflects the last non-null Source. CreateFromFile reads a file into one buffer and assigns it to
 * Source.
 */
using System;
using System.Security.Cryptography;

namespace Zaltenor.Toys
{
    public class CRC
    {
        private string _hash;
        private byte[] _source;

        public byte[] Source
        {
            set
            {
                _source = value;
                _Calculate();
            }
            get
            {
                return _source;
            }
        }

        public string Hash
        {
            get
            {
                return _hash;
            }
        }

        public static CRC CreateFromFile(string path)
        {
            CRC result = new CRC();
            using (System.IO.FileStream stream = System.IO.File.OpenRead(path))
            {
                byte[] array = new byte[stream.Length];
                stream.Read(array, 0, (int)stream.Length);
                result.Source = array;
            }
            return result;
        }

        /// <summary>
        /// Convert byte array of hash value to string representation
        /// </summary>
        /// <param name="array">Hash</param>
        /// <returns>String representation of hash</returns>
        public static string ArrayToString(byte[] array)
        {
            string result = "";

            foreach (byte b in array)
            {
                // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF" and a
                // 16-byte MD5 digest gives 32 characters.
                result += b.ToString("X2");
            }

            return result;
        }

        private MD5 md5 = MD5.Create();

        /// <summary>
        /// Calculate hash
        /// </summary>
        private void _Calculate()
        {
            // A null Source keeps whatever Hash was computed before, or null if none was.
            if (_source != null)
            {
                _hash = ArrayToString(md5.ComputeHash(_source));
            }
        }
    }
}
