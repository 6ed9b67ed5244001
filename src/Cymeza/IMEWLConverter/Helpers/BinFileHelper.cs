/*
 * Reads fixed-size values from a stream or byte array for binary file parsing. Each integer reader
 * takes exactly the needed bytes and decodes them with BitConverter in the host's byte order.
 */
using System;

namespace Cymeza.IMEWLConverter.Helpers
{
    static class BinFileHelper
    {
        /// <summary>
        /// ReadExactly throws EndOfStreamException if fewer than 2 bytes remain; on success the
        /// stream position advances by 2.
        /// </summary>
        public static Int16 ReadInt16(System.IO.Stream fs)
        {
            var buffer = new byte[2];
            fs.ReadExactly(buffer, 0, 2);
            return BitConverter.ToInt16(buffer, 0);
        }

        public static Int32 ReadInt32(System.IO.Stream fs)
        {
            var buffer = new byte[4];
            fs.ReadExactly(buffer, 0, 4);
            return BitConverter.ToInt32(buffer, 0);
        }

        public static UInt16 ReadUInt16(System.IO.Stream fs)
        {
            var buffer = new byte[2];
            fs.ReadExactly(buffer, 0, 2);
            return BitConverter.ToUInt16(buffer, 0);
        }

        public static UInt32 ReadUInt32(System.IO.Stream fs)
        {
            var buffer = new byte[4];
            fs.ReadExactly(buffer, 0, 4);
            return BitConverter.ToUInt32(buffer, 0);
        }

        public static Int64 ReadInt64(System.IO.Stream fs)
        {
            var buffer = new byte[8];
            fs.ReadExactly(buffer, 0, 8);
            return BitConverter.ToInt64(buffer, 0);
        }

        /// <summary>
        /// A count of 0 returns an empty array; a negative count throws when the array is
        /// allocated.
        /// </summary>
        public static byte[] ReadArray(System.IO.Stream fs, int count)
        {
            var buffer = new byte[count];
            fs.ReadExactly(buffer, 0, count);
            return buffer;
        }

        /// <summary>
        /// Copies count bytes from position onward; for example, position 4 and count 3 copy fs[4]
        /// to fs[6]. Running past the end throws IndexOutOfRangeException.
        /// </summary>
        public static byte[] ReadArray(byte[] fs, int position, int count)
        {
            var buffer = new byte[count];
            for (int i = 0; i < count; i++)
            {
                buffer[i] = fs[position + i];
            }
            return buffer;
        }
    }
}
