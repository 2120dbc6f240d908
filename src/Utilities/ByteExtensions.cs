/*
 * Bit and byte helpers for unpacking register bytes read from the card and building bytes to write
 * back, plus helpers that turn enum values into display text and split strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Model914.Diagnostics.Utilities
{
    public static class ByteExtensions
    {
        /// <summary>
        /// Bit 0 is the least significant bit. For example, 0xA6.BitIsSet(0) is false, and
        /// 0xA6.SetBit(0) gives 0xA7.
        /// </summary>
        public static bool BitIsSet(this byte value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }

        public static byte SetBit(this byte value, int bit)
        {
            return (byte)(value | (1 << bit));
        }

        public static byte ClearBit(this byte value, int bit)
        {
            return (byte)(value & ~(1 << bit));
        }

        // bigEndian false: LSB first; true: MSB first.
        public static ushort ToUInt16(this byte[] data, int start, bool bigEndian)
        {
            // Example: for data { 0x73, 0x01 } with bigEndian false, the result is 0x0173 (371).
            return bigEndian ? (ushort)((data[start] << 8) | data[start + 1]) : (ushort)((data[start + 1] << 8) | data[start]);
        }

        public static short ToInt16(this byte[] data, int start, bool bigEndian)
        {
            // The cast reinterprets the 16 bits rather than range-checking them, so 0xFFFF becomes
            // -1.
            return (short)data.ToUInt16(start, bigEndian);
        }

        public static float ToSingle(this byte[] data, int start, bool bigEndian)
        {
            var bytes = new byte[4];
            Array.Copy(data, start, bytes, 0, 4);
            // The bytes are reversed only when the requested order differs from the machine's own
            // order, because BitConverter reads in machine order.
            if (bigEndian == BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return BitConverter.ToSingle(bytes, 0);
        }

        public static byte[] HexStringToByteArray(string hex)
        {
            // An odd-length string loses its last character: "0A1" gives { 0x0A }.
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        public static string Description(this Enum value)
        {
            // For a value with no named member, ToString gives a number such as "5", GetField
            // returns null, and that number is returned as the description.
            var field = value.GetType().GetField(value.ToString());
            var attributes = field == null ? null : (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes != null && attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        public static int ToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// The last part may be shorter: "ABCDE" in parts of 2 gives "AB", "CD", "E".
        /// </summary>
        public static IEnumerable<string> SplitInParts(this string s, int partLength)
        {
            for (int i = 0; i < s.Length; i += partLength)
                yield return s.Substring(i, Math.Min(partLength, s.Length - i));
        }

        public static string[] SplitOnWhitespace(this string s)
        {
            // A null separator array splits on any whitespace, and empty entries are dropped.
            return s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
